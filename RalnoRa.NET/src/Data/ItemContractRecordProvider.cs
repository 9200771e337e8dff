/*
 * Loads and saves sold item contracts in ItemContractRecord and sets them inactive. Get reads one
 * row by Guid, maps it field by field, then loads its lines through
 * ItemContractDetailRecordProvider on the same database. Save writes only the header row. A new
 * line's insert copies data from its record, so the record must be saved before its lines.
 * SetInactiveContract switches a record to inactive at most once, and can mark it credited at the
 * same time.
 */
using System;
using System.Collections.Generic;
using System.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// The item contracts sold (table ItemContractRecord), one per contract item on a sale, with
    /// their lines (ItemContractDetailRecordProvider).
    /// </summary>
    public class ItemContractRecordProvider
    {
        private readonly DbUniversal _currentDb;

        public ItemContractRecordProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public ItemContractRecordProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>The contract record with its lines, or null when there is none.</summary>
        public ItemContractRecord Get(Guid guid)
        {
            // The Guid is passed as its string form, the same form Save stores.
            DataRow row = _currentDb.GetDataRow(
                @"SELECT Guid, ExpireTimeUnit, ExpireTime, Max_Value, TaxInclude, ItemKeyId, RecordDate, EntityKeyId, DocumentGuid, DocumentDetailGuid,
                         TotalValue, ExpiredDate, Credited, FullyCharged, Inactive
                  FROM ItemContractRecord WHERE Guid = @p_guid;",
                _currentDb.CreateParameter("@p_guid", guid.ToString()));
            // No matching row gives null rather than an empty record.
            if (row == null)
                return null;

            ItemContractRecord record = new ItemContractRecord();
            // The Guid comes from the argument, not from the row.
            record.Guid = guid;
            // The stored int is cast to PeriodicityUnity as it is, with no range check.
            record.ExpireTimeUnit = (PeriodicityUnity)Convert.ToInt32(row["ExpireTimeUnit"]);
            record.ExpireTime = Convert.ToInt32(row["ExpireTime"]);
            record.MaxValue = Convert.ToDecimal(row["Max_Value"]);
            record.TaxInclude = Convert.ToBoolean(row["TaxInclude"]);
            record.ItemKeyId = row["ItemKeyId"].ToString();
            record.RecordDate = Convert.ToDateTime(row["RecordDate"]);
            record.EntityKeyId = row["EntityKeyId"].ToString();
            // Document Guids that are empty or do not parse become Guid.Empty. Save later writes
            // Guid.Empty's text back for such a record.
            record.DocumentGuid = Guid.TryParse(row["DocumentGuid"].ToString(), out Guid documentGuid) ? documentGuid : Guid.Empty;
            record.DocumentDetailGuid = Guid.TryParse(row["DocumentDetailGuid"].ToString(), out Guid detailGuid) ? detailGuid : Guid.Empty;
            record.TotalValue = Convert.ToDecimal(row["TotalValue"]);
            record.ExpiredDate = Convert.ToDateTime(row["ExpiredDate"]);
            record.Credited = Convert.ToBoolean(row["Credited"]);
            record.FullyCharged = Convert.ToBoolean(row["FullyCharged"]);
            record.Inactive = Convert.ToBoolean(row["Inactive"]);
            // Details is always set, to an empty list when the record has no lines.
            record.Details = new ItemContractDetailRecordProvider(_currentDb).GetAll(guid.ToString());
            return record;
        }

        /// <summary>Inserts (isNew) or updates the contract record by its Guid; its lines are saved apart.</summary>
        public bool Save(ItemContractRecord entity, bool isNew)
        {
            // The insert writes all fifteen columns. The update rewrites every column except Guid,
            // which it uses as the key. An update with an unknown Guid changes nothing and Save
            // returns false.
            string sql = isNew
                ? @"INSERT INTO ItemContractRecord
                        (Guid, ExpireTimeUnit, ExpireTime, Max_Value, TaxInclude, ItemKeyId, RecordDate, EntityKeyId, DocumentGuid, DocumentDetailGuid,
                         TotalValue, ExpiredDate, Credited, FullyCharged, Inactive)
                    VALUES
                        (@p_guid, @p_expireTimeUnit, @p_expireTime, @p_maxValue, @p_taxInclude, @p_itemKeyId, @p_recordDate, @p_entityKeyId, @p_documentGuid,
                         @p_detailGuid, @p_totalValue, @p_expiredDate, @p_credited, @p_fullyCharged, @p_inactive);"
                : @"UPDATE ItemContractRecord SET ExpireTimeUnit = @p_expireTimeUnit, ExpireTime = @p_expireTime, Max_Value = @p_maxValue,
                        TaxInclude = @p_taxInclude, ItemKeyId = @p_itemKeyId, RecordDate = @p_recordDate, EntityKeyId = @p_entityKeyId,
                        DocumentGuid = @p_documentGuid, DocumentDetailGuid = @p_detailGuid, TotalValue = @p_totalValue, ExpiredDate = @p_expiredDate,
                        Credited = @p_credited, FullyCharged = @p_fullyCharged, Inactive = @p_inactive
                    WHERE Guid = @p_guid;";
            // A null EntityKeyId is stored as an empty string, while ItemKeyId is passed as it is.
            // The result is true only when at least one row was affected.
            return _currentDb.ExecuteCommand(sql,
                _currentDb.CreateParameter("@p_guid", entity.Guid.ToString()),
                _currentDb.CreateParameter("@p_expireTimeUnit", (int)entity.ExpireTimeUnit),
                _currentDb.CreateParameter("@p_expireTime", entity.ExpireTime),
                _currentDb.CreateParameter("@p_maxValue", entity.MaxValue),
                _currentDb.CreateParameter("@p_taxInclude", entity.TaxInclude),
                _currentDb.CreateParameter("@p_itemKeyId", entity.ItemKeyId),
                _currentDb.CreateParameter("@p_recordDate", entity.RecordDate),
                _currentDb.CreateParameter("@p_entityKeyId", entity.EntityKeyId ?? string.Empty),
                _currentDb.CreateParameter("@p_documentGuid", entity.DocumentGuid.ToString()),
                _currentDb.CreateParameter("@p_detailGuid", entity.DocumentDetailGuid.ToString()),
                _currentDb.CreateParameter("@p_totalValue", entity.TotalValue),
                _currentDb.CreateParameter("@p_expiredDate", entity.ExpiredDate),
                _currentDb.CreateParameter("@p_credited", entity.Credited),
                _currentDb.CreateParameter("@p_fullyCharged", entity.FullyCharged),
                _currentDb.CreateParameter("@p_inactive", entity.Inactive)) > 0;
        }

        /// <summary>
        /// Sets a contract inactive by hand (credited false) or because its sale was credited
        /// (credited true, as a credit note does). Returns the contracts it changed: empty when the
        /// record does not exist or is already inactive.
        /// </summary>
        public List<Guid> SetInactiveContract(Guid recordGuid, bool credited)
        {
            List<Guid> updated = new List<Guid>();
            // The Inactive = 0 condition makes this act only once, and Credited OR @p_credited
            // keeps a credited flag that is already set. Example: an active, uncredited record
            // called with credited true becomes Inactive 1 and Credited 1, and its Guid is
            // returned. A second call then matches no row and returns an empty list, whatever
            // credited is. So a contract set inactive by hand cannot be marked credited later
            // through this method.
            int rows = _currentDb.ExecuteCommand(
                "UPDATE ItemContractRecord SET Inactive = 1, Credited = (Credited OR @p_credited) WHERE Guid = @p_guid AND Inactive = 0;",
                _currentDb.CreateParameter("@p_guid", recordGuid.ToString()),
                _currentDb.CreateParameter("@p_credited", credited));
            // The list holds at most this one Guid.
            if (rows > 0)
                updated.Add(recordGuid);
            return updated;
        }
    }
}
