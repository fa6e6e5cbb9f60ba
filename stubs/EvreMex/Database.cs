// Stand-in for the EvreMex host application's database layer: real SQL on a SQLite file through
// Mono.Data.Sqlite, in place of the host's Firebird database.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Mono.Data.Sqlite;

namespace EvreMex
{
	public class SqliteFirebird : IFirebird
	{
		private SqliteConnection conn;
		private bool readmember;

		public SqliteFirebird(string file, bool readmember)
		{
			conn = new SqliteConnection("Data Source=" + file);
			conn.Open();
			this.readmember = readmember;
		}

		public bool ReadMember { get { return readmember; } }

		private SqliteCommand Command(string sql, params object[] args)
		{
			SqliteCommand cmd = conn.CreateCommand();
			cmd.CommandText = sql;
			for(int i = 0; i < args.Length; i++) {
				cmd.Parameters.AddWithValue("@p" + i, args[i]);
			}
			return cmd;
		}

		public object Scalar(string sql, params object[] args)
		{
			using(SqliteCommand cmd = Command(sql, args)) {
				object o = cmd.ExecuteScalar();
				return o is DBNull ? null : o;
			}
		}

		public bool ExistTable(string name)
		{
			return Convert.ToInt32(Scalar("SELECT COUNT(*) FROM sqlite_master WHERE type='table' AND name=@p0", name)) > 0;
		}

		public IFbResult ExecCommand(string sql)
		{
			return new FbResult(Command(sql));
		}

		public int ExecNonQuery(string sql)
		{
			return ExecNonQuery(sql, new object[0]);
		}

		public int ExecNonQuery(string sql, params object[] args)
		{
			using(SqliteCommand cmd = Command(sql, args)) {
				return cmd.ExecuteNonQuery();
			}
		}

		public IFirebirdTable CreateIFirebirdTable(string name)
		{
			return new CardTable(this, name);
		}

		/// <summary>Writes one row, replacing the row whose key column holds the same value.</summary>
		public void MergeData(string table, List<DictionaryEntry> data, string key)
		{
			string[] cols = new string[data.Count], prms = new string[data.Count];
			object[] values = new object[data.Count];
			object keyvalue = null;
			for(int i = 0; i < data.Count; i++) {
				cols[i] = (string)data[i].Key;
				prms[i] = "@p" + i;
				values[i] = data[i].Value;
				if(cols[i] == key) keyvalue = values[i];
			}
			using(SqliteTransaction tr = conn.BeginTransaction()) {
				ExecNonQuery(string.Format("DELETE FROM {0} WHERE {1}=@p0", table, key), keyvalue);
				ExecNonQuery(string.Format("INSERT INTO {0} ({1}) VALUES ({2})", table, string.Join(", ", cols), string.Join(", ", prms)), values);
				tr.Commit();
			}
		}

		private class FbResult : IFbResult
		{
			private SqliteCommand cmd;
			private SqliteDataReader reader;

			public FbResult(SqliteCommand cmd)
			{
				this.cmd = cmd;
				reader = cmd.ExecuteReader();
			}

			public IEnumerator GetEnumerator()
			{
				while(reader.Read()) {
					Hashtable row = new Hashtable();
					for(int i = 0; i < reader.FieldCount; i++) {
						row[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
					}
					yield return row;
				}
			}

			public void Close()
			{
				reader.Close();
				cmd.Dispose();
			}
		}
	}

	/// <summary>A table of the database; the card table has NUM, TITLE and THUMB (image bytes).</summary>
	public class CardTable : IFirebirdTable
	{
		private SqliteFirebird db;
		private string name;

		public CardTable(SqliteFirebird db, string name)
		{
			this.db = db;
			this.name = name;
		}

		public static CardTable Open(SqliteFirebird db, string name)
		{
			db.ExecNonQuery(string.Format("CREATE TABLE IF NOT EXISTS {0} (NUM INTEGER PRIMARY KEY, TITLE VARCHAR(200), THUMB BLOB);", name));
			return new CardTable(db, name);
		}

		public string TableName { get { return name; } }

		public IFirebird IFirebird { get { return db; } }

		public int MinNumber
		{
			get { return Convert.ToInt32(db.Scalar("SELECT MIN(NUM) FROM " + name) ?? 0); }
		}

		public bool ExistNumber(int number)
		{
			return Convert.ToInt32(db.Scalar("SELECT COUNT(*) FROM " + name + " WHERE NUM=@p0", number)) > 0;
		}

		/// <summary>The next existing number after number in the direction of step, or 0.</summary>
		public int GetSkippedNumber(int number, int step)
		{
			string sql = step < 0 ? "SELECT MAX(NUM) FROM {0} WHERE NUM<@p0" : "SELECT MIN(NUM) FROM {0} WHERE NUM>@p0";
			return Convert.ToInt32(db.Scalar(string.Format(sql, name), number) ?? 0);
		}

		public DBAttributedData GetAttributedValue(DBAttrType type, int number)
		{
			DBAttributedData ad = new DBAttributedData();
			if((type & DBAttrType.Title) != 0) {
				ad.title = db.Scalar("SELECT TITLE FROM " + name + " WHERE NUM=@p0", number) as string;
			}
			byte[] thumb = (type & DBAttrType.Thumbnail) != 0 ? db.Scalar("SELECT THUMB FROM " + name + " WHERE NUM=@p0", number) as byte[] : null;
			if(thumb != null && thumb.Length > 0) {
				ad.thumbnail = Image.FromStream(new MemoryStream(thumb));
			}
			return ad;
		}

		public void AddCard(int number, string title, byte[] thumbnail)
		{
			db.ExecNonQuery("INSERT OR REPLACE INTO " + name + " (NUM, TITLE, THUMB) VALUES (@p0, @p1, @p2)", number, title, thumbnail);
		}

		public void RenameCard(int number, string title)
		{
			db.ExecNonQuery("UPDATE " + name + " SET TITLE=@p1 WHERE NUM=@p0", number, title);
		}

		public void DeleteCard(int number)
		{
			db.ExecNonQuery("DELETE FROM " + name + " WHERE NUM=@p0", number);
		}
	}
}
