/*
 * Reads and writes the game's SQLite tables through a SimpleSQLManager, which is added to this
 * object and given the four tables on first use. Int and string data rows are keyed by Id, and
 * stage rows by a combined mode and stage Id. Score rows are only appended.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleSQL;

public class ORMAccess : MonoBehaviour
{
	const string databaseFile = "BubbleBunny.db";

	SimpleSQLManager manager;

	SimpleSQLManager Manager {
		get {
			// Unity's null check, so a destroyed manager is also replaced.
			if(!manager) {
				manager = gameObject.AddComponent<SimpleSQLManager>();
				manager.databaseFile = databaseFile;
				manager.CreateTable<Tbl_Data_Int>();
				manager.CreateTable<Tbl_Data_Str>();
				manager.CreateTable<Tbl_Stage>();
				manager.CreateTable<Tbl_Score>();
			}
			return manager;
		}
	}

	public List<Tbl_Data_Int> GetDataInt ()
	{
		return Manager.Query<Tbl_Data_Int>("SELECT * FROM Tbl_Data_Int ORDER BY Id");
	}

	public List<Tbl_Data_Str> GetDataStr ()
	{
		return Manager.Query<Tbl_Data_Str>("SELECT * FROM Tbl_Data_Str ORDER BY Id");
	}

	public List<Tbl_Stage> GetStageList (int gameMode)
	{
		return Manager.Query<Tbl_Stage>("SELECT * FROM Tbl_Stage WHERE GameMode = ? ORDER BY Stage", gameMode);
	}

	public List<Tbl_Score> GetDataScore ()
	{
		// Highest score first.
		return Manager.Query<Tbl_Score>("SELECT * FROM Tbl_Score ORDER BY Score DESC");
	}

	public void UpdateStage (int gameMode, int stage, int data)
	{
		// Id packs mode and stage: mode 1, stage 25 gives 10025, so each pair keeps one row; stage
		// must stay below 10000 for ids to stay distinct.
		Manager.InsertOrReplace(new Tbl_Stage { Id = gameMode * 10000 + stage, GameMode = gameMode, Stage = stage, Stage_Data = data });
	}

	public void UpdateDataInt (int id, int data)
	{
		// Overwrites any row that already has this Id.
		Manager.InsertOrReplace(new Tbl_Data_Int { Id = id, Data = data });
	}

	public void UpdateDataStr (int id, string data)
	{
		Manager.InsertOrReplace(new Tbl_Data_Str { Id = id, Data = data });
	}

	public void UpdateDataScore (int score)
	{
		// Adds a new row on every call; InsertTime is local time in the current culture's format.
		Manager.Insert(new Tbl_Score { Score = score, InsertTime = DateTime.Now.ToString() });
	}
}
