using System;
using System.Collections;
using RalnoRa.Framework;

namespace RalnoRa.DataSync
{
    /// <summary>
    /// Synchronizer of a type that lives only in the database every terminal reads: a change made
    /// on another terminal has nothing in memory to update, so it tells the open lists of the type
    /// to reload (DataOperationsManager.OnRefreshEntityList).
    /// </summary>
    public abstract class StoredEntitySynchronizer<T> : InMemoryOperationProvider
    {
        /// <summary>
        /// Nothing is kept in memory; the records are read through their provider.
        /// </summary>
        public virtual IEnumerable GetList()
        {
            throw new NotSupportedException(typeof(T).Name + " is read from the database, not kept in memory.");
        }

        public void Save(object entity)
        {
            DataOperationsManager.OnRefreshEntityList(typeof(T));
        }

        public void Update(object entity)
        {
            DataOperationsManager.OnRefreshEntityList(typeof(T));
        }

        public void Delete(object entity)
        {
            DataOperationsManager.OnRefreshEntityList(typeof(T));
        }

        public void ReloadList()
        {
            DataOperationsManager.OnRefreshEntityList(typeof(T));
        }
    }
}
