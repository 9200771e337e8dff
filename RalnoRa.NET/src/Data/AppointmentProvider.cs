/*
 * Stores scheduler appointments together with their attendant resource ids, keeping each
 * Appointment row and its AppointmentResources rows in step. Save writes the appointment row first
 * and then rebuilds its resource rows. Both delete methods remove resource rows before appointment
 * rows. Reads go through GetFromDataRow, which runs a second query to load the resource ids. Every
 * command runs on the one DbUniversal chosen at construction, and no step here opens a
 * transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// Scheduler appointments (table Appointment) with their attendants (AppointmentResources).
    /// Interventions sent to the scheduler keep one appointment each, found by InterventionGuid.
    /// </summary>
    public class AppointmentProvider
    {
        private DbUniversal _currentDb;

        public AppointmentProvider()
            : this(Db.CurrentDatabase)
        {
        }

        public AppointmentProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// Column list used by the reads; GetFromDataRow expects every one of these names in the
        /// row it maps.
        /// </summary>
        private const string SelectColumns =
            "Id, Subject, Description, StartTime, EndTime, Location, ReminderInfo, EntityKeyID, EntityType, InterventionGuid";

        /// <summary>
        /// The appointment of the intervention, with its resources, or null when it has none.
        /// </summary>
        public AppointmentBE GetForIntervention(Guid interventionGuid)
        {
            DbParameter[] parameters = new DbParameter[1];
            // The Guid is stored and matched as its string form, so Save writes it with ToString
            // in the same way.
            parameters[0] = _currentDb.CreateParameter("@p_interventionGuid", interventionGuid.ToString());

            // ORDER BY Id puts the lowest Id first when several appointments share the
            // intervention.
            DataRow dr = _currentDb.GetDataRow("SELECT " + SelectColumns + " FROM Appointment WHERE InterventionGuid = @p_interventionGuid ORDER BY Id;", parameters);
            if (dr == null)
                return null;

            return GetFromDataRow(dr);
        }

        /// <summary>
        /// Inserts (isNew) or updates the appointment by Id, then replaces its resource rows. A new
        /// appointment gets the Id the database assigned.
        /// </summary>
        public bool Save(AppointmentBE appointment, bool isNew)
        {
            // Both statements get all ten parameters. The insert never refers to @p_id; the update
            // uses it only in its WHERE clause.
            DbParameter[] parameters = new DbParameter[10];
            parameters[0] = _currentDb.CreateParameter("@p_id", appointment.Id);
            // Null text fields become DBNull, so the column is written as NULL instead of failing.
            parameters[1] = _currentDb.CreateParameter("@p_subject", (object)appointment.Subject ?? DBNull.Value);
            parameters[2] = _currentDb.CreateParameter("@p_description", (object)appointment.Description ?? DBNull.Value);
            parameters[3] = _currentDb.CreateParameter("@p_startTime", appointment.StartTime);
            parameters[4] = _currentDb.CreateParameter("@p_endTime", appointment.EndTime);
            parameters[5] = _currentDb.CreateParameter("@p_location", (object)appointment.Location ?? DBNull.Value);
            parameters[6] = _currentDb.CreateParameter("@p_reminderInfo", (object)appointment.ReminderInfo ?? DBNull.Value);
            parameters[7] = _currentDb.CreateParameter("@p_entityKeyId", (object)appointment.EntityKeyId ?? DBNull.Value);
            parameters[8] = _currentDb.CreateParameter("@p_entityType", (object)appointment.EntityType ?? DBNull.Value);
            parameters[9] = _currentDb.CreateParameter("@p_interventionGuid", appointment.InterventionGuid.ToString());

            if (isNew)
            {
                // The insert and the id fetch run as one batch. LAST_INSERT_ID is MySQL's
                // auto-increment id for the last insert on this connection, and the scalar call
                // returns it.
                string sql = @"INSERT INTO Appointment
                                (Subject, Description, StartTime, EndTime, Location, ReminderInfo, EntityKeyID, EntityType, InterventionGuid)
                               VALUES
                                (@p_subject, @p_description, @p_startTime, @p_endTime, @p_location, @p_reminderInfo, @p_entityKeyId, @p_entityType, @p_interventionGuid);
                               SELECT LAST_INSERT_ID();";

                object id = _currentDb.ExecuteScalarCommand(sql, parameters);
                // When the scalar is null or not an integer, appointment.Id keeps its previous
                // value.
                if (id != null && int.TryParse(id.ToString(), out int newId))
                    appointment.Id = newId;
            }
            else
            {
                // Matches on Id only. An Id with no row changes nothing, and Save still returns
                // true.
                string sql = @"UPDATE Appointment SET
                                Subject = @p_subject, Description = @p_description, StartTime = @p_startTime, EndTime = @p_endTime,
                                Location = @p_location, ReminderInfo = @p_reminderInfo, EntityKeyID = @p_entityKeyId,
                                EntityType = @p_entityType, InterventionGuid = @p_interventionGuid
                               WHERE Id = @p_id;";

                _currentDb.ExecuteCommand(sql, parameters);
            }

            // Runs after the insert so that the resources of a new appointment are written under
            // the Id it has just been given.
            SaveResources(appointment);

            // Returns true whenever no exception escapes; database errors propagate to the caller.
            return true;
        }

        /// <summary>
        /// Removes the appointment and its resource rows.
        /// </summary>
        public bool Delete(AppointmentBE appointment)
        {
            DbParameter[] parameters = new DbParameter[1];
            parameters[0] = _currentDb.CreateParameter("@p_id", appointment.Id);

            // Resource rows are removed first so that none is left pointing at an appointment that
            // no longer exists.
            _currentDb.ExecuteCommand("DELETE FROM AppointmentResources WHERE AppointmentId = @p_id;", parameters);
            // True only when an appointment row was removed; a missing Id gives false after the
            // resource delete has matched nothing.
            return _currentDb.ExecuteCommand("DELETE FROM Appointment WHERE Id = @p_id;", parameters) > 0;
        }

        /// <summary>
        /// Removes every appointment of the intervention, with their resource rows.
        /// </summary>
        public bool DeleteFromIntervention(Guid interventionGuid)
        {
            DbParameter[] parameters = new DbParameter[1];
            parameters[0] = _currentDb.CreateParameter("@p_interventionGuid", interventionGuid.ToString());

            // The subquery finds the resources of every appointment of the intervention before the
            // next statement deletes those appointments.
            _currentDb.ExecuteCommand("DELETE FROM AppointmentResources WHERE AppointmentId IN (SELECT Id FROM Appointment WHERE InterventionGuid = @p_interventionGuid);", parameters);
            return _currentDb.ExecuteCommand("DELETE FROM Appointment WHERE InterventionGuid = @p_interventionGuid;", parameters) > 0;
        }

        /// <summary>
        /// Replaces the resource set: every existing row of the appointment is deleted, then the
        /// current ids are inserted.
        /// </summary>
        private void SaveResources(AppointmentBE appointment)
        {
            DbParameter[] parameters = new DbParameter[1];
            parameters[0] = _currentDb.CreateParameter("@p_id", appointment.Id);
            _currentDb.ExecuteCommand("DELETE FROM AppointmentResources WHERE AppointmentId = @p_id;", parameters);

            // A null list leaves the appointment with no resource rows, the same as an empty list.
            if (appointment.ResourceIds == null)
                return;

            // The HashSet drops duplicate ids, so a list of 3, 5, 3 inserts two rows: one for 3
            // and one for 5.
            foreach (int resourceId in new HashSet<int>(appointment.ResourceIds))
            {
                // Each insert gets its own parameter array holding the appointment Id and one
                // resource id.
                DbParameter[] resourceParameters = new DbParameter[2];
                resourceParameters[0] = _currentDb.CreateParameter("@p_id", appointment.Id);
                resourceParameters[1] = _currentDb.CreateParameter("@p_resourceId", resourceId);
                _currentDb.ExecuteCommand("INSERT INTO AppointmentResources (AppointmentId, ResourceId) VALUES (@p_id, @p_resourceId);", resourceParameters);
            }
        }

        /// <summary>
        /// Maps a row selected with SelectColumns. NULL columns leave the defaults of the new
        /// object, and an InterventionGuid that does not parse is left unset.
        /// </summary>
        private AppointmentBE GetFromDataRow(DataRow dr)
        {
            AppointmentBE appointment = new AppointmentBE();

            appointment.Id = Convert.ToInt32(dr["Id"]);
            if (!dr.IsNull("Subject"))
                appointment.Subject = dr["Subject"].ToString();
            if (!dr.IsNull("Description"))
                appointment.Description = dr["Description"].ToString();
            if (!dr.IsNull("StartTime"))
                appointment.StartTime = Convert.ToDateTime(dr["StartTime"]);
            if (!dr.IsNull("EndTime"))
                appointment.EndTime = Convert.ToDateTime(dr["EndTime"]);
            if (!dr.IsNull("Location"))
                appointment.Location = dr["Location"].ToString();
            if (!dr.IsNull("ReminderInfo"))
                appointment.ReminderInfo = dr["ReminderInfo"].ToString();
            if (!dr.IsNull("EntityKeyID"))
                appointment.EntityKeyId = dr["EntityKeyID"].ToString();
            if (!dr.IsNull("EntityType"))
                appointment.EntityType = dr["EntityType"].ToString();
            if (!dr.IsNull("InterventionGuid") && Guid.TryParse(dr["InterventionGuid"].ToString(), out Guid interventionGuid))
                appointment.InterventionGuid = interventionGuid;

            // Resource ids are loaded with a separate query for each appointment, in ascending
            // order. The list is never null; it is empty when the appointment has no resources.
            DbParameter[] parameters = new DbParameter[1];
            parameters[0] = _currentDb.CreateParameter("@p_id", appointment.Id);
            DataTable resources = _currentDb.GetDataTable("SELECT ResourceId FROM AppointmentResources WHERE AppointmentId = @p_id ORDER BY ResourceId;", parameters);
            appointment.ResourceIds = new List<int>();
            foreach (DataRow resource in resources.Rows)
                appointment.ResourceIds.Add(Convert.ToInt32(resource["ResourceId"]));

            return appointment;
        }
    }
}
