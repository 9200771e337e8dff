using System;
using System.Data;
using RalnoRa.Data.Providers;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// Settings of the delivery service (table DeliveryConfig).
    /// </summary>
    public class DeliveryProvider
    {
        private readonly DbUniversal _currentDb;

        public DeliveryProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public DeliveryProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// The delivery settings row with this id, or null when there is none.
        /// </summary>
        public DeliveryConfigBE DeliveryConfigSelect(int id)
        {
            DataRow row = _currentDb.GetDataRow("SELECT * FROM DeliveryConfig WHERE Id = @p_id;", _currentDb.CreateParameter("@p_id", id));

            return row == null ? null : DataRowMapper.Fill(new DeliveryConfigBE(), row);
        }
    }
}
