/*
 * Reads and deletes EmailConfiguration rows with Dapper through the inherited GenericRepository
 * connection, and fills placeholders in message text. GetAll decides which rows a user can see
 * from PermissionType: rows for all users, rows owned by the user, and rows whose UserGroupIds
 * list contains the user's group. Text is decorated in two passes, first plain substitutions from
 * MessageParameters, then bracketed tokens resolved through GetVarValue. The query and delete
 * methods share one pattern: they reuse the live connection when a transaction is active, and
 * otherwise open a connection and dispose it.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using RalnoRa.Data.Repository;
using RalnoRa.Entities;
using RalnoRa.Exceptions;
using RalnoRa.Framework;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    public class EmailConfigurationProvider : GenericRepository<EmailConfiguration, string>
    {
        /// <summary>
        /// Key-to-value substitutions used by both DecorateMessage overloads. Only the
        /// parameterless constructor creates the dictionary. With the ISqlDA constructor it stays
        /// null until set, which DecorateMessage tolerates.
        /// </summary>
        public Dictionary<string, string> MessageParameters { get; set; }
        public EmailConfigurationProvider() : this(Db.CurrentDatabase.Connection())
        {
            MessageParameters = new Dictionary<string, string>();
        }
        public EmailConfigurationProvider(ISqlDA connection) : base(connection)
        {
        }

        public EmailConfiguration Get(Guid id)
        {
            return base.Get(id.ToString());
        }

        public List<EmailConfiguration> GetAll(int userId)
        {
            try
            {
                // The user must exist in the global employee list. Otherwise a UserException is
                // thrown, then logged and rethrown like any other failure.
                UserBE user = GlobalVars.GlobalListEmployee.Find(x => x.Id == userId) ?? throw new UserException($"User Id:{userId} not found.");
                string sql;
                IEnumerable<EmailConfiguration> result;

                sql = "SELECT * FROM EmailConfiguration " +
                    $"WHERE PermissionType = {Convert.ToInt32(PermissionTypes.AllUsers)}" +
                    $"      OR (UserId = @UserId AND PermissionType = {Convert.ToInt32(PermissionTypes.CurrenUser)})" +
                    $"      OR ((UserGroupIds LIKE @GroupIdFirst OR UserGroupIds LIKE @GroupIdMiddle OR UserGroupIds LIKE @GroupIdLast OR UserGroupIds = @GroupIdOnly) AND PermissionType = {Convert.ToInt32(PermissionTypes.UserGroups)})";

                // UserGroupIds holds a bracketed, comma-separated list, so four patterns cover the
                // group id at the start, in the middle, at the end, or as the only entry. For
                // GroupId 5 and UserGroupIds "[3,5,8]", only GroupIdMiddle "%,5,%" matches. The
                // separating commas keep 5 from matching 15.
                var parameters = new
                {
                    UserId = userId,
                    GroupIdFirst = $"[{user.GroupId},%",
                    GroupIdMiddle = $"%,{user.GroupId},%",
                    GroupIdLast = $"%,{user.GroupId}]",
                    GroupIdOnly = $"[{user.GroupId}]"
                };

                // With an active transaction, the shared connection is used without a using block,
                // so it is not disposed. Otherwise the connection is disposed once the query
                // returns.
                if (InternalSqlDA.HasActiveTransactions())
                    result = InternalSqlDA.CurrentConnection().Query<EmailConfiguration>(sql, parameters, commandTimeout: null, commandType: null);
                else
                    using (IDbConnection connection = InternalSqlDA.CurrentConnection())
                        result = connection.Query<EmailConfiguration>(sql, parameters, commandTimeout: null, commandType: null);

                return new List<EmailConfiguration>(result);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw;
            }
        }


        public bool DeleteFromUser(int id)
        {
            // Zero returns false without touching the database. Any other id returns true, even
            // when no row matched.
            if (id == 0)
                return false;

            string sql = $"DELETE FROM EmailConfiguration WHERE UserId = @Id;";

            try
            {
                if (InternalSqlDA.HasActiveTransactions())
                    InternalSqlDA.CurrentConnection().Execute(sql, new { Id = id }, commandTimeout: null, commandType: null);
                else
                    using (IDbConnection connection = InternalSqlDA.CurrentConnection())
                        connection.Execute(sql, new { Id = id }, commandTimeout: null, commandType: null);

                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw;
            }
        }

        public bool DeleteFromTerminal(int id)
        {
            if (id == 0)
                return false;

            string sql = $"DELETE FROM EmailConfiguration WHERE TerminalId = @id;";

            try
            {
                if (InternalSqlDA.HasActiveTransactions())
                    InternalSqlDA.CurrentConnection().Execute(sql, new { id }, commandTimeout: null, commandType: null);
                else
                    using (IDbConnection connection = InternalSqlDA.CurrentConnection())
                        connection.Execute(sql, new { id }, commandTimeout: null, commandType: null);

                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw;
            }
        }

        public string DecorateMessage(string message)
        {
            if (message == null)
                return "";

            if (MessageParameters != null)
            {
                foreach (KeyValuePair<string, string> msgParameter in MessageParameters)
                {
                    // Replacements run in dictionary order, so a later key can also match text
                    // inserted by an earlier value. For {"{Name}": "Ann"}, "Hi {Name}" becomes "Hi
                    // Ann".
                    message = message.Replace(msgParameter.Key, msgParameter.Value);
                }

                return message;
            }
            else
                return message;
        }

        public string DecorateMessage(string message, Dictionary<string, UserVarsBE> emailVars)
        {
            string strFormatMessage;

            if (MessageParameters != null)
            {
                foreach (KeyValuePair<string, string> msgParameter in MessageParameters)
                {
                    message = message.Replace(msgParameter.Key, msgParameter.Value);
                }
                strFormatMessage = message;
            }
            else
            {
                strFormatMessage = message;
            }

            if (emailVars != null)
            {
                // Finds bracketed tokens that contain no whitespace, taking the shortest match. A
                // match running past five seconds throws RegexMatchTimeoutException instead of
                // hanging. The scan runs over the text after the MessageParameters pass.
                Regex r = new Regex("(\\[)\\S*?(\\])", RegexOptions.None, TimeSpan.FromSeconds(5));

                for (Match match = r.Match(message); match.Success; match = match.NextMatch())
                {
                    // The token without its brackets must match an emailVars key exactly, but the
                    // replacement targets the upper-case bracketed form. With key "COUNT", every
                    // "[COUNT]" is replaced by that variable's value.
                    string strVar = match.Value.Replace("[", string.Empty).Replace("]", string.Empty);
                    if (emailVars.ContainsKey(strVar))
                        strFormatMessage = strFormatMessage.Replace("[" + strVar.ToUpper() + "]", GetVarValue(emailVars[strVar]));
                }
            }

            return strFormatMessage;
        }

        public string GetVarValue(UserVarsBE userVars)
        {
            // SqlQuery runs Value as SQL on Db.CurrentDatabase and returns the first column of the
            // returned row. It returns an empty string when there is no row or the column is null.
            // License returns Value unchanged, and every other type yields an empty string.
            if (userVars.Type == UserVarType.SqlQuery)
            {
                System.Data.DataRow dr = Db.CurrentDatabase.GetDataRow(userVars.Value);
                if (dr != null)
                {
                    if (dr.IsNull(0) == false)
                        return dr[0].ToString();
                }
                return "";
            }
            else if (userVars.Type == UserVarType.Integrated)
            {
                return "";
            }
            else if (userVars.Type == UserVarType.License)
            {
                return userVars.Value;
            }
            else
                return "";
        }

    }
}
