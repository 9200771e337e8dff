using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// Stores IConfig objects in the Config table: one row per Id and SecondaryId, the object's
    /// own serialization (JSON) in Data. For IConfigExtended the description, owner and
    /// permission go in their columns too. Saves and deletes are announced to the data operation
    /// listeners.
    /// </summary>
    public class ConfigProvider
    {
        private readonly DbUniversal _currentDb;

        public ConfigProvider() : this(Db.CurrentDatabase)
        {
        }

        public ConfigProvider(DbUniversal database)
        {
            _currentDb = database;
        }

        /// <summary>
        /// Fills the object from its stored row. False when there is no row or the stored data
        /// does not deserialize.
        /// </summary>
        public bool Get(IConfig config)
        {
            if (config == null)
            {
                return false;
            }

            DataRow row = _currentDb.GetDataRow(
                "select Data, Description, UserId, PermissionType from Config where Id = @p_id and SecondaryId = @p_secondaryId;",
                KeyParameters(config));
            if (row == null)
            {
                return false;
            }

            return Fill(config, row);
        }

        /// <summary>
        /// Fills each object of the list from its stored row; objects without a row are left as
        /// they are.
        /// </summary>
        public void Load(List<IConfig> configs)
        {
            if (configs == null)
            {
                return;
            }
            foreach (IConfig config in configs)
            {
                Get(config);
            }
        }

        public bool ConfigExists(IConfig config)
        {
            if (config == null)
            {
                return false;
            }
            object count = _currentDb.ExecuteScalarCommand(
                "select count(*) from Config where Id = @p_id and SecondaryId = @p_secondaryId;",
                KeyParameters(config));
            return Convert.ToInt64(count) > 0;
        }

        /// <summary>
        /// Inserts the object, or updates its row when it is already stored.
        /// </summary>
        public bool Save(IConfig config)
        {
            return InsertUpdate(config);
        }

        public bool Save(IConfig config, bool isNew)
        {
            if (config == null)
            {
                return false;
            }

            bool saved = isNew ? Insert(config) : Update(config);
            if (saved)
            {
                if (isNew)
                {
                    DataOperationsManager.OnCreate(config);
                }
                else
                {
                    DataOperationsManager.OnUpdate(config);
                }
            }
            return saved;
        }

        public bool InsertUpdate(IConfig config)
        {
            if (config == null)
            {
                return false;
            }
            return Save(config, !ConfigExists(config));
        }

        public bool Delete(IConfig config)
        {
            if (config == null)
            {
                return false;
            }
            int rows = _currentDb.ExecuteCommand(
                "delete from Config where Id = @p_id and SecondaryId = @p_secondaryId;",
                KeyParameters(config));
            if (rows > 0)
            {
                DataOperationsManager.OnDelete(config);
            }
            return rows > 0;
        }

        /// <summary>
        /// Every stored object with the given Id (all its SecondaryIds); without an Id, the Id a
        /// new T has. Rows whose data does not deserialize are left out.
        /// </summary>
        public List<T> GetAll<T>(string id = null) where T : IConfig, new()
        {
            if (id == null)
            {
                id = new T().Id;
            }
            DataTable table = _currentDb.GetDataTable(
                "select Data, Description, UserId, PermissionType from Config where Id = @p_id order by SecondaryId;",
                _currentDb.CreateParameter("@p_id", id ?? string.Empty));
            return ToList<T>(table);
        }

        /// <summary>
        /// As GetAll, limited to the rows owned by the user.
        /// </summary>
        public List<T> GetAll<T>(int userId, string id) where T : IConfig, new()
        {
            DataTable table = _currentDb.GetDataTable(
                "select Data, Description, UserId, PermissionType from Config where Id = @p_id and UserId = @p_userId order by SecondaryId;",
                _currentDb.CreateParameter("@p_id", id ?? string.Empty),
                _currentDb.CreateParameter("@p_userId", userId));
            return ToList<T>(table);
        }

        private List<T> ToList<T>(DataTable table) where T : IConfig, new()
        {
            var list = new List<T>();
            if (table == null)
            {
                return list;
            }
            foreach (DataRow row in table.Rows)
            {
                T config = new T();
                if (Fill(config, row))
                {
                    list.Add(config);
                }
            }
            return list;
        }

        private static bool Fill(IConfig config, DataRow row)
        {
            if (row.IsNull("Data") || !config.Deserialize(row["Data"].ToString()))
            {
                return false;
            }

            var extended = config as IConfigExtended;
            if (extended != null)
            {
                if (!row.IsNull("Description"))
                {
                    extended.Description = row["Description"].ToString();
                }
                if (!row.IsNull("UserId"))
                {
                    extended.UserId = Convert.ToInt32(row["UserId"]);
                }
                if (!row.IsNull("PermissionType"))
                {
                    extended.PermissionType = (PermissionTypes)Convert.ToInt32(row["PermissionType"]);
                }
            }
            return true;
        }

        private bool Insert(IConfig config)
        {
            var extended = config as IConfigExtended;
            return _currentDb.ExecuteCommand(
                "insert into Config (Id, SecondaryId, Data, Description, UserId, PermissionType) values (@p_id, @p_secondaryId, @p_data, @p_description, @p_userId, @p_permissionType);",
                RowParameters(config, extended)) > 0;
        }

        private bool Update(IConfig config)
        {
            var extended = config as IConfigExtended;
            string sql = extended == null
                ? "update Config set Data = @p_data, SyncStamp = @p_syncStamp where Id = @p_id and SecondaryId = @p_secondaryId;"
                : "update Config set Data = @p_data, Description = @p_description, UserId = @p_userId, PermissionType = @p_permissionType, SyncStamp = @p_syncStamp where Id = @p_id and SecondaryId = @p_secondaryId;";
            return _currentDb.ExecuteCommand(sql, RowParameters(config, extended)) > 0;
        }

        private DbParameter[] KeyParameters(IConfig config)
        {
            return new[]
            {
                _currentDb.CreateParameter("@p_id", config.Id ?? string.Empty),
                _currentDb.CreateParameter("@p_secondaryId", config.SecondaryId ?? string.Empty)
            };
        }

        private DbParameter[] RowParameters(IConfig config, IConfigExtended extended)
        {
            return new[]
            {
                _currentDb.CreateParameter("@p_id", config.Id ?? string.Empty),
                _currentDb.CreateParameter("@p_secondaryId", config.SecondaryId ?? string.Empty),
                _currentDb.CreateParameter("@p_data", config.Serialize()),
                _currentDb.CreateParameter("@p_description", extended == null ? (object)DBNull.Value : (object)extended.Description ?? DBNull.Value),
                _currentDb.CreateParameter("@p_userId", extended == null ? (object)DBNull.Value : extended.UserId),
                _currentDb.CreateParameter("@p_permissionType", extended == null ? 0 : (int)extended.PermissionType),
                // the time of the save: the row counts as changed for the cloud sync
                _currentDb.CreateParameter("@p_syncStamp", DateTime.Now)
            };
        }
    }
}
