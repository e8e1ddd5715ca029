// Stands in for the patch server's game data file: the SQLite file the client downloads and reads
// through ObleFen.GameData. It is built at start from the schema and the rows that ship with the
// game's code (002_ObleFen/Data: schema.sql and one <table>.tsv per table, first line = column
// names), every value inserted as a TEXT parameter. The server reads it too (names, gifts, starters).
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Data.Sqlite;

internal sealed class DataFile
{
	public string Path { get; private set; }
	public byte[] Bytes { get; private set; }
	readonly string m_Connection;

	DataFile(string path)
	{
		Path = path;
		m_Connection = new SqliteConnectionStringBuilder { DataSource = path, Mode = SqliteOpenMode.ReadOnly }.ToString();
	}

	/// <summary>The Data folder copied beside the server, else the one in the source tree above it.</summary>
	public static string FindSource()
	{
		foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
		{
			if (File.Exists(System.IO.Path.Combine(start, "Data", "schema.sql"))) return System.IO.Path.Combine(start, "Data");
			for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
			{
				string candidate = System.IO.Path.Combine(dir.FullName, "002_ObleFen", "Data");
				if (File.Exists(System.IO.Path.Combine(candidate, "schema.sql"))) return candidate;
			}
		}
		throw new DirectoryNotFoundException("002_ObleFen/Data (schema.sql) not found");
	}

	public static DataFile Build(string sourceDir, string targetPath)
	{
		Directory.CreateDirectory(System.IO.Path.GetDirectoryName(targetPath));
		if (File.Exists(targetPath)) File.Delete(targetPath);
		using (var db = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = targetPath, Pooling = false }.ToString()))
		{
			db.Open();
			using (var tx = db.BeginTransaction())
			{
				Execute(db, tx, File.ReadAllText(System.IO.Path.Combine(sourceDir, "schema.sql")));
				foreach (string tsv in Directory.GetFiles(sourceDir, "*.tsv"))
					Insert(db, tx, System.IO.Path.GetFileNameWithoutExtension(tsv), File.ReadAllLines(tsv));
				tx.Commit();
			}
		}
		var data = new DataFile(targetPath);
		data.Bytes = File.ReadAllBytes(targetPath);
		return data;
	}

	static void Execute(SqliteConnection db, SqliteTransaction tx, string sql)
	{
		using (var cmd = db.CreateCommand()) { cmd.Transaction = tx; cmd.CommandText = sql; cmd.ExecuteNonQuery(); }
	}

	static void Insert(SqliteConnection db, SqliteTransaction tx, string table, string[] lines)
	{
		if (lines.Length == 0) return;
		string[] columns = lines[0].Split('\t');
		var names = new List<string>();
		var values = new List<string>();
		for (int i = 0; i < columns.Length; i++) { names.Add("\"" + columns[i] + "\""); values.Add("$p" + i); }
		using (var cmd = db.CreateCommand())
		{
			cmd.Transaction = tx;
			cmd.CommandText = string.Format("INSERT INTO \"{0}\" ({1}) VALUES ({2})", table, string.Join(", ", names), string.Join(", ", values));
			for (int i = 0; i < columns.Length; i++) cmd.Parameters.Add(new SqliteParameter("$p" + i, SqliteType.Text));
			for (int row = 1; row < lines.Length; row++)
			{
				if (lines[row].Length == 0) continue;
				string[] cells = lines[row].Split('\t');
				// An empty or missing cell is NULL: the readers give their default for it.
				for (int i = 0; i < columns.Length; i++)
					cmd.Parameters[i].Value = i < cells.Length && cells[i].Length > 0 ? cells[i] : (object)DBNull.Value;
				cmd.ExecuteNonQuery();
			}
		}
	}

	/// <summary>
	/// The rows of a table whose keyColumn equals key (all rows when keyColumn is null), each as
	/// column name to text (NULL gives no entry).
	/// </summary>
	public List<Dictionary<string, string>> Rows(string table, string keyColumn = null, string key = null)
	{
		var result = new List<Dictionary<string, string>>();
		using (var db = new SqliteConnection(m_Connection))
		{
			db.Open();
			using (var cmd = db.CreateCommand())
			{
				cmd.CommandText = "SELECT * FROM \"" + table + "\"" + (keyColumn == null ? "" : " WHERE \"" + keyColumn + "\" = $key");
				if (keyColumn != null) cmd.Parameters.AddWithValue("$key", key);
				using (var reader = cmd.ExecuteReader())
					while (reader.Read())
					{
						var row = new Dictionary<string, string>();
						for (int i = 0; i < reader.FieldCount; i++)
							if (!reader.IsDBNull(i)) row[reader.GetName(i)] = reader.GetString(i);
						result.Add(row);
					}
			}
		}
		return result;
	}

	/// <summary>One cell of the first row whose keyColumn equals key; null when there is none.</summary>
	public string Cell(string table, string keyColumn, string key, string column)
	{
		List<Dictionary<string, string>> rows = Rows(table, keyColumn, key);
		string value;
		return rows.Count > 0 && rows[0].TryGetValue(column, out value) ? value : null;
	}
}
