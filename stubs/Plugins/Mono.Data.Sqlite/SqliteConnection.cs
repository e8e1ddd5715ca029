// Stands in for Mono.Data.Sqlite.SqliteConnection (the SQLite provider shipped with Unity's Mono),
// handing its work on to Microsoft.Data.Sqlite. Accepts Mono's "URI=file:<path>" connection string.
using System;
using System.Data;

namespace Mono.Data.Sqlite
{
    public class SqliteConnection : IDisposable
    {
        const string MONOURI = "URI=file:";

        internal readonly Microsoft.Data.Sqlite.SqliteConnection m_Inner = new Microsoft.Data.Sqlite.SqliteConnection();
        string m_ConnectionString = string.Empty;

        public SqliteConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        /// <summary>Keeps the string as given; Microsoft.Data.Sqlite gets "Data Source=&lt;path&gt;".</summary>
        public string ConnectionString
        {
            get { return m_ConnectionString; }
            set
            {
                m_ConnectionString = value ?? string.Empty;
                m_Inner.ConnectionString = m_ConnectionString.StartsWith(MONOURI, StringComparison.OrdinalIgnoreCase)
                    ? new Microsoft.Data.Sqlite.SqliteConnectionStringBuilder { DataSource = m_ConnectionString.Substring(MONOURI.Length) }.ToString()
                    : m_ConnectionString;
            }
        }

        public ConnectionState State { get { return m_Inner.State; } }

        public void Open() { m_Inner.Open(); }

        public void Close() { m_Inner.Close(); }

        public SqliteCommand CreateCommand() { return new SqliteCommand(m_Inner.CreateCommand()); }

        public SqliteTransaction BeginTransaction() { return new SqliteTransaction(m_Inner.BeginTransaction()); }

        /// <summary>Releases the pooled handles of this connection's file, so the file is no longer held open.</summary>
        public static void ClearPool(SqliteConnection connection)
        {
            Microsoft.Data.Sqlite.SqliteConnection.ClearPool(connection.m_Inner);
        }

        public void Dispose() { m_Inner.Dispose(); }
    }
}
