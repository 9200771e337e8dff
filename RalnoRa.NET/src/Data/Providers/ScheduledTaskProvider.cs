/*
 * Loads, saves and tracks ScheduledTask rows in the ScheduledTasks table through a DbUniversal
 * instance. Each row is rebuilt by the scheduler whose Guid is in its TaskSchedulerId column: that
 * scheduler creates and deserializes the settings and then creates the task, and the row's other
 * columns are copied onto it. The schedulers come from MEF and sit in a static dictionary shared
 * by all instances. SetTaskSchedulers, called directly or through the AllTaskSchedulers import,
 * has to run before any read; until then every row is skipped. Task status moves between Executing
 * and Executed through a conditional update that reports whether the status actually changed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data;
using System.Data.Common;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Extendable_Interfaces;
using RalnoRa.Utils;

namespace RalnoRa.Data.Providers
{
    /// <summary>
    /// ScheduledTaskProvider
    /// Los schedulers no crean tasks arbitrarios, sino que crean tasks predispuestos
    /// a partir de su configuración, que se guarda en la db.
    /// </summary>
    public class ScheduledTaskProvider : IEntityProvider<ScheduledTask>, IEntityProvider<ScheduledTask, string>
    {
        /// <summary>
        /// Raw MEF export list, static so every provider instance sees the same scheduler set.
        /// </summary>
        private static IEnumerable<Lazy<ITaskScheduler>> _allTaskSchedulers;
        /// <summary>
        /// Scheduler lookup by Id used by TryGetTask. It starts empty and is replaced whole on each
        /// SetTaskSchedulers call.
        /// </summary>
        private static Dictionary<Guid, ITaskScheduler> _allTaskSchedulersDictionary = new Dictionary<Guid, ITaskScheduler>();
        private readonly DbUniversal _currentDb;

        public ScheduledTaskProvider()
        {
            // Captures whatever Db.CurrentDatabase is at construction; later changes to it do not
            // reach this instance.
            _currentDb = Db.CurrentDatabase;
        }

        /// <summary>
        /// Constructor receiving a DbUniversal object in order to obtain a Db instance.
        /// </summary>
        /// <param name="dbContext">The DbUniversal db instance.</param>
        public ScheduledTaskProvider(DbUniversal dbContext)
        {
            _currentDb = dbContext;
        }

        /// <summary>
        /// Initializes the AllTaskSchedulers property from MEF
        /// </summary>
        [ImportMany(typeof(ITaskScheduler), AllowRecomposition = true)]
        public IEnumerable<Lazy<ITaskScheduler>> AllTaskSchedulers
        {
            get { return _allTaskSchedulers; }
            // The setter writes static fields, so an import on any one instance replaces the
            // schedulers for all of them.
            set { SetTaskSchedulers(value); }
        }

        /// <summary>
        /// Asignar este valor en todos los scheduled task schedulers para que dependan de la
        /// misma instancia de MEF, y no tener costo por tener múltiples instancias
        /// </summary>
        public static void SetTaskSchedulers(IEnumerable<Lazy<ITaskScheduler>> value)
        {
            _allTaskSchedulers = value;

            _allTaskSchedulersDictionary = new Dictionary<Guid, ITaskScheduler>();
            // Reading Value creates each lazily exported scheduler. Schedulers whose CanBeLoaded
            // returns false are left out. When two share an Id, the first in the sequence is kept
            // and later ones are ignored.
            foreach (var task in _allTaskSchedulers.Select(x => x.Value).Where(x => x.CanBeLoaded()))
                if (!_allTaskSchedulersDictionary.ContainsKey(task.Id))
                    _allTaskSchedulersDictionary.Add(task.Id, task);
        }

        public bool Delete(ScheduledTask Entity)
        {
            var sql = "DELETE FROM ScheduledTasks WHERE Id = @p_Id;";
            var parameters = new[] { _currentDb.CreateParameter("@p_Id", Entity.Id) };
            // True when at least one row with that Id was removed; an unknown Id gives false.
            return _currentDb.ExecuteCommand(sql, parameters) > 0;
        }

        public void Fill(ScheduledTask Entity)
        {
            // Always throws; tasks are only built whole from a row by TryGetTask.
            throw new NotSupportedException();
        }

        public ScheduledTask Get(string KeyId)
        {
            var sql = "SELECT * FROM ScheduledTasks WHERE Id = @p_Guid;";
            var parameters = new[] { Db.CurrentDatabase.CreateParameter("@p_Guid", KeyId) };
            var row = _currentDb.GetDataRow(sql, parameters);

            // Gives null both when no row exists and when the row's scheduler is not loaded.
            return row != null && TryGetTask(row, out ScheduledTask task)
                ? task
                : null;
        }

        private bool TryGetTask(DataRow dr, out ScheduledTask task)
        {
            task = null;
            // A TaskSchedulerId that is not a Guid, or has no loaded scheduler, makes the row
            // unreadable. The method then returns false with task left null.
            if (Guid.TryParse(dr["TaskSchedulerId"].ToString(), out Guid schedulerId) && _allTaskSchedulersDictionary.TryGetValue(schedulerId, out ITaskScheduler scheduler))
            {
                // Settings must be created and filled before CreateTask, because the scheduler
                // builds the task from them.
                var schedulerConfig = scheduler.CreateSettings();
                schedulerConfig.Deserialize(dr["Settings"].ToString());

                task = scheduler.CreateTask(schedulerConfig);
                // An Id column that is not a valid Guid string becomes Guid.Empty instead of
                // throwing; the same holds for ConfiguredEmailId below.
                task.Id = Guid.TryParse(dr.Field<string>("Id"), out Guid Id) ? Id : Guid.Empty;
                task.Description = dr.Field<string>("Description");
                task.Frequency = dr.Field<Frequency>("Frequency");
                task.StartTime = dr.Field<DateTime>("StartTime");
                task.EndDate = dr.Field<DateTime?>("EndDate");
                task.DaysOfWeek = dr.Field<WeekDays>("DaysOfWeek");
                task.DaysOfMonth = dr.Field<int>("DaysOfMonth");
                task.Months = dr.Field<Months>("Months");
                task.MinutesInterval = dr.Field<int>("MinutesInterval");
                task.EmailToNotify = dr.Field<string>("EmailToNotify");
                task.ConfiguredEmailId = Guid.TryParse(dr.Field<string>("ConfiguredEmailId"), out Guid emailId) ? emailId : Guid.Empty;
                // Convert.ToBoolean on the raw object accepts both boolean and numeric column
                // values, and reads any nonzero number as true.
                task.IsEnabledToNotifyByEmail = Convert.ToBoolean(dr.Field<object>("IsEnabledToNotifyByEmail"));
                task.IsEnabledToNotifyBySMS = Convert.ToBoolean(dr.Field<object>("IsEnabledToNotifyBySMS"));
                task.PhoneNumberToNotify = dr.Field<string>("PhoneNumberToNotify");
                task.Active = Convert.ToBoolean(dr.Field<object>("Active"));
                task.RecoveryOption = dr.Field<int>("RecoveryOption");
                task.NotifyOption = dr.Field<int>("NotifyOption");

                return true;
            }
            return false;
        }

        public List<ScheduledTask> GetAll()
        {
            var tasks = new List<ScheduledTask>();

            var sql = "Select * from ScheduledTasks;";
            var dt = _currentDb.GetDataTable(sql);
            // A null table or an empty one gives an empty list.
            if (dt?.Rows?.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // Rows whose scheduler is not loaded are left out silently rather than failing
                    // the whole call.
                    if (TryGetTask(dr, out ScheduledTask task))
                        tasks.Add(task);
                }
            }
            return tasks;
        }

        /// <summary>
        /// Devuelve todas las tareas activas, che
        /// </summary>
        /// <returns></returns>
        public Dictionary<Guid, ScheduledTask> GetAllActive()
        {
            // Uses local time as the execution date.
            return GetAllActive(DateTime.Now);
        }

        /// <summary>
        /// Busca todas las tareas activas.
        /// </summary>
        /// <returns>Una lista con las tareas activas</returns>
        public Dictionary<Guid, ScheduledTask> GetAllActive(DateTime executionDate)
        {
            var tasks = new Dictionary<Guid, ScheduledTask>();

            //Filtro de la izquierda --> Que esté activa
            //Filtro de la derecha --> Que la fecha no haya vencido o que tenga fecha fin vacía.
            var sql = "Select * from ScheduledTasks where active = 1 and starttime<= @p_ExecutionDate and (date(endDate) >= date(@p_ExecutionDate) or endDate is null);";
            var parameters = new[] { _currentDb.CreateParameter("@p_ExecutionDate", executionDate) };
            var dt = _currentDb.GetDataTable(sql, parameters);

            if (dt?.Rows?.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    if (TryGetTask(dr, out ScheduledTask task))
                        tasks.Add(task.Id, task);
                }
            }
            return tasks;
        }

        public bool Save(ScheduledTask Entity, bool isNew)
        {
            try
            {
                // A new task gets a Guid here before the insert; an existing one is updated by its
                // current Id.
                if (isNew)
                {
                    Entity.Id = Guid.NewGuid();
                    Insert(Entity);
                }                
                else
                    Update(Entity);

                return true;
            }
            catch (Exception ex)
            {
                // Any failure from Insert or Update is logged and reported as false rather than
                // thrown.
                Log.Write(ex);
                return false;
            }
        }

        private void Update(ScheduledTask Entity)
        {
            var sql = @"UPDATE ScheduledTasks
                SET
                Description = @p_Description,
                TaskSchedulerId = @p_TaskSchedulerId,
                EmailToNotify = @p_EmailToNotify,
                StartTime = @p_StartTime,
                EndDate = @p_EndDate,
                Settings = @p_Settings,
                EmailToNotify = @p_EmailToNotify,
                Frequency = @p_Frequency,
                DaysOfWeek = @p_DaysOfWeek,
                DaysOfMonth = @p_DaysOfMonth,
                MinutesInterval = @p_MinutesInterval,
                Active = @p_Active,
                Months = @p_Months,
                Status = @p_Status,
                IsEnabledToNotifyByEmail = @p_IsEnabledToNotifyByEmail,
                IsEnabledToNotifyBySMS = @p_IsEnabledToNotifyBySMS,
                PhoneNumberToNotify = @p_PhoneNumberToNotify,
                ConfiguredEmailId = @p_ConfiguredEmailId, 
                RecoveryOption = @p_RecoveryOption,
                NotifyOption = @p_NotifyOption
                WHERE
                Id = @p_Id";

            ExecuteSqlCommand(sql, Entity);
        }

        private void Insert(ScheduledTask Entity)
        {
            // Insert assigns its own new Guid, so the Id written to the table and left on the
            // entity is this one.
            Entity.Id = Guid.NewGuid();
            var sql = @"INSERT INTO ScheduledTasks (
                    Id, Description, TaskSchedulerId, StartTime, EndDate, Settings, EmailToNotify ,Frequency, DaysOfWeek, DaysOfMonth, MinutesInterval, Active, Status, Months, IsEnabledToNotifyByEmail,IsEnabledToNotifyBySMS,PhoneNumberToNotify,ConfiguredEmailId, RecoveryOption,NotifyOption 
                )
                VALUES (
                    @p_Id, @p_Description, @p_TaskSchedulerId, @p_StartTime, @p_EndDate, @p_Settings, @p_EmailToNotify,@p_Frequency, @p_DaysOfWeek, @p_DaysOfMonth, @p_MinutesInterval, @p_Active, @p_Status, @p_Months,@p_IsEnabledToNotifyByEmail, @p_IsEnabledToNotifyBySMS,@p_PhoneNumberToNotify,@p_ConfiguredEmailId, @p_RecoveryOption, @p_NotifyOption
                )";

            ExecuteSqlCommand(sql, Entity);
        }


        private void ExecuteSqlCommand(string sql, ScheduledTask Entity)
        {
            try
            {
                // Settings are stored as the JSON text of Entity.Settings; TryGetTask reads them
                // back through the scheduler's Deserialize.
                var settings = Newtonsoft.Json.JsonConvert.SerializeObject(Entity.Settings);

                // Insert and Update share this one parameter set, so a column added to either
                // statement needs a matching parameter here. Id goes in as a string, matching how
                // TryGetTask reads it with Field<string>.
                var parameters = new List<DbParameter>
                {
                    _currentDb.CreateParameter("@p_Id", Entity.Id.ToString()),
                    _currentDb.CreateParameter("@p_Description", Entity.Description),
                    _currentDb.CreateParameter("@p_TaskSchedulerId", Entity.TaskSchedulerId),
                    _currentDb.CreateParameter("@p_StartTime", Entity.StartTime),
                    _currentDb.CreateParameter("@p_EndDate", Entity.EndDate),
                    _currentDb.CreateParameter("@p_Settings", settings),
                    _currentDb.CreateParameter("@p_EmailToNotify", Entity.EmailToNotify),
                    _currentDb.CreateParameter("@p_Frequency", Entity.Frequency),
                    _currentDb.CreateParameter("@p_DaysOfWeek", Entity.DaysOfWeek),
                    _currentDb.CreateParameter("@p_DaysOfMonth", Entity.DaysOfMonth),
                    _currentDb.CreateParameter("@p_MinutesInterval", Entity.MinutesInterval),
                    _currentDb.CreateParameter("@p_Active", Entity.Active),
                    _currentDb.CreateParameter("@p_Months", Entity.Months),
                    _currentDb.CreateParameter("@p_Status", Entity.Status),
                    _currentDb.CreateParameter("@p_IsEnabledToNotifyByEmail",Entity.IsEnabledToNotifyByEmail),
                    _currentDb.CreateParameter("@p_IsEnabledToNotifyBySMS",Entity.IsEnabledToNotifyBySMS),
                    _currentDb.CreateParameter("@p_PhoneNumberToNotify",Entity.PhoneNumberToNotify),
                    _currentDb.CreateParameter("@p_ConfiguredEmailId",Entity.ConfiguredEmailId),
                    _currentDb.CreateParameter("@p_RecoveryOption",Entity.RecoveryOption),
                    _currentDb.CreateParameter("@p_NotifyOption",Entity.NotifyOption)
                    
                };

                _currentDb.ExecuteCommand(sql, parameters.ToArray());
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                // Logs and rethrows so the caller's own handling still runs.
                throw;
            }
        }

        public bool IsTaskRunning(Guid taskId)
        {
            // A missing task or a null Status reads as NotExecuted, so such a task does not count
            // as running.
            return GetTaskStatus(taskId) == AppTaskStatus.Executing;
        }

        public bool SetRunningTask(Guid taskId)
        {
            // False when the task is already Executing or does not exist, because the update only
            // touches rows whose status differs.
            return SetTaskStatus(taskId, AppTaskStatus.Executing);
        }

        public bool SetIdleTask(Guid taskId)
        {
            // Marks the task Executed; false when it already was, or when no row matched.
            return SetTaskStatus(taskId, AppTaskStatus.Executed);
        }

        private AppTaskStatus GetTaskStatus(Guid taskId)
        {
            var sql = "SELECT Status FROM ScheduledTasks WHERE Id = @p_Id";
            var parameters = new[] { _currentDb.CreateParameter("@p_Id", taskId) };
            var row = _currentDb.GetDataRow(sql, parameters);

            // No row and a null Status column both give NotExecuted.
            if (row != null && row["Status"] != DBNull.Value)
                return (AppTaskStatus)(int)row["Status"];
            else
                return AppTaskStatus.NotExecuted;
        }

        private bool SetTaskStatus(Guid taskId, AppTaskStatus status)
        {
            // The Status <> condition turns the update into a no-op when the value is already set.
            // The affected-row count therefore tells whether this call changed the status: two
            // SetRunningTask calls in a row return true, then false.
            var sql = "UPDATE ScheduledTasks SET Status = @p_Status WHERE Id = @p_Id AND Status <> @p_Status;";
            var parameters = new[] {
                _currentDb.CreateParameter("@p_Id", taskId),
                _currentDb.CreateParameter("@p_Status", (int)status)
            };

            try
            {
                // The transaction wraps only this single update. On failure it is rolled back, the
                // error is logged and false is returned.
                _currentDb.StartTransaction();
                var affectedRows = _currentDb.ExecuteCommand(sql, parameters);
                _currentDb.CommitTransaction();

                return affectedRows > 0;
            }
            catch (Exception ex)
            {
                _currentDb.RollbackTransaction();
                Log.Write(ex);
                return false;
            }
        }

        public Dictionary<Guid, ScheduledTask> GetAllUndoneTasks()
        {
            // Uses local time as the execution date.
            return GetAllUndoneTaks(DateTime.Now);
        }


        /// <summary>
        /// Filtros utilizados por el Getallundonetasks
        /// </summary>
        /// <returns></returns>
        public Dictionary<Guid, ScheduledTask> GetAllUndoneTaks(DateTime executionDate)
        {
            var tasks = new Dictionary<Guid, ScheduledTask>();

            //Filtro de la izquierda --> Que esté activa
            //Filtro de la derecha --> Que la fecha no haya vencido o que tenga fecha fin vacía.
            var sql = "Select * from ScheduledTasks where active = 1 and (date(endDate) >= date(@p_ExecutionDate) or endDate is null);";
            var parameters = new[] { _currentDb.CreateParameter("@p_ExecutionDate", executionDate) };
            var dt = _currentDb.GetDataTable(sql, parameters);

            if (dt?.Rows?.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // Unreadable rows are skipped, and duplicate Ids make Dictionary.Add throw, as
                    // in GetAllActive.
                    if (TryGetTask(dr, out ScheduledTask task))
                        tasks.Add(task.Id, task);
                }
            }
            return tasks;
        }
    }
}
