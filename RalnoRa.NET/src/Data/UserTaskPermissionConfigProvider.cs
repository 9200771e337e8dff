/*
 * Reads the whole usertaskpermission table into a list. It converts each row's three integer
 * columns by hand and casts Permission to the UserTaskPermission enum.
 */
using System;
using System.Collections.Generic;
using System.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// What each user may do with each task resource (table usertaskpermission: UserId,
    /// TaskResourceId, Permission).
    /// </summary>
    public class UserTaskPermissionConfigProvider
    {
        private readonly DbUniversal _currentDb;

        public UserTaskPermissionConfigProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public UserTaskPermissionConfigProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// Every permission row, by user and task resource.
        /// </summary>
        public List<UserTaskPermissionConfig> GetAll()
        {
            List<UserTaskPermissionConfig> list = new List<UserTaskPermissionConfig>();
            // Each of the three columns must be non-null, because Convert.ToInt32 throws on a
            // DBNull value.
            DataTable dt = _currentDb.GetDataTable("SELECT UserId, TaskResourceId, Permission FROM usertaskpermission ORDER BY UserId, TaskResourceId;");

            foreach (DataRow row in dt.Rows)
            {
                // The cast to UserTaskPermission does not check the value, so a number with no
                // matching enum member is kept as it is.
                list.Add(new UserTaskPermissionConfig
                {
                    UserId = Convert.ToInt32(row["UserId"]),
                    TaskResourceId = Convert.ToInt32(row["TaskResourceId"]),
                    Permission = (UserTaskPermission)Convert.ToInt32(row["Permission"])
                });
            }

            return list;
        }
    }
}
