/*
 * Loads the SerialNumberType table into a dictionary keyed by Id, reading through the shared
 * current database unless the constructor is given another handle.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RalnoRa.Data.Providers;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// Serial number types (table SerialNumberType).
    /// </summary>
    public class SerialNumberTypeProvider
    {
        private readonly DbUniversal _currentDb;

        public SerialNumberTypeProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public SerialNumberTypeProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// DataRowMapper maps the rows, and each is keyed by its Id. Two rows with the same Id make
        /// ToDictionary throw an ArgumentException.
        /// </summary>
        public Dictionary<int, SerialNumberType> GetDictionary()
        {
            return DataRowMapper.FillAll<SerialNumberType>(_currentDb.GetDataTable("SELECT * FROM SerialNumberType ORDER BY Id;")).ToDictionary(x => x.Id);
        }
    }
}
