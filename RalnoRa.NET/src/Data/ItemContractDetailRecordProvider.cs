/*
 * Reads and writes the lines of sold item contracts in ItemContractDetailRecord. GetAll maps the
 * rows of one contract record to ItemContractDetailRecord objects. Save inserts or updates one
 * line; an insert copies the item key and record date from the parent ItemContractRecord row.
 * ItemContractRecordProvider.Get calls GetAll on the same database to fill a record's Details.
 */
using System;
using System.Collections.Generic;
using System.Data;
using RalnoRa.Entities;

namespace RalnoRa.Data
{
    /// <summary>
    /// The lines of the item contracts sold (table ItemContractDetailRecord): per component of the
    /// contract, its limits and what has been used of it so far.
    /// </summary>
    public class ItemContractDetailRecordProvider
    {
        private readonly DbUniversal _currentDb;

        public ItemContractDetailRecordProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public ItemContractDetailRecordProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>The lines of one contract record.</summary>
        public List<ItemContractDetailRecord> GetAll(string recordGuid)
        {
            List<ItemContractDetailRecord> result = new List<ItemContractDetailRecord>();
            DataTable dt = _currentDb.GetDataTable(
                "SELECT Guid, RecordGuid, ComponentKeyId, DetailType, Max_Value, MaxQuantity, TotalValue, TotalQuantity FROM ItemContractDetailRecord WHERE RecordGuid = @p_recordGuid;",
                _currentDb.CreateParameter("@p_recordGuid", recordGuid));
            // A null table from GetDataTable is treated as a record with no lines.
            if (dt == null)
                return result;

            foreach (DataRow row in dt.Rows)
            {
                ItemContractDetailRecord detail = new ItemContractDetailRecord();
                // Guid text that does not parse becomes Guid.Empty instead of raising an
                // exception.
                detail.Guid = Guid.TryParse(row["Guid"].ToString(), out Guid guid) ? guid : Guid.Empty;
                detail.RecordGuid = Guid.TryParse(row["RecordGuid"].ToString(), out Guid record) ? record : Guid.Empty;
                detail.ComponentKeyId = row["ComponentKeyId"].ToString();
                // The stored int is cast to the enum as it is, with no range check.
                detail.DetailType = (RalnoRa.Utils.ItemContractDetailType)Convert.ToInt32(row["DetailType"]);
                // The column is named Max_Value in the table and maps to MaxValue here; Save
                // writes the same column back.
                detail.MaxValue = Convert.ToDecimal(row["Max_Value"]);
                detail.MaxQuantity = Convert.ToDecimal(row["MaxQuantity"]);
                detail.TotalValue = Convert.ToDecimal(row["TotalValue"]);
                detail.TotalQuantity = Convert.ToDecimal(row["TotalQuantity"]);
                result.Add(detail);
            }
            return result;
        }

        /// <summary>
        /// Inserts (isNew) or updates the line by its Guid. A new line takes the item and the date
        /// of its contract record, which must exist.
        /// </summary>
        public bool Save(ItemContractDetailRecord entity, bool isNew)
        {
            // The insert is an INSERT ... SELECT from the parent record. When no
            // ItemContractRecord has the given RecordGuid, no row is written and Save returns
            // false. The update changes neither ItemKeyId nor RecordDate. An update with an
            // unknown Guid also touches no row and returns false.
            string sql = isNew
                ? @"INSERT INTO ItemContractDetailRecord
                        (Guid, RecordGuid, ItemKeyId, ComponentKeyId, DetailType, Max_Value, MaxQuantity, RecordDate, TotalValue, TotalQuantity)
                    SELECT @p_guid, Guid, ItemKeyId, @p_componentKeyId, @p_detailType, @p_maxValue, @p_maxQuantity, RecordDate, @p_totalValue, @p_totalQuantity
                    FROM ItemContractRecord WHERE Guid = @p_recordGuid;"
                : @"UPDATE ItemContractDetailRecord SET RecordGuid = @p_recordGuid, ComponentKeyId = @p_componentKeyId, DetailType = @p_detailType,
                        Max_Value = @p_maxValue, MaxQuantity = @p_maxQuantity, TotalValue = @p_totalValue, TotalQuantity = @p_totalQuantity
                    WHERE Guid = @p_guid;";
            // A null ComponentKeyId is written as an empty string. The result is true only when at
            // least one row was affected.
            return _currentDb.ExecuteCommand(sql,
                _currentDb.CreateParameter("@p_guid", entity.Guid.ToString()),
                _currentDb.CreateParameter("@p_recordGuid", entity.RecordGuid.ToString()),
                _currentDb.CreateParameter("@p_componentKeyId", entity.ComponentKeyId ?? string.Empty),
                _currentDb.CreateParameter("@p_detailType", (int)entity.DetailType),
                _currentDb.CreateParameter("@p_maxValue", entity.MaxValue),
                _currentDb.CreateParameter("@p_maxQuantity", entity.MaxQuantity),
                _currentDb.CreateParameter("@p_totalValue", entity.TotalValue),
                _currentDb.CreateParameter("@p_totalQuantity", entity.TotalQuantity)) > 0;
        }
    }
}
