using System;
using System.Collections.Generic;
using System.Data;
using RalnoRa.Entities;

namespace RalnoRa.Data.Providers
{
    /// <summary>
    /// Reading and removing audit entries (table RecordAudit). An entry has no key of its own in
    /// the entity, so it is found by the object it audits.
    /// </summary>
    public partial class RecordAuditProvider
    {
        /// <summary>
        /// The latest entry for the object with this id, or null when it has none.
        /// </summary>
        public RecordAudit Get(string objectId)
        {
            DataRow dr = _currentDb.GetDataRow("SELECT * FROM RecordAudit WHERE ObjectId = @p_objectId ORDER BY TimeStamp DESC, Id DESC LIMIT 1;",
                _currentDb.CreateParameter("@p_objectId", objectId));
            return dr == null ? null : GetFromDataRow(dr);
        }

        /// <summary>
        /// Every entry, oldest first.
        /// </summary>
        public List<RecordAudit> GetAll()
        {
            var result = new List<RecordAudit>();
            foreach (DataRow dr in _currentDb.GetDataTable("SELECT * FROM RecordAudit ORDER BY TimeStamp, Id;").Rows)
            {
                var audit = GetFromDataRow(dr);
                if (audit != null)
                    result.Add(audit);
            }
            return result;
        }

        /// <summary>
        /// Removes the entries of that object, operation and time.
        /// </summary>
        public bool Delete(RecordAudit entity)
        {
            _currentDb.ExecuteCommand("DELETE FROM RecordAudit WHERE ObjectId = @p_objectId AND ObjectType = @p_objectType AND OperationType = @p_operationType AND TimeStamp = @p_timeStamp;",
                _currentDb.CreateParameter("@p_objectId", entity.ObjectId),
                _currentDb.CreateParameter("@p_objectType", entity.ObjectType),
                _currentDb.CreateParameter("@p_operationType", entity.OperationType),
                _currentDb.CreateParameter("@p_timeStamp", (Object)entity.TimeStamp));
            return true;
        }
    }
}
