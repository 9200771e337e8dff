/*
 * Reads, creates, updates and deletes user group rows in the UsersGroups table through one
 * DbUniversal connection, and attaches each group's permission dictionary from
 * UserActionsConfigProvider when reading. Save picks Insert or Update. Insert, Update and Delete
 * each run in a transaction on that connection: they commit on success, and on any exception they
 * roll back, log and rethrow. Permissions live as rows in UsersActionsConfig and are written by
 * SaveUserAction inside the caller's open transaction. On MySQL, extended object data is saved or
 * deleted alongside the group.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using RalnoRa.Entities;
using RalnoRa.Utils;
namespace RalnoRa.Data
{
    public class UserGroupProvider : IEntityProvider<UserGroupBE>
    {
        /// <summary>
        /// Every query and transaction in this class goes through this connection, including those
        /// made by the action-config provider.
        /// </summary>
        private DbUniversal _currentDb;
        private UserActionsConfigProvider _userActionConfigProvider;
        public UserGroupProvider()
            : this(Db.CurrentDatabase)
        {

        }
        public UserGroupProvider(DbUniversal context)
        {
            _currentDb = context;
            // The action-config provider gets the same context, so its reads and deletes take part
            // in the transactions started here.
            _userActionConfigProvider = new UserActionsConfigProvider(context);
        }
        #region IEntityProvider Members
        #region IEntityProvider<UserGroupBE> Members
        /// <summary>
        /// The string key is converted to an int before lookup, so "42" reads group 42. A
        /// non-numeric key throws from Convert.ToInt32.
        /// </summary>
        public UserGroupBE Get(string KeyId)
        {
           return Get(Convert.ToInt32(KeyId));
        }
        public UserGroupBE Get(int userGroupId)
        {
            string commandText = @"Select
	        Description
    From UsersGroups
    Where
        Id = @p_id;";
            try
            {
                UserGroupBE userGroup = null;
                IDbDataParameter[] parameters = new IDbDataParameter[1];
                parameters[0] = _currentDb.CreateParameter("@p_id", userGroupId);

                // A missing group yields a null row and the method returns null. Id is then set
                // from the argument, not read from the row.
                DataRow row = _currentDb.GetDataRow(commandText, parameters);
                if (row != null)
                {
                    userGroup = new UserGroupBE();
                    userGroup.Id = userGroupId;

                    if (!row.IsNull("Description"))
                        userGroup.Description = row["Description"].ToString();
                    
                    // Each group's permissions are loaded with a separate query through the
                    // action-config provider.
                    userGroup.Permissions = _userActionConfigProvider.GetUserActionConfigGroup(userGroupId);

                    return userGroup;
                }
                else
                    return null;
            }
            catch (Exception ex)
            {
                // Failures are logged and rethrown, so callers get the exception rather than a
                // null result.
                Log.Write(ex);
                throw ex;
            }
        }
        /// <summary>
        /// Returns an empty list, never null, when no table comes back. Each row costs one extra
        /// permissions query, so N groups mean N+1 queries.
        /// </summary>
        public List<UserGroupBE> GetAll()
	    {
            List<UserGroupBE> groups = new List<UserGroupBE>();
            string commandText = @"Select
        Id, Description
    From usersgroups;";
            try
            {
                UserGroupBE userGroup;
                DataTable ds = _currentDb.GetDataTable(commandText);
                if (ds != null)
                {
                    for (int i = 0; i < ds.Rows.Count; i++)
                    {
                        DataRow row = ds.Rows[i];
                        userGroup = new UserGroupBE();

                        // A null Id column leaves Id at the entity's default, and permissions are
                        // then looked up with that value.
                        if (!row.IsNull("Id"))
                            userGroup.Id = Convert.ToInt32(row["Id"].ToString());
                        if (!row.IsNull("Description"))
                            userGroup.Description = row["Description"].ToString();
                        userGroup.Permissions = _userActionConfigProvider.GetUserActionConfigGroup(userGroup.Id);

                        groups.Add(userGroup);
                    }

                    return groups;
                }
                else
                    return groups;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
	    }
        public bool Delete(UserGroupBE userGroup)
        {

            IDbDataParameter[] parameters = new IDbDataParameter[1];
            string commandText = @"Delete from UsersGroups
    Where
        Id = @p_id;";
            try
            {
                _currentDb.StartTransaction();
                if (_currentDb.DbType == (int)IniFile.DatabaseType.MySQL)
                {
                    // The extended data is related with the group by a constraint. We have to delete old data first.
                    new RalnoRa.Data.Providers.ExtendableObjectDataProvider<UserGroupBE>(_currentDb).Delete(userGroup);
                }
                parameters[0] = _currentDb.CreateParameter("@p_id", userGroup.Id);
                _currentDb.ExecuteCommand(commandText, parameters);
                // Permission rows are deleted in the same transaction as the group row, so a
                // failure keeps both.
                _userActionConfigProvider.Delete(userGroup.Id);

                _currentDb.CommitTransaction();
                return true;
            }
            catch (Exception ex)
            {
                _currentDb.RollbackTransaction();
                Log.Write(ex);
                throw ex;
            }
        }
        /// <summary>
        /// Returns true only after Insert or Update completes; their failures propagate as
        /// exceptions.
        /// </summary>
        public bool Save(UserGroupBE Entity, bool isNew)
        {
            try
            {
                if (isNew)
                    Insert(Entity);
                else
                    Update(Entity);

                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }
        private void Insert(UserGroupBE userGroup)
	    {
            IDbDataParameter[] parameters = new IDbDataParameter[1];
            // The new id is read back as the id this connection's insert generated, so the
            // permission rows and extended data below are tied to that value.
            string commandText = @"Insert into UsersGroups (Description) values (@p_description); " + (_currentDb.DbType == (int)IniFile.DatabaseType.SQLite ? "select last_insert_rowid();" : "select LAST_INSERT_ID();");
            try
            {
                parameters[0] = _currentDb.CreateParameter("@p_description", userGroup.Description);

                _currentDb.StartTransaction();
                DataRow row = _currentDb.GetDataRow(commandText, parameters);
                int iNewId = -1;

                // If the generated id cannot be read or parsed, Id becomes 0 and no permissions
                // are written, yet the transaction still commits.
                if (!row.IsNull(0) && int.TryParse(row[0].ToString(), out iNewId))
                {
                    userGroup.Id = iNewId;

                    SaveUserAction(userGroup.Permissions, iNewId);
                }
                else userGroup.Id = 0;

                // Extended data is written only on MySQL and only after Id holds
                // the new value.
                if (_currentDb.DbType == (int)IniFile.DatabaseType.MySQL)
                    new RalnoRa.Data.Providers.ExtendableObjectDataProvider<UserGroupBE>(_currentDb).Save(userGroup, false);

                _currentDb.CommitTransaction();
            }
            catch (Exception ex)
            {
                _currentDb.RollbackTransaction();
                Log.Write(ex);
                throw ex;
            }
	    }
        /// <summary>
        /// Order inside the transaction: extended data on MySQL, then delete the group's permission
        /// rows, update the description, and reinsert permissions. After commit, the stored
        /// permissions exactly match the Permissions dictionary.
        /// </summary>
        private void Update(UserGroupBE userGroup)
	    {
            IDbDataParameter[] parameters = new IDbDataParameter[2];
            string commandText = @"Update UsersGroups
    Set
         Description = @p_description
    Where
         Id = @p_id;";
            try
            {
                parameters[0] = _currentDb.CreateParameter("@p_id", userGroup.Id);
                parameters[1] = _currentDb.CreateParameter("@p_description", userGroup.Description);

                _currentDb.StartTransaction();

                if (_currentDb.DbType == (int)IniFile.DatabaseType.MySQL)
                    new RalnoRa.Data.Providers.ExtendableObjectDataProvider<UserGroupBE>(_currentDb).Save(userGroup, false);

                // Permissions are replaced rather than merged, so an entry removed from the
                // dictionary disappears from the table.
                _userActionConfigProvider.Delete(userGroup.Id);
                _currentDb.ExecuteCommand(commandText, parameters);

                SaveUserAction(userGroup.Permissions, userGroup.Id);
                
                _currentDb.CommitTransaction();
            }
            catch (Exception ex)
            {
                _currentDb.RollbackTransaction();
                Log.Write(ex);
                throw ex;
            }
	    }
        /// <summary>
        /// Builds a single multi-row INSERT for all entries. An empty dictionary writes nothing, so
        /// after Update the group has no permission rows.
        /// </summary>
        private void SaveUserAction(Dictionary<string, UserActionConfigBE> dictionary, int groupId)
        {
            StringBuilder commandText = new StringBuilder();
            
            if (dictionary.Count > 0)
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                int index = 0;
                commandText.Append("Insert into UsersActionsConfig (     GroupId, ActionId, ActionKey ) values ");
                
                foreach (var userAction in dictionary)
                {
                    // Group id and ActionId are inlined as numbers, and each key goes in its own
                    // parameter. For group 7 with ActionIds 3 and 5, this yields "(7, 3, @p_key0),
                    // (7, 5, @p_key1), ".
                    commandText.Append("(" + groupId .ToString()+ ", " + userAction.Value.ActionId.ToString() + ", @p_key" + index.ToString() + "), ");
                    parameters.Add(_currentDb.CreateParameter("@p_key" + index.ToString(), userAction.Key));
                    index++;
                }
                        
                // Drops the trailing ", " left by the last tuple before the statement is
                // terminated.
                commandText.Remove(commandText.Length -2, 2);
                commandText.Append(";");

                _currentDb.ExecuteCommand(commandText.ToString(), parameters.ToArray());
            }
        }
        #endregion
        #endregion

    }
}
