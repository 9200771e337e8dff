/*
 * Reads and writes item groups in ItemsGroups through DataRowMapper, linking each group to its
 * parent. Get follows the parent chain by calling itself, one query per level. GetAll loads every
 * group once and links the parents from an in-memory map. Save writes the listed columns keyed on
 * Id.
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
    /// Item families (table ItemsGroups). A group read with Get carries its parent group.
    /// </summary>
    public class ItemGroupProvider
    {
        /// <summary>
        /// These are the columns Save writes, with Id as the key; other columns such as
        /// CloudSyncStamp are left untouched by Save.
        /// </summary>
        private static readonly string[] Columns = { "Id", "IdParent", "Description", "ExtraDescription", "VisibleOnMobile" };

        private readonly DbUniversal _currentDb;

        public ItemGroupProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public ItemGroupProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        public ItemGroupBE Get(int id)
        {
            var row = _currentDb.GetDataRow("SELECT * FROM ItemsGroups WHERE Id = @p_id;", _currentDb.CreateParameter("@p_id", id));
            if (row == null)
                return null;
            var group = DataRowMapper.Fill(new ItemGroupBE(), row);
            // An IdParent of 0, or equal to the group's own Id, marks a top-level group and stops
            // the recursion.
            if (group.IdParent != 0 && group.IdParent != group.Id)
                group.ParentGroup = Get(group.IdParent);
            return group;
        }

        public List<ItemGroupBE> GetAll()
        {
            var groups = DataRowMapper.FillAll<ItemGroupBE>(_currentDb.GetDataTable("SELECT * FROM ItemsGroups ORDER BY Id;"));
            // ToDictionary needs every Id to be unique. A group whose parent Id is not in the
            // table keeps ParentGroup unset.
            var byId = groups.ToDictionary(x => x.Id);
            foreach (var group in groups)
            {
                ItemGroupBE parent;
                if (group.IdParent != group.Id && byId.TryGetValue(group.IdParent, out parent))
                    group.ParentGroup = parent;
            }
            return groups;
        }

        public void Save(ItemGroupBE group, bool isNew)
        {
            DataRowMapper.Save(_currentDb, "ItemsGroups", group, Columns, new[] { "Id" }, isNew);
        }

        public bool UpdateCloudSyncStamp(int id)
        {
            // Copies the row's SyncStamp into CloudSyncStamp. The result is false when no group
            // has this Id.
            return _currentDb.ExecuteCommand("UPDATE ItemsGroups SET CloudSyncStamp = SyncStamp WHERE Id = @p_id;", _currentDb.CreateParameter("@p_id", id)) > 0;
        }
    }
}
