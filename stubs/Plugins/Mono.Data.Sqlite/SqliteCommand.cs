// Stands in for Mono.Data.Sqlite.SqliteCommand, handing its work on to Microsoft.Data.Sqlite.
using System;

namespace Mono.Data.Sqlite
{
    public class SqliteCommand : IDisposable
    {
        readonly Microsoft.Data.Sqlite.SqliteCommand m_Inner;
        SqliteTransaction m_Transaction;

        /// <summary>
        /// Only this assembly can create a command here, while the library's SqliteCommand has
        /// public constructors.
        /// </summary>
        internal SqliteCommand(Microsoft.Data.Sqlite.SqliteCommand inner)
        {
            m_Inner = inner;
        }

        public string CommandText
        {
            get { return m_Inner.CommandText; }
            set { m_Inner.CommandText = value; }
        }

        public SqliteTransaction Transaction
        {
            get { return m_Transaction; }
            set
            {
                m_Transaction = value;
                m_Inner.Transaction = value == null ? null : value.m_Inner;
            }
        }

        public int ExecuteNonQuery() { return m_Inner.ExecuteNonQuery(); }

        public SqliteDataReader ExecuteReader() { return new SqliteDataReader(m_Inner.ExecuteReader()); }

        public void Dispose() { m_Inner.Dispose(); }
    }
}
