/*
 * Writes audit records to the RecordAudit table and rebuilds them from DataRows, with every
 * database call going through a DbUniversal fixed per instance. Save binds each entity property to
 * a named parameter and runs one INSERT. GetFromDataRow copies only the columns that are present
 * and non-null into a new RecordAudit.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Dapper;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data.Providers
{
    public partial class RecordAuditProvider : IEntityProvider<RecordAudit>
    {
        /// <summary>
        /// Set once by a constructor and used by every Save call.
        /// </summary>
        private DbUniversal _currentDb;

        public RecordAuditProvider()
        {
            // Read once here, so this instance keeps that database even if Db.CurrentDatabase
            // later returns another one.
            this._currentDb = Db.CurrentDatabase;
        }

        public RecordAuditProvider(DbUniversal context)
        {
            this._currentDb = context;
        }

        /// <summary>
        /// Returns true whenever ExecuteCommand returns; errors are logged and rethrown rather than
        /// reported as false.
        /// </summary>
        public bool Save(RecordAudit Entity, bool isFull)
        {
            var parameters = new List<DbParameter>();
            string SQL = @"
                INSERT INTO RecordAudit ( TerminalId, UserId, ObjectId, ObjectType, OperationType, MachineId, MachineIp, TimeStamp )
                VALUES ( @p_terminalId,@p_userId,@p_objectId,@p_objectType,@p_operationType,@p_machineId,@p_machineIp,@p_timeStamp );";
            try
            {
                // Each parameter name must match its @p_ placeholder in SQL, or the INSERT cannot
                // bind that value.
                parameters.Add(this._currentDb.CreateParameter("@p_terminalId", (Object)Entity.TerminalId));
                parameters.Add(this._currentDb.CreateParameter("@p_userId", (Object)Entity.UserId));
                parameters.Add(this._currentDb.CreateParameter("@p_objectId", Entity.ObjectId));
                parameters.Add(this._currentDb.CreateParameter("@p_objectType", Entity.ObjectType));
                parameters.Add(this._currentDb.CreateParameter("@p_operationType", Entity.OperationType));
                parameters.Add(this._currentDb.CreateParameter("@p_machineId", Entity.MachineId));
                parameters.Add(this._currentDb.CreateParameter("@p_machineIp", Entity.MachineIp));
                parameters.Add(this._currentDb.CreateParameter("@p_timeStamp", (Object)Entity.TimeStamp));
                var rs = this._currentDb.ExecuteCommand(SQL, parameters.ToArray());

                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Any conversion failure is logged and turns into a null result, so callers must check for
        /// null.
        /// </summary>
        public RecordAudit GetFromDataRow(DataRow dr)
        {
            try
            {
                var obj = new RecordAudit();
                // Skipping columns that are absent or DBNull leaves the property at its default,
                // so partial rows still convert.
                if (!dr.IsNullOrNotExists("TerminalId")) obj.TerminalId = Convert.ToInt32(dr["TerminalId"]);
                if (!dr.IsNullOrNotExists("UserId")) obj.UserId = Convert.ToInt32(dr["UserId"]);
                if (!dr.IsNullOrNotExists("ObjectId")) obj.ObjectId = dr["ObjectId"].ToString();
                if (!dr.IsNullOrNotExists("ObjectType")) obj.ObjectType = dr["ObjectType"].ToString();
                if (!dr.IsNullOrNotExists("OperationType")) obj.OperationType = dr["OperationType"].ToString();
                if (!dr.IsNullOrNotExists("MachineId")) obj.MachineId = dr["MachineId"].ToString();
                if (!dr.IsNullOrNotExists("MachineIp")) obj.MachineIp = dr["MachineIp"].ToString();
                // A value that cannot be parsed as a date throws here, and the catch below turns
                // that into a null result.
                if (!dr.IsNullOrNotExists("TimeStamp")) obj.TimeStamp = Convert.ToDateTime(dr["TimeStamp"]);

                return obj;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return null;
            }
        }
    }
}
