using System;
using System.Collections.Generic;
using System.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// The permissions of a user group: rows of UsersActionsConfig (GroupId, ActionId, ActionKey),
    /// read as a dictionary keyed by ActionKey. UserGroupProvider writes the rows itself.
    /// </summary>
    public class UserActionsConfigProvider
    {
        private DbUniversal _currentDb;

        public UserActionsConfigProvider()
            : this(Db.CurrentDatabase)
        {
        }

        public UserActionsConfigProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// The group's permissions keyed by ActionKey. A row written before ActionKey existed is
        /// keyed by its ActionId; a key that repeats keeps its first row.
        /// </summary>
        public Dictionary<string, UserActionConfigBE> GetUserActionConfigGroup(int groupId)
        {
            Dictionary<string, UserActionConfigBE> permissions = new Dictionary<string, UserActionConfigBE>();
            IDbDataParameter[] parameters = new IDbDataParameter[1];
            parameters[0] = _currentDb.CreateParameter("@p_groupId", groupId);

            DataTable dt = _currentDb.GetDataTable("Select ActionId, ActionKey From UsersActionsConfig Where GroupId = @p_groupId Order By Id;", parameters);
            if (dt == null)
                return permissions;

            foreach (DataRow row in dt.Rows)
            {
                UserActionConfigBE action = new UserActionConfigBE();
                action.ActionId = row.IsNull("ActionId") ? 0 : Convert.ToInt32(row["ActionId"]);

                string key = row.IsNull("ActionKey") || row["ActionKey"].ToString() == string.Empty
                    ? action.ActionId.ToString()
                    : row["ActionKey"].ToString();

                if (!permissions.ContainsKey(key))
                    permissions.Add(key, action);
            }

            return permissions;
        }

        /// <summary>
        /// Removes every permission row of the group.
        /// </summary>
        public int Delete(int groupId)
        {
            IDbDataParameter[] parameters = new IDbDataParameter[1];
            parameters[0] = _currentDb.CreateParameter("@p_groupId", groupId);

            return _currentDb.ExecuteCommand("Delete From UsersActionsConfig Where GroupId = @p_groupId;", parameters);
        }
    }
}
