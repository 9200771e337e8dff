/*
 * Reads the scheduler-to-CRM matches of categories or statuses into a list ordered by scheduler
 * id. The type argument picks which of two tables is read, and each row becomes a new instance of
 * that type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using RalnoRa.Entities;

namespace RalnoRa.Data.Providers
{
    /// <summary>
    /// The scheduler's categories and statuses matched with those of the CRM (tables
    /// scheduler_crm_categories and scheduler_crm_statuses).
    /// </summary>
    public class SchedulerCrmProvider
    {
        private readonly DbUniversal _currentDb;

        public SchedulerCrmProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public SchedulerCrmProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// Every category (SchedulerCrmCategoriesBE) or status (SchedulerCrmStatusesBE), by
        /// scheduler id.
        /// </summary>
        public List<T> GetAll<T>() where T : SchedulerCrmBE, new()
        {
            string table;
            // Only these two types have a table; any other SchedulerCrmBE type throws
            // ArgumentException before a query runs.
            if (typeof(T) == typeof(SchedulerCrmCategoriesBE))
            {
                table = "scheduler_crm_categories";
            }
            else if (typeof(T) == typeof(SchedulerCrmStatusesBE))
            {
                table = "scheduler_crm_statuses";
            }
            else
            {
                throw new ArgumentException("No scheduler CRM table for " + typeof(T).Name);
            }

            var result = new List<T>();
            // The table name can only be one of the two literals chosen above.
            foreach (DataRow row in _currentDb.GetDataTable("SELECT SchedulerId, Color, DisplayName, CrmId FROM " + table + " ORDER BY SchedulerId").Rows)
            {
                // A NULL Color or DisplayName becomes an empty string, but a NULL SchedulerId or
                // CrmId makes Convert.ToInt32 throw.
                result.Add(new T
                {
                    SchedulerId = Convert.ToInt32(row["SchedulerId"]),
                    Color = row["Color"].ToString(),
                    DisplayName = row["DisplayName"].ToString(),
                    CrmId = Convert.ToInt32(row["CrmId"])
                });
            }
            return result;
        }
    }
}
