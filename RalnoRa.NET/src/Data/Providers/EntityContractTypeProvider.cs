/*
 * Reads every contract type from EntityContractType into a list ordered by Id, mapping each row's
 * five columns onto an EntityContractType, using the database given to the constructor or, by
 * default, Db.CurrentDatabase.
 */
using System;
using System.Collections.Generic;
using System.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data.Providers
{
    /// <summary>
    /// The types of entity contracts (table EntityContractType).
    /// </summary>
    public class EntityContractTypeProvider
    {
        private readonly DbUniversal _currentDb;

        public EntityContractTypeProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public EntityContractTypeProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// Every type, by id.
        /// </summary>
        public List<EntityContractType> GetAll()
        {
            var result = new List<EntityContractType>();
            foreach (DataRow row in _currentDb.GetDataTable("SELECT Id, Description, Renewable, Periodicity, ContractType FROM EntityContractType ORDER BY Id").Rows)
            {
                // Periodicity and ContractType are stored as integers and cast straight to their
                // enums, so a stored number matching no member still comes back as that number
                // typed as the enum. Renewable goes through Convert.ToBoolean, which accepts a
                // boolean or a number, with nonzero read as true.
                result.Add(new EntityContractType
                {
                    Id = Convert.ToInt32(row["Id"]),
                    Description = row["Description"].ToString(),
                    Renewable = Convert.ToBoolean(row["Renewable"]),
                    Periodicity = (SimplePeriodicityType)Convert.ToInt32(row["Periodicity"]),
                    ContractType = (ContractServiceType)Convert.ToInt32(row["ContractType"])
                });
            }
            return result;
        }
    }
}
