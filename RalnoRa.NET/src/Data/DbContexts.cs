using System;
using System.Collections.Generic;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// Connections kept apart for a caller, keyed by a hint (DbWrapper uses the calling method). A
    /// connection added under a key that is in use replaces it, and the old one is closed.
    /// </summary>
    public static class DbContexts
    {
        private static readonly Dictionary<string, ISqlDA> _pool = new Dictionary<string, ISqlDA>();
        private static readonly object _lock = new object();

        public static void AddToPoolWithHint(string key, ISqlDA connection)
        {
            ISqlDA old;
            lock (_lock)
            {
                _pool.TryGetValue(key, out old);
                _pool[key] = connection;
            }
            if (old != null && !ReferenceEquals(old, connection))
                CloseQuietly(old);
        }

        /// <summary>Rolls back what the connection left open, closes it and forgets the key.</summary>
        public static void DisposeWithHint(string key)
        {
            ISqlDA connection;
            lock (_lock)
            {
                if (!_pool.TryGetValue(key, out connection))
                    return;
                _pool.Remove(key);
            }
            CloseQuietly(connection);
        }

        private static void CloseQuietly(ISqlDA connection)
        {
            try
            {
                if (connection.HasActiveTransactions())
                    connection.RollbackTransaction();
                connection.Close();
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }
    }
}
