/*
 * Writes and reads the run history of scheduled tasks. Save chooses an INSERT or an UPDATE keyed
 * on Id from the caller's flag, and stores both Guids as text. GetAll reads every row back, turns
 * that text into Guids again and fills missing values with defaults.
 */
using System;
using System.Collections.Generic;
using System.Data;
using RalnoRa.Entities;

namespace RalnoRa.Data
{
    /// <summary>
    /// The history of the scheduled tasks' runs (table HistoryTaskScheduler): one row per run, with
    /// the task, when it started, the occurrence it stood for and the terminal that ran it.
    /// </summary>
    public class TaskSchedulerProvider
    {
        private readonly DbUniversal _currentDb;

        public TaskSchedulerProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public TaskSchedulerProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// Returns true when the command changed at least one row, so an update for an Id that is
        /// not in the table gives false.
        /// </summary>
        public bool Save(HistoryTaskScheduler entity, bool isNew)
        {
            string sql = isNew
                ? "INSERT INTO HistoryTaskScheduler (Id, TaskId, StartDate, StartTime, Occurrence, Terminal) VALUES (@p_Id, @p_TaskId, @p_StartDate, @p_StartTime, @p_Occurrence, @p_Terminal);"
                : "UPDATE HistoryTaskScheduler SET TaskId = @p_TaskId, StartDate = @p_StartDate, StartTime = @p_StartTime, Occurrence = @p_Occurrence, Terminal = @p_Terminal WHERE Id = @p_Id;";
            // Both statements take the same six parameters, so one array serves either branch.
            IDbDataParameter[] parameters =
            {
                _currentDb.CreateParameter("@p_Id", entity.Id.ToString()),
                _currentDb.CreateParameter("@p_TaskId", entity.TaskId.ToString()),
                _currentDb.CreateParameter("@p_StartDate", entity.StartDate),
                _currentDb.CreateParameter("@p_StartTime", entity.StartTime),
                _currentDb.CreateParameter("@p_Occurrence", entity.Occurrence),
                _currentDb.CreateParameter("@p_Terminal", entity.Terminal)
            };
            return _currentDb.ExecuteCommand(sql, parameters) > 0;
        }

        public List<HistoryTaskScheduler> GetAll()
        {
            List<HistoryTaskScheduler> result = new List<HistoryTaskScheduler>();
            // There is no ORDER BY, so rows come in whatever order the database returns them. A
            // null table gives an empty list.
            DataTable dt = _currentDb.GetDataTable("SELECT Id, TaskId, StartDate, StartTime, Occurrence, Terminal FROM HistoryTaskScheduler;");
            if (dt == null)
                return result;

            foreach (DataRow row in dt.Rows)
            {
                HistoryTaskScheduler history = new HistoryTaskScheduler();
                // A missing or malformed Guid becomes Guid.Empty rather than throwing. Null dates
                // become DateTime.MinValue, and null text stays null.
                history.Id = Guid.TryParse(row["Id"].ToString(), out Guid id) ? id : Guid.Empty;
                history.TaskId = Guid.TryParse(row["TaskId"].ToString(), out Guid taskId) ? taskId : Guid.Empty;
                history.StartDate = row.IsNull("StartDate") ? DateTime.MinValue : Convert.ToDateTime(row["StartDate"]);
                history.StartTime = row.IsNull("StartTime") ? DateTime.MinValue : Convert.ToDateTime(row["StartTime"]);
                history.Occurrence = row.IsNull("Occurrence") ? null : row["Occurrence"].ToString();
                history.Terminal = row.IsNull("Terminal") ? null : row["Terminal"].ToString();
                result.Add(history);
            }
            return result;
        }
    }
}
