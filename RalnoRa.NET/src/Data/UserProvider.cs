/*
 * Reads, saves and deletes rows of the Users table. Reads map whole rows through DataRowMapper.
 * Save passes DataRowMapper.Save the table name, the Columns list and Id as key, together with the
 * caller's new-or-existing flag.
 */
using System;
using System.Collections.Generic;
using System.Data;
using RalnoRa.Data.Providers;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// Employees (table Users).
    /// </summary>
    public class UserProvider
    {
        /// <summary>
        /// These are the columns handed to DataRowMapper.Save, and Id is among them. Reads use
        /// SELECT * and so are not limited to this list.
        /// </summary>
        private static readonly string[] Columns =
        {
            "Id", "GroupId", "Name", "Password", "Address", "PostalCode", "City", "State", "Country", "Vat", "BI",
            "Phone", "MobilePhone", "Email", "Obs", "LastSale", "Commission", "MaxDiscount", "DefaultSerieId",
            "DefaultDocumentTypeId", "DefaultAccountId", "ChangePassword", "Supervisor", "Manager", "IsAdmin",
            "Transfers", "Discount", "CloseAccount", "PartialPayments", "Profile", "Inactive", "PictureId", "ThumbId"
        };

        private readonly DbUniversal _currentDb;

        public UserProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public UserProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// Null when there is no user with this id.
        /// </summary>
        public UserBE Get(int id)
        {
            var row = _currentDb.GetDataRow("SELECT * FROM Users WHERE Id = @p_id;", _currentDb.CreateParameter("@p_id", id));
            return row == null ? null : DataRowMapper.Fill(new UserBE(), row);
        }

        public List<UserBE> GetAll()
        {
            return DataRowMapper.FillAll<UserBE>(_currentDb.GetDataTable("SELECT * FROM Users ORDER BY Id;"));
        }

        /// <summary>
        /// The users that may log in: the active ones, by name.
        /// </summary>
        public List<UserBE> GetAllForLogin()
        {
            // IFNULL counts a user whose Inactive is null as active, so only rows with a non-zero
            // Inactive are left out.
            return DataRowMapper.FillAll<UserBE>(_currentDb.GetDataTable("SELECT * FROM Users WHERE IFNULL(Inactive, 0) = 0 ORDER BY Name;"));
        }

        public void Save(UserBE user, bool isNew)
        {
            DataRowMapper.Save(_currentDb, "Users", user, Columns, new[] { "Id" }, isNew);
        }

        public bool Delete(UserBE user)
        {
            // Returns true when a row was removed. Only the user's Id is used to find it.
            return _currentDb.ExecuteCommand("DELETE FROM Users WHERE Id = @p_id;", _currentDb.CreateParameter("@p_id", user.Id)) > 0;
        }

        /// <summary>
        /// Marks the user as sent to the cloud: CloudSyncStamp takes the row's SyncStamp.
        /// </summary>
        public bool UpdateCloudSyncStamp(int id)
        {
            // The copy happens inside the UPDATE, so the program never reads SyncStamp itself.
            // Returns false when no user has this id.
            return _currentDb.ExecuteCommand("UPDATE Users SET CloudSyncStamp = SyncStamp WHERE Id = @p_id;", _currentDb.CreateParameter("@p_id", id)) > 0;
        }
    }
}
