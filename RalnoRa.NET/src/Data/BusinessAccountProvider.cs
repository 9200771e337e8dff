/*
 * Reads and writes business account rows on the DbUniversal chosen at construction, mapping rows
 * to BusinessAccount objects with DataRowMapper. Reading splits the stored permission string into
 * UsersPermissionList. Save first joins that list back into UserPermissions, so a list that is set
 * overrides the string. Save then writes only the listed columns that the table actually has.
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
    /// Cashier and bank accounts (table BusinessAccounts). UserPermissions holds the ids of the
    /// users allowed on the account, separated by ';'.
    /// </summary>
    public class BusinessAccountProvider : IEntityProvider<BusinessAccount>
    {
        /// <summary>
        /// The columns Save may write. Any the table lacks are dropped at save time, so a table
        /// without, say, CashierControl still saves the rest.
        /// </summary>
        private static readonly string[] Columns =
        {
            "Id", "Name", "Description", "Type", "MaxBalance", "WarningBalance", "Password", "UserPermissions", "AccountOwner", "WorkingCapital", "CashierControl"
        };

        /// <summary>
        /// The database every query of this provider runs on, fixed by the constructor.
        /// </summary>
        private readonly DbUniversal _currentDb;

        public BusinessAccountProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public BusinessAccountProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        public BusinessAccount Get(int id)
        {
            var row = _currentDb.GetDataRow("SELECT * FROM BusinessAccounts WHERE Id = @p_id;", _currentDb.CreateParameter("@p_id", id));
            // An id with no row gives null, not an exception.
            return row == null ? null : FromRow(row);
        }

        public BusinessAccount Get(string id)
        {
            int value;
            // A non-numeric id such as "12a" returns null without querying.
            return int.TryParse(id, out value) ? Get(value) : null;
        }

        public List<BusinessAccount> GetAll()
        {
            return _currentDb.GetDataTable("SELECT * FROM BusinessAccounts ORDER BY Id;").Rows.Cast<DataRow>().Select(FromRow).ToList();
        }

        public bool Save(BusinessAccount account, bool isNew)
        {
            // A null list keeps the stored string as it is. A list ["3","7"] is written as "3;7".
            account.UserPermissions = account.UsersPermissionList == null ? account.UserPermissions : string.Join(";", account.UsersPermissionList);
            // ColumnExists is asked once per column on every save.
            var columns = Columns.Where(c => _currentDb.ColumnExists("BusinessAccounts", c)).ToList();
            return DataRowMapper.Save(_currentDb, "BusinessAccounts", account, columns, new[] { "Id" }, isNew) > 0;
        }

        public bool Delete(BusinessAccount account)
        {
            return _currentDb.ExecuteCommand("DELETE FROM BusinessAccounts WHERE Id = @p_id;", _currentDb.CreateParameter("@p_id", account.Id)) > 0;
        }

        private static BusinessAccount FromRow(DataRow row)
        {
            var account = DataRowMapper.Fill(new BusinessAccount(), row);
            // Reading also accepts ',', so "3,7;9" becomes ["3","7","9"], and empty pieces from
            // ";;" are dropped. A null or empty string gives an empty list, never null.
            account.UsersPermissionList = string.IsNullOrEmpty(account.UserPermissions)
                ? new List<string>()
                : account.UserPermissions.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            return account;
        }
    }
}
