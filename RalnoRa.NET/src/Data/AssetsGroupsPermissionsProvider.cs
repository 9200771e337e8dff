using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// The user groups granted access to an asset (report, folder, grid field, ...), kept in
    /// AssetsGroupPermissions as one row per group, keyed by the asset's Guid string. The overloads
    /// without a DbUniversal use Db.CurrentDatabase.
    /// </summary>
    public static class AssetsGroupsPermissionsProvider
    {
        /// <summary>
        /// Removes every group grant of the asset. Returns false after logging any error.
        /// </summary>
        public static bool Delete(string guid)
        {
            return Delete(Db.CurrentDatabase, guid);
        }

        public static bool Delete(DbUniversal context, string guid)
        {
            try
            {
                DbParameter[] parameters = new DbParameter[1];
                parameters[0] = context.CreateParameter("@p_guid", guid);
                context.ExecuteCommand("DELETE FROM AssetsGroupPermissions WHERE Guid = @p_guid;", parameters);

                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return false;
            }
        }

        /// <summary>
        /// Adds one group grant for the asset. Returns false after logging any error.
        /// </summary>
        public static bool Save(string guid, int groupId)
        {
            return Save(Db.CurrentDatabase, guid, groupId);
        }

        public static bool Save(DbUniversal context, string guid, int groupId)
        {
            try
            {
                DbParameter[] parameters = new DbParameter[2];
                parameters[0] = context.CreateParameter("@p_guid", guid);
                parameters[1] = context.CreateParameter("@p_groupId", groupId);
                context.ExecuteCommand("INSERT INTO AssetsGroupPermissions (Guid, GroupId) VALUES (@p_guid, @p_groupId);", parameters);

                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return false;
            }
        }

        /// <summary>
        /// Adds a grant for each group in turn and stops at the first failure, so earlier grants
        /// stay. A null list adds nothing.
        /// </summary>
        public static bool Save(string guid, IEnumerable<int> groupsId)
        {
            if (groupsId == null)
                return true;

            foreach (int groupId in groupsId)
            {
                if (!Save(guid, groupId))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// One UserGroupBE per grant of the asset, in table order. A NULL GroupId is looked up as
        /// group 0. Errors are logged and rethrown.
        /// </summary>
        public static List<UserGroupBE> GetGroups(string guid)
        {
            return GetGroups(Db.CurrentDatabase, guid);
        }

        public static List<UserGroupBE> GetGroups(DbUniversal context, string guid)
        {
            List<UserGroupBE> groups = new List<UserGroupBE>();

            try
            {
                DbParameter[] parameters = new DbParameter[1];
                parameters[0] = context.CreateParameter("@p_guid", guid);
                DataTable dt = context.GetDataTable("SELECT GroupId FROM AssetsGroupPermissions WHERE Guid = @p_guid;", parameters);

                UserGroupProvider groupProvider = new UserGroupProvider(context);
                foreach (DataRow dr in dt.Rows)
                {
                    int groupId = 0;
                    if (!dr.IsNull("GroupId"))
                        groupId = Convert.ToInt32(dr["GroupId"]);

                    groups.Add(groupProvider.Get(groupId));
                }

                return groups;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw;
            }
        }
    }
}
