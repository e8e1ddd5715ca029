// Stands in for Mono.Data.Sqlite.SqliteDataReader, handing its work on to Microsoft.Data.Sqlite.
using System;

namespace Mono.Data.Sqlite
{
    public class SqliteDataReader : IDisposable
    {
        readonly Microsoft.Data.Sqlite.SqliteDataReader m_Inner;

        internal SqliteDataReader(Microsoft.Data.Sqlite.SqliteDataReader inner)
        {
            m_Inner = inner;
        }

        public bool Read() { return m_Inner.Read(); }

        /// <summary>Throws for a column name the row does not have.</summary>
        public int GetOrdinal(string name) { return m_Inner.GetOrdinal(name); }

        public bool IsDBNull(int ordinal) { return m_Inner.IsDBNull(ordinal); }

        public string GetString(int ordinal) { return m_Inner.GetString(ordinal); }

        public void Dispose() { m_Inner.Dispose(); }
    }
}
