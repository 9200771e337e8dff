/*
 * Reads every contract group from EntityContractGroup into a list ordered by Id, using the
 * database given to the constructor or, by default, Db.CurrentDatabase.
 */
using System;
using System.Collections.Generic;
using System.Data;
using RalnoRa.Entities;

namespace RalnoRa.Data.Providers
{
    /// <summary>
    /// The groups of entity contracts (table EntityContractGroup).
    /// </summary>
    public class EntityContractGroupProvider
    {
        private readonly DbUniversal _currentDb;

        public EntityContractGroupProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public EntityContractGroupProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// Every group, by id.
        /// </summary>
        public List<EntityContractGroup> GetAll()
        {
            var result = new List<EntityContractGroup>();
            foreach (DataRow row in _currentDb.GetDataTable("SELECT Id, Description FROM EntityContractGroup ORDER BY Id").Rows)
            {
                // Id goes through Convert.ToInt32, so a NULL Id throws, while a NULL Description
                // becomes an empty string because DBNull.ToString returns empty.
                result.Add(new EntityContractGroup { Id = Convert.ToInt32(row["Id"]), Description = row["Description"].ToString() });
            }
            return result;
        }
    }
}
