/*
 * Listens to data operations on users, items, entities and appointments and refreshes the matching
 * part of the scheduler. This happens only for the spa program while the XDSpa flag is off.
 * Create, update and delete events follow the same type-to-refresh mapping. Read events, edition
 * checks and disposal take no action.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Framework;
using RalnoRa.Utils;
using RalnoRa.Entities;

namespace RalnoRa.DataSync
{
    public class SchedulerSyncService : IDataOperationListener, IDisposable
    {
        public void Dispose()
        {

        }

        public List<Type> GetTypesToListen()
        {

            // Registers the four types whose operations this listener receives; the handlers below
            // match these same four exactly.
            return new List<Type> { typeof(UserBE), typeof(ItemBE), typeof(Entity), typeof(AppointmentBE) };
        }

        public void OnCheckEdition(EntityCheckMessage message)
        {

        }

        public void OnCreate(object entity)
        {
            // Refreshes happen only when the licensed program is xdSpa and GlobalVars.XDSpa is
            // false; otherwise the event is ignored.
            if (XDLicence.XDProgram == License.XDProg.xdSpa && !GlobalVars.XDSpa)
            {
                // A null entity throws here. Matching uses exact runtime type equality, so a
                // subclass of UserBE, for example, triggers no refresh.
                var objType = entity.GetType();

                if (objType.Equals(typeof(UserBE)))
                {
                    SchedulerUtil.SyncScheduler(SchedulerRefresh.Users);
                }
                else if (objType.Equals(typeof(ItemBE)))
                {
                    SchedulerUtil.SyncScheduler(SchedulerRefresh.Items);
                }
                else if (objType.Equals(typeof(Entity)))
                {
                    // Plain Entity objects map to the client list refresh.
                    SchedulerUtil.SyncScheduler(SchedulerRefresh.Clients);
                }
                else if (objType.Equals(typeof(AppointmentBE)))
                {
                    SchedulerUtil.SyncScheduler(SchedulerRefresh.Appointments);
                }
            }
        }

        public void OnDelete(object entity)
        {
            // Same guard and mapping as OnCreate: a deleted AppointmentBE, for example, reloads
            // appointments.
            if (XDLicence.XDProgram == License.XDProg.xdSpa && !GlobalVars.XDSpa)
            {
                var objType = entity.GetType();

                if (objType.Equals(typeof(UserBE)))
                {
                    SchedulerUtil.SyncScheduler(SchedulerRefresh.Users);
                }
                else if (objType.Equals(typeof(ItemBE)))
                {
                    SchedulerUtil.SyncScheduler(SchedulerRefresh.Items);
                }
                else if (objType.Equals(typeof(Entity)))
                {
                    SchedulerUtil.SyncScheduler(SchedulerRefresh.Clients);
                }
                else if (objType.Equals(typeof(AppointmentBE)))
                {
                    SchedulerUtil.SyncScheduler(SchedulerRefresh.Appointments);
                }
            }

        }

        public void OnRead(object entity)
        {
            ;
        }

        public void OnUpdate(object entity)
        {
            // Updates use the identical guard and mapping, so any change to it must be made in all
            // three handlers.
            if (XDLicence.XDProgram == License.XDProg.xdSpa && !GlobalVars.XDSpa)
            {
                var objType = entity.GetType();

                if (objType.Equals(typeof(UserBE)))
                {
                    SchedulerUtil.SyncScheduler(SchedulerRefresh.Users);
                }
                else if (objType.Equals(typeof(ItemBE)))
                {
                    SchedulerUtil.SyncScheduler(SchedulerRefresh.Items);
                }
                else if (objType.Equals(typeof(Entity)))
                {
                    SchedulerUtil.SyncScheduler(SchedulerRefresh.Clients);
                }
                else if (objType.Equals(typeof(AppointmentBE)))
                {
                    SchedulerUtil.SyncScheduler(SchedulerRefresh.Appointments);
                }
            }
        }
    }
}
