/*
 * Writes cloud event log records to the cloudeventlog table and reads them back by whole-day
 * range, using a DbUniversal that is either passed in or taken from Db.CurrentDatabase at
 * construction. Insert binds the entity's fields as named parameters, while GetAllBetweenDate maps
 * each returned row back into a CloudEventLog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    public class CloudEventLogProvider
    {
        /// <summary>
        /// Fixed at construction, so every call on this instance uses the same database object.
        /// </summary>
        private readonly DbUniversal _currentDb;
        public CloudEventLogProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public CloudEventLogProvider(DbUniversal dbContext)
        {
            _currentDb = dbContext;
        }

        /// <summary>
        /// Id is not among the inserted columns, and Message goes through
        /// StringUtils.ValidateStringLength with a limit of 1000 before binding.
        /// </summary>
        public void Insert(CloudEventLog eventLog)
        {
            var sql = @"
                INSERT INTO cloudeventlog (
                    EventType,
                    EventCategory,
                    Date,
                    Message)
                VALUES (
                    @p_eventType,
                    @p_eventCategory,
                    @p_date,
                    @p_message
                );";

            _currentDb.ExecuteCommand(sql, 
                _currentDb.CreateParameter("@p_id", eventLog.Id),
                _currentDb.CreateParameter("@p_eventType", eventLog.EventType),
                _currentDb.CreateParameter("@p_eventCategory", eventLog.EventCategory),
                _currentDb.CreateParameter("@p_date", eventLog.Date),
                _currentDb.CreateParameter("@p_message", StringUtils.ValidateStringLength(eventLog.Message, 1000)));
        }

        public List<CloudEventLog> GetAllBetweenDate(DateTime initialDate, DateTime finalDate)
        {
            var list = new List<CloudEventLog>();

            // MySQL's Date() drops the time part, so the range runs from midnight of initialDate
            // up to, but not including, midnight of the day after finalDate.
            var sql = "Select * from cloudeventlog where Date >= Date(@initialDate) and Date < DATE_ADD(Date(@finalDate), INTERVAL 1 DAY)";
            
            // Columns are read by name from Select *, so each of Id, EventType, EventCategory,
            // Date and Message must exist. With no matching rows the list comes back empty.
            foreach (System.Data.DataRow row in _currentDb.GetDataTable(sql, 
                _currentDb.CreateParameter("@initialDate", initialDate),
                _currentDb.CreateParameter("@finalDate", finalDate)).Rows)
            {
                CloudEventLog log = new CloudEventLog
                {
                    Id = Convert.ToInt32(row["Id"]),
                    EventType = Convert.ToString(row["EventType"]),
                    EventCategory = Convert.ToString(row["EventCategory"]),
                    Date = Convert.ToDateTime(row["Date"]),
                    Message = Convert.ToString(row["Message"]),  
                };

                list.Add(log);
            }

            return list;
        }

    }
}
