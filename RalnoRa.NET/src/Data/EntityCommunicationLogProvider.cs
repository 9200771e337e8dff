/*
 * Stores and reads rows of EntityComunicationLog, which record communications by owner KeyId,
 * descriptor, send date, type, subject, recipient and Guid. Both Save overloads insert a new row,
 * and the write methods and Delete log any failure and return false, while the read methods log
 * and rethrow. GetValueFromDataRow maps every row that is read, skipping each column for which
 * IsNullOrNotExists is true so that field keeps its default. GetLast picks the newest row for a
 * KeyId and descriptor pair, or returns a placeholder dated DateTime.MinValue when there is none.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Data;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    public class EntityCommunicationLogProvider : IEntityProvider<EntityCommunicationLog>,
                                                  IEntityProvider<EntityCommunicationLog, string>
    {
        /// <summary>
        /// Every query in this class runs on this handle.
        /// </summary>
        DbUniversal _currentDb;

        public EntityCommunicationLogProvider()
        {
            // Db.CurrentDatabase is read once, here, and kept for the life of the instance.
            _currentDb = Db.CurrentDatabase;
        }

        public EntityCommunicationLogProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// Inserts a new log row and returns true when at least one row was affected. A failure is
        /// logged and becomes false rather than an exception.
        /// </summary>
        public bool Save(EntityCommunicationLog entity)
        {
            try
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                string SQLQUERY = "INSERT INTO EntityComunicationLog (KeyId, ComunicationDescriptor, SendDate, ComunicationType, Subject, SendedTo, Guid) " +
                                                              "VALUES (@p_keyId, @p_comunicationDescriptor, @p_sendDate, @p_comunicationType, @p_subject, @p_sendedTo, @p_guid)";

                parameters.Add(_currentDb.CreateParameter("@p_keyId", entity.KeyId));
                parameters.Add(_currentDb.CreateParameter("@p_comunicationDescriptor", entity.ComunicationDescriptor));
                parameters.Add(_currentDb.CreateParameter("@p_sendDate", entity.SendDate));
                parameters.Add(_currentDb.CreateParameter("@p_comunicationType", entity.Type));
                // A null Subject is stored as an empty string here; the other Save overload passes
                // Subject as it is.
                parameters.Add(_currentDb.CreateParameter("@p_subject", (entity.Subject == null ? string.Empty : entity.Subject)));
                parameters.Add(_currentDb.CreateParameter("@p_sendedTo", entity.SendedTo));
                // The Guid is stored as its string form, and Get and Delete look it up by that
                // same string form.
                parameters.Add(_currentDb.CreateParameter("@p_guid", entity.Guid.ToString()));

                return _currentDb.ExecuteCommand(SQLQUERY, parameters.ToArray()) > 0;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return false;
            }
        }

        /// <summary>
        /// The self-join keeps only rows for which no other row with the same KeyId and descriptor
        /// has a later SendDate, which is the newest row. For example, with rows at times t1 &lt;
        /// t2, the t1 row finds the t2 row as a later match and drops out, so only t2 remains. If
        /// several rows share the latest SendDate, each of them qualifies, and GetDataRow returns a
        /// single row.
        /// </summary>
        public EntityCommunicationLog GetLast(string KeyId, string descriptor)
        {
            EntityCommunicationLog entity;
            DataRow datarow;
            DbParameter[] parameters = new DbParameter[2];
            string SQLQUERY = @"SELECT log1.*
                FROM EntityComunicationLog AS log1 LEFT JOIN EntityComunicationLog AS tmp
                  ON(log1.KeyId = tmp.KeyId AND log1.ComunicationDescriptor = tmp.ComunicationDescriptor AND log1.SendDate < tmp.SendDate)
                WHERE
                    tmp.SendDate IS NULL AND
                    log1.ComunicationDescriptor = @p_descriptor AND
                    log1.KeyId = @p_keyId;";
            try
            {
                parameters[0] = _currentDb.CreateParameter("@p_keyId", KeyId);
                parameters[1] = _currentDb.CreateParameter("@p_descriptor", descriptor);

                datarow = _currentDb.GetDataRow(SQLQUERY, parameters);

                if (datarow != null)
                {
                    entity = GetValueFromDataRow(datarow);
                    // KeyId and descriptor are set from the arguments, which equal the row's
                    // values because the query filtered on them.
                    entity.KeyId = KeyId;
                    entity.ComunicationDescriptor = descriptor;
                }
                else
                {
                    entity = new EntityCommunicationLog();
                    entity.KeyId = KeyId;
                    entity.ComunicationDescriptor = descriptor;
                    // When nothing has been sent, the result is not null: SendDate is
                    // DateTime.MinValue, so any real send date compares later.
                    entity.SendDate = DateTime.MinValue;
                }
                return entity;
            }
            catch(Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Returns one entity for each row whose KeyId equals entityKeyid, or an empty list when
        /// none match.
        /// </summary>
        public List<EntityCommunicationLog> GetAll(string entityKeyid)
        {
            List<EntityCommunicationLog> list = new List<EntityCommunicationLog>();
            DbParameter[] parameters = new DbParameter[1];
            string SQLQUERY = @"SELECT * FROM EntityComunicationLog WHERE KeyId = @p_entityKeyId;";
            try
            {
                parameters[0] = _currentDb.CreateParameter("@p_entityKeyId", entityKeyid);

                DataTable datatable = _currentDb.GetDataTable(SQLQUERY, parameters);

                foreach (DataRow row in datatable.Rows)
                {
                    if (datatable != null)
                    {
                        list.Add(GetValueFromDataRow(row));
                    }
                }

                return list;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Despite the isNew flag, this overload always runs the same INSERT as Save(entity) and
        /// never reads isNew. Failures are logged and turned into false.
        /// </summary>
        public bool Save(EntityCommunicationLog Entity, bool isNew)
        {
            try
            {
                List<DbParameter> parameters = new List<DbParameter>();
                string SQLQUERY = "INSERT INTO EntityComunicationLog (KeyId, ComunicationDescriptor, SendDate, ComunicationType, Subject, SendedTo, Guid) " +
                                                              "VALUES (@p_keyId, @p_comunicationDescriptor, @p_sendDate, @p_comunicationType, @p_subject, @p_sendedTo, @p_guid)";

                parameters.Add(_currentDb.CreateParameter("@p_keyId", Entity.KeyId));
                parameters.Add(_currentDb.CreateParameter("@p_comunicationDescriptor", Entity.ComunicationDescriptor));
                parameters.Add(_currentDb.CreateParameter("@p_sendDate", Entity.SendDate));
                parameters.Add(_currentDb.CreateParameter("@p_comunicationType", Entity.Type));
                parameters.Add(_currentDb.CreateParameter("@p_subject", Entity.Subject));
                parameters.Add(_currentDb.CreateParameter("@p_sendedTo", Entity.SendedTo));
                parameters.Add(_currentDb.CreateParameter("@p_guid", Entity.Guid.ToString()));
                
                if (_currentDb.ExecuteCommand(SQLQUERY, parameters.ToArray()) > 0)
                    return true;

                return false;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return false;
            }
        }

        /// <summary>
        /// The log row with this Guid, or null when there is none.
        /// </summary>
        public EntityCommunicationLog Get(string guid)
        {
            DbParameter[] parameters = new DbParameter[1];
            try
            {
                parameters[0] = _currentDb.CreateParameter("@p_guid", guid);
                DataRow datarow = _currentDb.GetDataRow("SELECT * FROM EntityComunicationLog WHERE Guid = @p_guid;", parameters);

                return datarow != null ? GetValueFromDataRow(datarow) : null;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        public List<EntityCommunicationLog> GetAll()
        {
            List<EntityCommunicationLog> list = new List<EntityCommunicationLog>();
            try
            {
                // A null table yields an empty list instead of an exception.
                DataTable datatable = _currentDb.GetDataTable("SELECT * FROM EntityComunicationLog;");

                if (datatable != null)
                {
                    foreach (DataRow row in datatable.Rows)
                        list.Add(GetValueFromDataRow(row));
                }

                return list;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Removes the log row by its Guid. Failures are logged and turned into false.
        /// </summary>
        public bool Delete(EntityCommunicationLog Entity)
        {
            DbParameter[] parameters = new DbParameter[1];
            try
            {
                parameters[0] = _currentDb.CreateParameter("@p_guid", Entity.Guid.ToString());

                return _currentDb.ExecuteCommand("DELETE FROM EntityComunicationLog WHERE Guid = @p_guid;", parameters) > 0;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return false;
            }
        }

        /// <summary>
        /// Builds an entity from whichever columns the row holds. Convert.ToDateTime parses the
        /// SendDate text using the current culture, and new Guid throws if the stored Guid text is
        /// not a valid Guid.
        /// </summary>
        private EntityCommunicationLog GetValueFromDataRow(DataRow dr)
        {
            EntityCommunicationLog logEntity = new EntityCommunicationLog();

            if (!dr.IsNullOrNotExists("KeyId"))
                logEntity.KeyId = dr["KeyId"].ToString();

            if (!dr.IsNullOrNotExists("ComunicationType"))
                logEntity.Type = (EntityComunicationType)Convert.ToInt32(dr["ComunicationType"]);

            if (!dr.IsNullOrNotExists("SendDate"))
                logEntity.SendDate = Convert.ToDateTime(dr["SendDate"].ToString());

            if (!dr.IsNullOrNotExists("ComunicationDescriptor"))
                logEntity.ComunicationDescriptor = dr["ComunicationDescriptor"].ToString();

            if (!dr.IsNullOrNotExists("Subject"))
                logEntity.Subject = dr["Subject"].ToString();

            if (!dr.IsNullOrNotExists("SendedTo"))
                logEntity.SendedTo = dr["SendedTo"].ToString();

            if (!dr.IsNullOrNotExists("Guid"))
                logEntity.Guid = new Guid(dr["Guid"].ToString());

            return logEntity;
        }
    }
}
