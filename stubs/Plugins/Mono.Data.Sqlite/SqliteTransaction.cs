// Stands in for Mono.Data.Sqlite.SqliteTransaction, handing its work on to Microsoft.Data.Sqlite.
using System;

namespace Mono.Data.Sqlite
{
    /// <summary>
    /// Unlike Mono's class, not a DbTransaction: no Connection property.
    /// </summary>
    public class SqliteTransaction : IDisposable
    {
        internal readonly Microsoft.Data.Sqlite.SqliteTransaction m_Inner;

        internal SqliteTransaction(Microsoft.Data.Sqlite.SqliteTransaction inner)
        {
            m_Inner = inner;
        }

        public void Commit() { m_Inner.Commit(); }

        public void Rollback() { m_Inner.Rollback(); }

        public void Dispose() { m_Inner.Dispose(); }
    }
}
