/*
 * Loads and saves entities in Entities, together with their type links in EntitiesTypes, all
 * through one DbUniversal. Get builds the fullest entity: the row comes through DataRowMapper,
 * Kind sets IsCustomer and IsSuplier from EntityType, addresses come from EntityAddressProvider
 * and types from EntityTypesProvider, each on the same database. GetAll sets the kind but reads no
 * addresses or types, and GetCustomersBetween sets neither. Save writes only the Columns that the
 * current table actually has and then replaces the type links. GetEntityBalance ages
 * checking-account movements against today's date inside the SQL.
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
    /// Customers, suppliers and other entities (table Entities), with their addresses and their types (table EntitiesTypes).
    /// </summary>
    public class EntityProvider
    {
        /// <summary>The columns of Entities that Entity holds (Id and SyncStamp the server sets; Balance the movements keep).</summary>
        private static readonly string[] Columns =
        {
            "KeyId", "EntityType", "Name", "Address", "PostalCode", "City", "State", "Country", "Vat", "BankName",
            "BankIdentifierCode", "BankIBAN", "BankCardNumber", "ContactName", "ContactPhone", "Phone1", "Phone2",
            "Phone3", "Phone4", "MobilePhone1", "MobilePhone2", "Fax1", "Fax2", "ContactEmail", "Email1", "Email2",
            "WebSite", "Obs", "LimitCredit", "LastPurchase", "Discount", "DateOfBirth", "Password",
            "DefaultRetailPrice", "DefaultPaymentType", "Latitude", "Longitude", "HoldingTaxType",
            "DefaultPaymentMode", "SalesMan", "PriceLine", "PictureId", "ThumbId", "SalesZoneId", "AddressLine2",
            "PortNumber", "complement", "Neighborhood", "Reference", "DeliveryRegionId", "WarningMessage",
            "WarehouseId"
        };

        /// <summary>
        /// The database every command of this instance runs on; it is also handed to the address
        /// and type providers.
        /// </summary>
        private readonly DbUniversal _currentDb;

        public EntityProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public EntityProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// The entity with this key and its addresses; null when there is none.
        /// </summary>
        public Entity Get(string keyId)
        {
            var row = _currentDb.GetDataRow("SELECT * FROM Entities WHERE KeyId = @p_keyId;", _currentDb.CreateParameter("@p_keyId", keyId));
            if (row == null)
                return null;
            var entity = Kind(DataRowMapper.Fill(new Entity(), row));
            // A null address list becomes an empty one, so callers can iterate AddressList without
            // a null check.
            entity.AddressList = new EntityAddressProvider(_currentDb).GetAllByCustomer(keyId) ?? new List<EntityAddress>();
            // The join drops links to types missing from EntityTypes, and DISTINCT drops repeated
            // links, so ToDictionary gets no duplicate Id. Each type is then loaded by its own
            // query through EntityTypesProvider.
            entity.Types = _currentDb.GetDataTable("SELECT DISTINCT EntityTypes.Id FROM EntitiesTypes INNER JOIN EntityTypes ON EntityTypes.Id = EntitiesTypes.EntityTypeId WHERE EntitiesTypes.EntityKeyId = @p_keyId;",
                _currentDb.CreateParameter("@p_keyId", keyId)).Rows.Cast<DataRow>().Select(r => new EntityTypesProvider(_currentDb).Get(Convert.ToInt32(r[0]))).ToDictionary(t => t.Id);
            return entity;
        }

        public List<Entity> GetAll()
        {
            // Only the kind flags are set here; AddressList and Types are not loaded.
            return DataRowMapper.FillAll<Entity>(_currentDb.GetDataTable("SELECT * FROM Entities ORDER BY KeyId;")).Select(Kind).ToList();
        }

        /// <summary>The entity's kind is its EntityType (Entities has no column for IsCustomer or IsSuplier).</summary>
        private static Entity Kind(Entity entity)
        {
            // At most one of the two flags is true, and both are false for any other EntityType.
            entity.IsCustomer = entity.EntityType == (int)EntityBE.TypeEntity.Customer;
            entity.IsSuplier = entity.EntityType == (int)EntityBE.TypeEntity.Provider;
            return entity;
        }

        /// <summary>
        /// The entities whose key lies between the two keys; with numeric the keys are compared as
        /// numbers (keys that are not numbers are left out).
        /// </summary>
        public List<Entity> GetCustomersBetween(string initialKeyId, string finalKeyId, bool numeric)
        {
            // REGEXP is MySQL syntax and, in numeric mode, keeps only all-digit keys. For the
            // range "5" to "20", numeric mode includes "10" and leaves out "A1", while text mode
            // leaves out "10" because "10" sorts before "5" as text.
            var where = numeric
                ? "KeyId REGEXP '^[0-9]+$' AND CAST(KeyId AS DECIMAL(25,0)) BETWEEN CAST(@p_initial AS DECIMAL(25,0)) AND CAST(@p_final AS DECIMAL(25,0))"
                : "KeyId BETWEEN @p_initial AND @p_final";
            // The order follows the same comparison that was used in the filter.
            var table = _currentDb.GetDataTable("SELECT * FROM Entities WHERE " + where + " ORDER BY " + (numeric ? "CAST(KeyId AS DECIMAL(25,0))" : "KeyId") + ";",
                _currentDb.CreateParameter("@p_initial", initialKeyId),
                _currentDb.CreateParameter("@p_final", finalKeyId));
            // Kind is not applied here, so IsCustomer and IsSuplier are not set from EntityType.
            return DataRowMapper.FillAll<Entity>(table);
        }

        /// <summary>
        /// The customer's checking-account balance by ageing period on today's date: debits
        /// ('D') add, credits ('C') subtract.
        /// </summary>
        public EntityBalance GetEntityBalance(string keyId)
        {
            // The inner query signs each movement: 'C' gives -Total, 'D' gives +Total, and any
            // other type gives 0. The outer query sorts each signed amount into a bucket by days
            // past ExpirationDate. A movement due 45 days ago lands in Period2, and one due
            // tomorrow (DATEDIFF -1) or with no date lands in Unexpired. When the customer has no
            // movements, each SUM is NULL.
            var row = _currentDb.GetDataRow(@"SELECT
                    SUM(CASE WHEN DATEDIFF(CURDATE(), ExpirationDate) < 0 OR ExpirationDate IS NULL THEN Amount ELSE 0 END) AS Unexpired,
                    SUM(CASE WHEN DATEDIFF(CURDATE(), ExpirationDate) BETWEEN 0 AND 30 THEN Amount ELSE 0 END) AS Period1,
                    SUM(CASE WHEN DATEDIFF(CURDATE(), ExpirationDate) BETWEEN 31 AND 60 THEN Amount ELSE 0 END) AS Period2,
                    SUM(CASE WHEN DATEDIFF(CURDATE(), ExpirationDate) BETWEEN 61 AND 90 THEN Amount ELSE 0 END) AS Period3,
                    SUM(CASE WHEN DATEDIFF(CURDATE(), ExpirationDate) > 90 THEN Amount ELSE 0 END) AS Period4
                FROM (SELECT ExpirationDate, CASE WHEN Type = 'C' THEN -Total WHEN Type = 'D' THEN Total ELSE 0 END AS Amount
                      FROM CheckingAccountCustomers WHERE CustomerKeyId = @p_keyId) AS movements;",
                _currentDb.CreateParameter("@p_keyId", keyId));
            // When no row comes back, the balance is returned as newly constructed.
            var balance = new EntityBalance();
            if (row != null)
                DataRowMapper.Fill(balance, row);
            return balance;
        }

        public void Save(Entity entity, bool isNew)
        {
            // Each Save checks every column with ColumnExists, so a column that the current schema
            // lacks is left out instead of making the write fail.
            var columns = Columns.Where(c => _currentDb.ColumnExists("Entities", c)).ToList();
            DataRowMapper.Save(_currentDb, "Entities", entity, columns, new[] { "KeyId" }, isNew);
            // A null Types leaves EntitiesTypes untouched, while an empty dictionary removes every
            // link. The delete and the inserts are separate commands.
            if (entity.Types != null)
            {
                _currentDb.ExecuteCommand("DELETE FROM EntitiesTypes WHERE EntityKeyId = @p_keyId;", _currentDb.CreateParameter("@p_keyId", entity.KeyId));
                foreach (int typeId in entity.Types.Keys)
                    _currentDb.ExecuteCommand("INSERT INTO EntitiesTypes (EntityKeyId, EntityTypeId) VALUES (@p_keyId, @p_typeId);", _currentDb.CreateParameter("@p_keyId", entity.KeyId), _currentDb.CreateParameter("@p_typeId", typeId));
            }
            // Set only after every write has returned.
            entity.IsNew = false;
        }

        public bool Delete(Entity entity)
        {
            // Returns true only when a row was removed; EntitiesTypes rows are not touched here.
            return _currentDb.ExecuteCommand("DELETE FROM Entities WHERE KeyId = @p_keyId;", _currentDb.CreateParameter("@p_keyId", entity.KeyId)) > 0;
        }

        public void UpdateEntityLastPurchase(Entity entity)
        {
            // Only LastPurchase is written; the other columns keep their stored values.
            _currentDb.ExecuteCommand("UPDATE Entities SET LastPurchase = @p_lastPurchase WHERE KeyId = @p_keyId;",
                _currentDb.CreateParameter("@p_lastPurchase", entity.LastPurchase),
                _currentDb.CreateParameter("@p_keyId", entity.KeyId));
        }

        public bool UpdateCloudSyncStamp(int id)
        {
            // The row is matched by its numeric Id, not by KeyId, and its own SyncStamp is copied
            // into CloudSyncStamp. Returns true when the command reports any affected row.
            return _currentDb.ExecuteCommand("UPDATE Entities SET CloudSyncStamp = SyncStamp WHERE Id = @p_id;", _currentDb.CreateParameter("@p_id", id)) > 0;
        }
    }
}
