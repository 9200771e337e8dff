/*
 * Loads every row of usertaskresources into UserTaskResource objects, and then splits them by
 * IsDepartment into departments and projects. The database is fixed when the provider is built.
 * Each public method runs the query again, so nothing is cached between calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// Reads the task resources (departments and their projects) from UserTaskResources.
    /// </summary>
    public class UserTaskResourceProvider
    {
        private DbUniversal _currentDb;

        public UserTaskResourceProvider()
        {
            // The current database is read once here, so a later change of Db.CurrentDatabase does
            // not reach this provider.
            _currentDb = Db.CurrentDatabase;
        }

        public UserTaskResourceProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// Every resource, ordered by description. Null columns keep the defaults, so a resource
        /// with no parent counts as a department.
        /// </summary>
        public List<UserTaskResource> GetAll()
        {
            List<UserTaskResource> result = new List<UserTaskResource>();

            try
            {
                // ORDER BY Description sets the order that the department and project lists keep,
                // because Where preserves the order of its source.
                DataTable dataTable = _currentDb.GetDataTable("SELECT Id, ParentId, Description, DaysPlanned FROM usertaskresources ORDER BY Description;");

                foreach (DataRow dataRow in dataTable.Rows)
                {
                    UserTaskResource item = new UserTaskResource();

                    if (!dataRow.IsNull("Id"))
                    {
                        item.Id = Convert.ToInt32(dataRow["Id"]);
                    }

                    if (!dataRow.IsNull("ParentId"))
                    {
                        item.ParentId = Convert.ToInt32(dataRow["ParentId"]);
                    }

                    if (!dataRow.IsNull("Description"))
                    {
                        item.Description = dataRow["Description"].ToString();
                    }

                    if (!dataRow.IsNull("DaysPlanned"))
                    {
                        item.DaysPlanned = Convert.ToInt32(dataRow["DaysPlanned"]);
                    }

                    result.Add(item);
                }
            }
            catch (Exception e)
            {
                Log.Write(e.Message);
                // The bare throw keeps the original stack trace, and callers get the exception
                // instead of a partly filled list.
                throw;
            }

            return result;
        }

        public List<UserTaskResource> GetAllDepartments()
        {
            // Each call reads the whole table and filters it in memory, as GetAllProjects does
            // with the opposite test.
            return GetAll().Where(x => x.IsDepartment).ToList();
        }

        public List<UserTaskResource> GetAllProjects()
        {
            return GetAll().Where(x => !x.IsDepartment).ToList();
        }
    }
}
