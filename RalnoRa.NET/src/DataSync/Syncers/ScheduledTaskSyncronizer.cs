/*
 * Turns save, update, delete and reload calls into a static change notification and stores nothing
 * itself: each call raises ScheduledTaskChanged with a null sender and the matching operation, so
 * subscribers hear it whichever instance made the call.
 */
using System;
using System.Collections.Generic;
using RalnoRa.DataSync.Syncers;
using RalnoRa.Entities;
using RalnoRa.Framework;

namespace RalnoRa.DataSync.Syncers
{
    public class ScheduledTaskSyncronizer : InMemoryOperationProvider
    {
        public static event EventHandler<ScheduledTaskSincronizerEventArgs> ScheduledTaskChanged;

        public void Delete(object entity)
        {
            // Inputs that are not a ScheduledTask, null included, fail the cast and raise no
            // event.
            var data = entity as ScheduledTask;
            if (data != null) {
                ScheduledTaskChanged?.Invoke(null, new ScheduledTaskSincronizerEventArgs(DataOperations.Delete, data));
            }
        }

        public System.Collections.IEnumerable GetList()
        {
            throw new NotImplementedException();
        }

        public void ReloadList()
        {
            // A reload names no single task, so Read handlers must allow a null Task.
            ScheduledTaskChanged?.Invoke(null, new ScheduledTaskSincronizerEventArgs(DataOperations.Read, null));
        }

        public void Save(object entity)
        {
            var data = entity as ScheduledTask;
            if (data != null) {
                // A save is reported to subscribers as Create.
                ScheduledTaskChanged?.Invoke(null, new ScheduledTaskSincronizerEventArgs(DataOperations.Create, data));
            }
        }

        public void Update(object entity)
        {
            var data = entity as ScheduledTask;
            if (data != null)    {
                ScheduledTaskChanged?.Invoke(null, new ScheduledTaskSincronizerEventArgs(DataOperations.Update, data));
            }
        }
    }
}
