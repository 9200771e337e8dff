using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using RalnoRa.Framework;
using RalnoRa.Utils;

namespace RalnoRa.Data.Providers
{
    /// <summary>
    /// Reads and writes the DataOperationLog table: one row for each logged operation on an
    /// entity, numbered in order (the number is part of the row's checksum, so the rows must stay
    /// consecutive from the first one kept).
    /// </summary>
    public class DataOperationLogProvider
    {
        private const string SelectColumns = "Id, UserId, Terminal, DataType, OperationFlags, KeyId, OSDate, FullOperationLog, ObjectState, CheckSum";

        private DbUniversal _currentDb;

        public DataOperationLogProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public DataOperationLogProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// The number the next record takes: one after the highest, 1 for an empty log.
        /// </summary>
        public int GetNextId()
        {
            object result = _currentDb.ExecuteScalarCommand("SELECT IFNULL(MAX(Id), 0) + 1 FROM DataOperationLog");
            return Convert.ToInt32(result);
        }

        /// <summary>
        /// The number of the oldest record kept, 1 for an empty log.
        /// </summary>
        public int GetFirstId()
        {
            object result = _currentDb.ExecuteScalarCommand("SELECT IFNULL(MIN(Id), 1) FROM DataOperationLog");
            return Convert.ToInt32(result);
        }

        /// <summary>
        /// Every record, in the order of their numbers.
        /// </summary>
        public List<DataOperationRecord> GetAll()
        {
            var records = new List<DataOperationRecord>();
            DataTable table = _currentDb.GetDataTable("SELECT " + SelectColumns + " FROM DataOperationLog ORDER BY Id");
            foreach (DataRow row in table.Rows)
            {
                records.Add(Fill(row));
            }
            return records;
        }

        /// <summary>
        /// Inserts a new record with its own number, or updates the record of that number.
        /// </summary>
        public bool Save(DataOperationRecord record, bool isNew)
        {
            try
            {
                var parameters = new List<DbParameter>
                {
                    _currentDb.CreateParameter("@p_id", record.Id),
                    _currentDb.CreateParameter("@p_userId", record.UserId),
                    _currentDb.CreateParameter("@p_terminal", record.Terminal),
                    _currentDb.CreateParameter("@p_dataType", record.DataType),
                    _currentDb.CreateParameter("@p_operationFlags", (int)record.OperationFlags),
                    _currentDb.CreateParameter("@p_keyId", record.KeyId),
                    _currentDb.CreateParameter("@p_osDate", record.OSDate),
                    _currentDb.CreateParameter("@p_fullOperationLog", record.FullOperationLog),
                    _currentDb.CreateParameter("@p_objectState", (object)record.ObjectState ?? DBNull.Value),
                    _currentDb.CreateParameter("@p_checkSum", record.CheckSum)
                };

                string sql = isNew
                    ? "INSERT INTO DataOperationLog (Id, UserId, Terminal, DataType, OperationFlags, KeyId, OSDate, FullOperationLog, ObjectState, CheckSum) " +
                      "VALUES (@p_id, @p_userId, @p_terminal, @p_dataType, @p_operationFlags, @p_keyId, @p_osDate, @p_fullOperationLog, @p_objectState, @p_checkSum)"
                    : "UPDATE DataOperationLog SET UserId = @p_userId, Terminal = @p_terminal, DataType = @p_dataType, OperationFlags = @p_operationFlags, " +
                      "KeyId = @p_keyId, OSDate = @p_osDate, FullOperationLog = @p_fullOperationLog, ObjectState = @p_objectState, CheckSum = @p_checkSum WHERE Id = @p_id";

                _currentDb.ExecuteCommand(sql, parameters.ToArray());
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return false;
            }
        }

        /// <summary>
        /// Removes every record older than the date; false when the log could not be changed.
        /// </summary>
        public bool ClearLogUntil(DateTime date)
        {
            try
            {
                _currentDb.ExecuteCommand("DELETE FROM DataOperationLog WHERE OSDate < @p_date", _currentDb.CreateParameter("@p_date", date));
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return false;
            }
        }

        private static DataOperationRecord Fill(DataRow row)
        {
            var record = new DataOperationRecord();
            record.Id = Convert.ToInt32(row["Id"]);
            if (!row.IsNull("UserId"))
            {
                record.UserId = Convert.ToInt32(row["UserId"]);
            }
            if (!row.IsNull("Terminal"))
            {
                record.Terminal = Convert.ToInt32(row["Terminal"]);
            }
            record.DataType = row.IsNull("DataType") ? string.Empty : row["DataType"].ToString();
            if (!row.IsNull("OperationFlags"))
            {
                record.OperationFlags = (DataOperations)Convert.ToInt32(row["OperationFlags"]);
            }
            record.KeyId = row.IsNull("KeyId") ? string.Empty : row["KeyId"].ToString();
            if (!row.IsNull("OSDate"))
            {
                record.OSDate = Convert.ToDateTime(row["OSDate"]);
            }
            if (!row.IsNull("FullOperationLog"))
            {
                record.FullOperationLog = Convert.ToBoolean(row["FullOperationLog"]);
            }
            record.ObjectState = row.IsNull("ObjectState") ? null : row["ObjectState"].ToString();
            record.CheckSum = row.IsNull("CheckSum") ? null : row["CheckSum"].ToString();
            return record;
        }
    }
}
