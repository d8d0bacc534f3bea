/*
 * Singleton that holds the player's save Data. The first SaveData to wake in the process sets the
 * Global values and then loads int and string rows from the ORM tables, keyed by the position of
 * each field in the two index enums, followed by the star lists of each stage mode. Save writes
 * every field back under the same keys and runs on application quit. Dialog answers and the
 * incentive parameter are stored in PlayerPrefs instead of the tables.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using ObveZa.Basic.Data;
using ObveZa.Basic.String;

public class SaveData : MonoBehaviour {
	/// <summary>
	/// Field initialisers are the defaults for a new player, and Load keeps them for any key the
	/// table lacks.
	/// </summary>
	[Serializable]
	public class Data
	{
		public int user_id						= 0;

		public string userName					= "Player";
		public string deviceId;

		public List<int> stageStars;
		public List<RankingManager.RankList.Rank> localScoreList = new List<RankingManager.RankList.Rank>();
		public double playTime					= 0;
		public int chancePoint					= 5;
		public int loginTotal					= 0;
		public float addChanceTimer;
		public long logoutTime					= 0;
		public int continuePoint				= 0;
		public int continueLoginTotal			= 0;
		public int totalLoginDay				= 0;
		public bool muteFlag;
		public bool notificationFlag;
		public int starBubblePoint				= 0;
		public int chanceMax					= 5;
		public int allColorBubblePoint			= 0;
		public int bombBubblePoint				= 0;
		public int sameColorBubblePoint			= 0;
		public int diamondPoint					= 0;
		public int reflectionPoint				= 0;
		/// <summary>
		/// Starts at playLockStageSpan, which is 50.
		/// </summary>
		public int playLockStage				= playLockStageSpan;		// プレイ解放するステージ 最大1万ステージ
		public float playLockTimer				= -1;				// プレイ解放タイマー（ -1 = 解放できない）
		
		public Data()
		{
		}
	}

	[Serializable]
	public class StageStarsData
	{
		public List<int> difficult = new List<int>();
		public List<int> wednesday = new List<int>();
		public List<int> eventStage1 = new List<int>();
	}

	public const int playLockStageSpan				= 50;			// 次のプレイ解放までの進行数
	public const float playLockStageUnlockStar		= 2.4f;	// プレイ解放に必要なスター
	/// <summary>
	/// 2*24*60*60 = 172800 seconds.
	/// </summary>
	public const float playLockTime					= 2 * 24 * 60 * 60;				// プレイ解放のロックタイム
	/// <summary>
	/// GetDialogNoIdList turns true once a dialog's "no" count reaches this value.
	/// </summary>
	public const int NoSumMax						= 5;


	public ORMAccess	oRMAccess;

	
	public static SaveData instance;

	public Data data;

	public StageStarsData stageStarsData;

	List<Tbl_Stage> listStage;

	/// <summary>
	/// Static, so it lives across scene loads: global setup and loading happen only once per
	/// process, however many SaveData objects wake.
	/// </summary>
	static bool initFlag = true;
	
	public static readonly string dialoginsentiveParam		= "dialog_insenttiveparam";
	public static readonly string dialogOkIdListKey			= "dialog_ok_id_list_Key";
	public static readonly string dialogNoIdListKey			= "dialog_no_id_list_Key";

	public bool loadFlag = true;
	public bool saveFlag = true;
	public float addChanceTime = 1800f;

	/// <summary>
	/// データベースTbl_Dataの保存データ
	/// Intデータ
	/// ・プライマリキーは0から順番に設定する
	/// ・このenumの順に保存される
	/// </summary>
	public enum tbl_data_int_index
	{
		/// <summary>
		/// Each value is a row key in the int table. Inserting a value in the middle shifts the
		/// keys of every later field and misreads saves already written.
		/// </summary>
		user_id = 0,
		loginTotal,
		chancePoint,
		continuePoint,
		continueLoginTotal,
		totalLoginDay,
		muteFlag,
		notificationFlag,
		starBubblePoint,
		chanceMax,
		allColorBubblePoint,
		bombBubblePoint,
		sameColorBubblePoint,
		diamondPoint,
		reflectionPoint,
		playLockStage,
		playLockTimer,
		/// <summary>
		/// Count of keys, which bounds the Save loop, so it must stay last.
		/// </summary>
		total
	}
	
	/// <summary>
	/// データベースTbl_Dataの保存データ
	/// Stringデータ
	/// ・プライマリキーは0から順番に設定する
	/// ・このenumの順に保存される
	/// </summary>
	public enum tbl_data_str_index
	{
		deviceId = 0,
		userName,
		playTime,
		addChanceTimer,
		logoutTime,
		/// <summary>
		/// Count of string keys, which must stay last for the same reason.
		/// </summary>
		total
	}


	void Awake()
	{
		AwakeInstance();

		if(initFlag) {
			InitGlobal();
			InitData ();

			initFlag = false;
		}
	}
	
	// Use this for initialization
	void Start ()
	{

	}

	// Update is called once per frame
	void Update ()
	{
		
	}
	
	void OnApplicationQuit()
	{
		Save();
	}

	private void AwakeInstance()
	{
		if( instance == null ) {
			instance = this;
		} else {
			// Destroys only this component, not its GameObject.
			GameObject.Destroy(this);
		}
	}
	
	void InitData()
	{
		Load();

		// Keeps the chance cap at 5 or more, even if the stored value is lower.
		if( data.chanceMax < 5 ) {
			data.chanceMax = 5; 
		}
	}
	
	/// <summary>
	/// 保存データの読み込み（初期化時に使用）
	/// </summary>
	private void Load()
	{
		// Both early returns leave data as set in the inspector.
		if( !loadFlag ) {
			return;
		}
		
		if( oRMAccess == null ) {
			return;
		}

		// Built fresh so that keys missing from the table fall back to the defaults in Data.
		Data newData = new Data();

		List<Tbl_Data_Int> listDataInt = oRMAccess.GetDataInt();

		for( int i = 0; i < listDataInt.Count; ++i ) {
			switch(listDataInt[i].Id) {
			case (int)tbl_data_int_index.user_id:					newData.user_id					= listDataInt[i].Data;		break;
			case (int)tbl_data_int_index.loginTotal:				newData.loginTotal				= listDataInt[i].Data;		break;
			case (int)tbl_data_int_index.chancePoint:				newData.chancePoint				= listDataInt[i].Data;		break;
			case (int)tbl_data_int_index.continuePoint:				newData.continuePoint			= listDataInt[i].Data;		break;
			case (int)tbl_data_int_index.continueLoginTotal:		newData.continueLoginTotal		= listDataInt[i].Data;		break;
			case (int)tbl_data_int_index.totalLoginDay:				newData.totalLoginDay			= listDataInt[i].Data;		break;
			// The stored value is inverted: 0 means true. Save writes it the same way.
			case (int)tbl_data_int_index.muteFlag:					if( listDataInt[i].Data == 0) newData.muteFlag = true; else newData.muteFlag = false;break;
			case (int)tbl_data_int_index.notificationFlag:			if( listDataInt[i].Data == 0) newData.notificationFlag = true; else newData.notificationFlag = false;break;
			case (int)tbl_data_int_index.starBubblePoint:			newData.starBubblePoint			= listDataInt[i].Data;		break;
			case (int)tbl_data_int_index.chanceMax:					newData.chanceMax				= listDataInt[i].Data;		break;
			case (int)tbl_data_int_index.allColorBubblePoint:		newData.allColorBubblePoint		= listDataInt[i].Data;		break;
			case (int)tbl_data_int_index.bombBubblePoint:			newData.bombBubblePoint			= listDataInt[i].Data;		break;
			case (int)tbl_data_int_index.sameColorBubblePoint:		newData.sameColorBubblePoint	= listDataInt[i].Data;		break;
			case (int)tbl_data_int_index.diamondPoint:				newData.diamondPoint			= listDataInt[i].Data;		break;
			case (int)tbl_data_int_index.reflectionPoint:			newData.reflectionPoint			= listDataInt[i].Data;		break;
			case (int)tbl_data_int_index.playLockStage:				newData.playLockStage			= listDataInt[i].Data;		break;
			case (int)tbl_data_int_index.playLockTimer:				newData.playLockTimer			= listDataInt[i].Data;		break;
			}
		}
		
		List<Tbl_Data_Str> listDataStr = oRMAccess.GetDataStr();

		for( int i = 0; i < listDataStr.Count; ++i ) {
			switch(listDataStr[i].Id) {
			case (int)tbl_data_str_index.deviceId:					newData.deviceId				= listDataStr[i].Data;				break;
			case (int)tbl_data_str_index.userName:					newData.userName				= listDataStr[i].Data;				break;
			// Parse uses the current culture, as ToString in Save does. Malformed text throws and
			// stops Load.
			case (int)tbl_data_str_index.playTime:					newData.playTime				= double.Parse(listDataStr[i].Data);break;
			case (int)tbl_data_str_index.addChanceTimer:			newData.addChanceTimer			= float.Parse(listDataStr[i].Data);	break;
			case (int)tbl_data_str_index.logoutTime:				newData.logoutTime				= long.Parse(listDataStr[i].Data);	break;
			}
		}

		if( newData != null ) {
			instance.data = newData;
		}
		// Global.deviceId is replaced only by a non-empty stored id.
		if( instance != null && instance.data != null && instance.data.deviceId != null && instance.data.deviceId.Length >0 ) {
			Global.deviceId = instance.data.deviceId;
		}

		// The lists are recreated first because LoadStage only appends; a second LoadStage without
		// this would duplicate every entry.
		instance.data.stageStars = new List<int>();
		instance.stageStarsData = new StageStarsData();
		LoadStage();

		Debug.Log("deviceId = " + Global.deviceId);
		Debug.Log("country = " + Global.country);


	}

	public void LoadStage()
	{
		// One Stage_Data value is appended per returned row, in the order the ORM returns them,
		// for each of the four modes.
		listStage = oRMAccess.GetStageList((int)WorldManager.Mode.Normal);
		for( int j = 0; j < listStage.Count; ++j ) {
			instance.data.stageStars.Add(listStage[j].Stage_Data);
		}
		listStage = oRMAccess.GetStageList((int)WorldManager.Mode.Difficult);
		for( int j = 0; j < listStage.Count; ++j ) {
			instance.stageStarsData.difficult.Add(listStage[j].Stage_Data);
		}
		listStage = oRMAccess.GetStageList((int)WorldManager.Mode.Wednesday);
		for( int j = 0; j < listStage.Count; ++j ) {
			instance.stageStarsData.wednesday.Add(listStage[j].Stage_Data);
		}
		listStage = oRMAccess.GetStageList((int)WorldManager.Mode.Event1);
		for( int j = 0; j < listStage.Count; ++j ) {
			instance.stageStarsData.eventStage1.Add(listStage[j].Stage_Data);
		}
	}

	public void StageSave(int gameMode, int stage, int data)
	{
		if(oRMAccess != null) {
			// This call does nothing without an ORM connection.
			oRMAccess.UpdateStage(gameMode, stage, data);
		}
	}
	
	public void Save()
	{
		Save(true);
	}
	
	/// <summary>
	/// 保存データを保存
	/// </summary>
	public void Save(bool commitFlag)
	{
		if( !saveFlag ) {
			return;
		}
		
		if( oRMAccess == null ) {
			return;
		}
		
		for( int i = 0; i < (int)tbl_data_int_index.total; ++i ) {
			switch(i) {
			case (int)tbl_data_int_index.user_id:					oRMAccess.UpdateDataInt(i, instance.data.user_id);					break;
			case (int)tbl_data_int_index.loginTotal:				oRMAccess.UpdateDataInt(i, instance.data.loginTotal);				break;
			case (int)tbl_data_int_index.chancePoint:				oRMAccess.UpdateDataInt(i, instance.data.chancePoint);				break;
			case (int)tbl_data_int_index.continuePoint:				oRMAccess.UpdateDataInt(i, instance.data.continuePoint);			break;
			case (int)tbl_data_int_index.continueLoginTotal:		oRMAccess.UpdateDataInt(i, instance.data.continueLoginTotal);		break;
			case (int)tbl_data_int_index.totalLoginDay:				oRMAccess.UpdateDataInt(i, instance.data.totalLoginDay);			break;
			// true is stored as 0, which matches Load.
			case (int)tbl_data_int_index.muteFlag:					if(instance.data.muteFlag) oRMAccess.UpdateDataInt(i, 0); else oRMAccess.UpdateDataInt(i, 1);	break;
			case (int)tbl_data_int_index.notificationFlag:			if(instance.data.notificationFlag) oRMAccess.UpdateDataInt(i, 0); else oRMAccess.UpdateDataInt(i, 1);	break;
			case (int)tbl_data_int_index.starBubblePoint:			oRMAccess.UpdateDataInt(i, instance.data.starBubblePoint);			break;
			case (int)tbl_data_int_index.chanceMax:					oRMAccess.UpdateDataInt(i, instance.data.chanceMax);				break;
			case (int)tbl_data_int_index.allColorBubblePoint:		oRMAccess.UpdateDataInt(i, instance.data.allColorBubblePoint);		break;
			case (int)tbl_data_int_index.bombBubblePoint:			oRMAccess.UpdateDataInt(i, instance.data.bombBubblePoint);			break;
			case (int)tbl_data_int_index.sameColorBubblePoint:		oRMAccess.UpdateDataInt(i, instance.data.sameColorBubblePoint);		break;
			case (int)tbl_data_int_index.diamondPoint:				oRMAccess.UpdateDataInt(i, instance.data.diamondPoint);				break;
			case (int)tbl_data_int_index.reflectionPoint:			oRMAccess.UpdateDataInt(i, instance.data.reflectionPoint);			break;
			case (int)tbl_data_int_index.playLockStage:				oRMAccess.UpdateDataInt(i, instance.data.playLockStage);			break;
			// The cast drops the fraction: 12.7 is stored as 12, and -1 stays -1.
			case (int)tbl_data_int_index.playLockTimer:				oRMAccess.UpdateDataInt(i, (int)instance.data.playLockTimer);		break;
			}
		}

		for( int i = 0; i < (int)tbl_data_str_index.total; ++i ) {
			switch(i) {
			case (int)tbl_data_str_index.deviceId:					oRMAccess.UpdateDataStr(i, instance.data.deviceId);					break;
			case (int)tbl_data_str_index.userName:					oRMAccess.UpdateDataStr(i, instance.data.userName);					break;
			case (int)tbl_data_str_index.playTime:					oRMAccess.UpdateDataStr(i, instance.data.playTime.ToString());		break;
			case (int)tbl_data_str_index.addChanceTimer:			oRMAccess.UpdateDataStr(i, instance.data.addChanceTimer.ToString());break;
			// Stores the current time as DateTime ticks, not the loaded logoutTime, so the next
			// Load reads the moment of this save.
			case (int)tbl_data_str_index.logoutTime:				oRMAccess.UpdateDataStr(i, DateTime.Now.Ticks.ToString());			break;
			}
		}
	}

	public void Commit()
	{
		// Save only issues row updates, and this commit is a separate call.
		Serialize.Commit();
	}
	
	public List<Tbl_Score> GetScore()
	{
		// Unlike Load and Save, this method and SaveScore need oRMAccess to be set.
		return oRMAccess.GetDataScore();
	}

	public void SaveScore(int score)
	{
		oRMAccess.UpdateDataScore(score);
	}

	public int incentiveParam
	{
		// An unset key reads as 0.
		get{ return PlayerPrefs.GetInt(dialoginsentiveParam, 0);}
		set{ PlayerPrefs.SetInt(dialoginsentiveParam, value);}
	}
	
	public void SaveDialogOkIdList(int index, bool flag)
	{
		// The key ends up holding 1 when flag is true and 0 when it is false.
		if( !PlayerPrefs.HasKey(dialogOkIdListKey + index) ) {
			PlayerPrefs.SetInt(dialogOkIdListKey + index, 0);
		}
		PlayerPrefs.SetInt(dialogOkIdListKey + index, flag ? 1 : 0);
	}

	public bool GetDialogOkIdList(int index)
	{
		// A missing key is created as 0, so the result is false. Any value of 1 or more counts as
		// true.
		if( !PlayerPrefs.HasKey(dialogOkIdListKey + index) ) {
			PlayerPrefs.SetInt(dialogOkIdListKey + index, 0);
		}
		return PlayerPrefs.GetInt(dialogOkIdListKey + index) >= 1 ? true : false;
	}
	
	public void SaveDialogNoIdList(int index)
	{
		// Each call adds one to the count: after five calls GetDialogNoIdList returns true.
		PlayerPrefs.SetInt(dialogNoIdListKey + index, GetDialogNo(index) + 1);
	}
	
	public bool GetDialogNoIdList(int index)
	{
		return PlayerPrefs.GetInt(dialogNoIdListKey + index, 0) >= SaveData.NoSumMax;
	}

	public int GetDialogNo(int index)
	{
		return PlayerPrefs.GetInt(dialogNoIdListKey + index, 0);
	}

	private void InitGlobal()
	{
		Global.mono = this;
		// LoginBonus lower-cases this country code before sending it.
		Global.country = Cross.Android.UserData.CountryCode;
		Debug.Log("deviceId = " + Global.deviceId);
		Debug.Log("country = " + Global.country);
	}
}
