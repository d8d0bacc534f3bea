// Stand-in for SimpleSQL (SQLite for Unity): its manager component, handing each call on to sqlite-net-pcl.
using System.Collections.Generic;
using System.IO;
using SQLite;
using UnityEngine;

namespace SimpleSQL {
	public class SimpleSQLManager : MonoBehaviour {
		public string databaseFile;

		SQLiteConnection connection;

		SQLiteConnection Connection {
			get {
				if (connection == null)
					connection = new SQLiteConnection (Path.Combine (Application.persistentDataPath, databaseFile));
				return connection;
			}
		}

		public void CreateTable<T> () where T : new() {
			Connection.CreateTable<T> (CreateFlags.ImplicitPK | CreateFlags.AutoIncPK);
		}

		public List<T> Query<T> (string query, params object[] args) where T : new() {
			return Connection.Query<T> (query, args);
		}

		public int Insert (object row) {
			return Connection.Insert (row);
		}

		public int InsertOrReplace (object row) {
			return Connection.InsertOrReplace (row);
		}

		void OnDestroy () {
			if (connection != null) {
				connection.Close ();
				connection = null;
			}
		}
	}
}
