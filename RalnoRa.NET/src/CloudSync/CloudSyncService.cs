/*
 * Runs cloud synchronization as one process-wide service. Start runs a BackgroundWorker that
 * checks the debugger and offline state and registers the entity listener. On success, the
 * completion handler creates two threading timers that share one cancellation token and
 * periodically run the entities and accumulated totals sync managers. Stop cancels that token,
 * disposes the timers and the worker, and unregisters the listener. The manual entry points reuse
 * the same managers and the same last/next date fields as the timer callbacks. Every notification
 * raises a static event and inserts a CloudEventLog row, and some kinds are also written to
 * CloudSync.log.
 */
using CSScriptLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.Data.Providers;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;
using System.Threading.Tasks;
using System.Threading;
using System.ComponentModel;
using RalnoRa.Utils.CloudSync;
using Localization = RalnoRa.Utils.Localization;

namespace RalnoRa.CloudSync
{
    public class CloudSyncService
    {
        private const string LOG_FILE_NAME = "CloudSync.log";
        /// <summary>
        /// Built once when the type initializes, by plain concatenation, so the path is exactly
        /// Constant.PathLog followed by the file name with no separator added.
        /// </summary>
        private static readonly string LogPath = Constant.PathLog + LOG_FILE_NAME;

        /// <summary>
        /// Raised synchronously by Notify with Instance as sender, so handlers run on whichever
        /// thread notified: the worker thread, a timer thread or the caller.
        /// </summary>
        public static event EventHandler<CloudSyncServiceEventArgs> OnServiceNotification;

        #region Service instance

        /// <summary>
        /// Lazy's default mode is ExecutionAndPublication, so concurrent first reads of Instance
        /// still create a single service.
        /// </summary>
        private static readonly Lazy<CloudSyncService> _instance = new Lazy<CloudSyncService>(() =>
            new CloudSyncService());

        public static CloudSyncService Instance
        {
            get { return _instance.Value; }
        }

        #endregion Service instance

        #region Properties

        /// <summary>
        /// Set true only by a successful initialization and false by Stop or a failed one; the
        /// Update*SyncDates methods read it to decide whether to schedule a next date.
        /// </summary>
        public bool IsSynchronizationActive { get; set; }
        /// <summary>
        /// Reading this or IsSynchronizingEntities creates the manager on first access through its
        /// Lazy.
        /// </summary>
        public bool IsSynchronizingAccumulatedTotals { get { return _accumulatedTotalSyncManager.Value.IsSynchronizing; } }
        public bool IsSynchronizingEntities { get { return _entitiesSyncManager.Value.IsSynchronizing; } }
        public bool IsRecalculationActive { get { return _recalculating; } }
        public DateTime LastEntitiesSynchronization { get { return _lastEntitiesSynchronization; } }
        public DateTime NextEntitiesSynchronization { get { return _nextEntitiesSynchronization; } }
        public DateTime LastAccumulatedTotalsSynchronization { get { return _lastAccumulatedTotalsSynchronization; } }
        public DateTime NextAccumulatedTotalsSynchronization { get { return _nextAccumulatedTotalsSynchronization; } }
        public EntitiesCloudSyncManager EntitiesCloudSyncManager => _entitiesSyncManager.Value;

        #endregion Properties

        #region Member variables

        /// <summary>
        /// Both managers are created on first use by Lazy in its default thread-safe mode, so a
        /// timer callback and a manual call racing on first access share one manager.
        /// </summary>
        Lazy<EntitiesCloudSyncManager> _entitiesSyncManager = new Lazy<EntitiesCloudSyncManager>(() => new EntitiesCloudSyncManager());
        Lazy<AccumulatedTotalsSyncManager> _accumulatedTotalSyncManager = new Lazy<AccumulatedTotalsSyncManager>(() => new AccumulatedTotalsSyncManager());

        /// <summary>
        /// Passed as state to both timers; each successful initialization replaces it with a fresh
        /// source, and Stop only cancels it.
        /// </summary>
        CancellationTokenSource _timerToken;
        BackgroundWorker _worker;
        Timer _timerAccumulatedValues;
        Timer _timerEntities;

        /// <summary>
        /// DateTime.MinValue means never run or not scheduled; Stop resets the two next dates to it
        /// and keeps the last dates.
        /// </summary>
        DateTime _lastEntitiesSynchronization = DateTime.MinValue;
        DateTime _nextEntitiesSynchronization = DateTime.MinValue;
        DateTime _lastAccumulatedTotalsSynchronization = DateTime.MinValue;
        DateTime _nextAccumulatedTotalsSynchronization = DateTime.MinValue;

        EntityCloudSyncOperationListener _entitiesListener;

        /// <summary>
        /// Guards RecalcAndSync against re-entry and is exposed as IsRecalculationActive.
        /// </summary>
        bool _recalculating = false;

        #endregion Member variables

        #region index

        //
        // Start action
        //
        public void Start()
        {
            // Start does nothing while a worker exists. After a failed initialization the worker
            // is kept for the retry path, and only Stop nulls it so that a later Start builds a
            // new one.
            if (_worker == null)
            {
                _worker = new BackgroundWorker();
                _worker.WorkerSupportsCancellation = true;
                _worker.DoWork += Worker_Init;
                _worker.RunWorkerCompleted += Worker_InitCompleted;
                // Worker_Init runs on a thread-pool thread; the completed handler runs on the
                // synchronization context captured here, if there is one.
                _worker.RunWorkerAsync();
            }
        }

        //
        // Stop action
        //
        public void Stop()
        {
            // Cancelling the token and disposing the timers stops further ticks; a callback that
            // has already started can still run.
            if (_timerToken != null)
            {
                // Cancelling makes any callback that starts after this point return at its first
                // check.
                _timerToken.Cancel();
            }

            // Nulling the timer fields matters because Worker_InitCompleted creates a timer only
            // when its field is null.
            _timerAccumulatedValues?.Dispose();
            _timerAccumulatedValues = null;
            _timerEntities?.Dispose();
            _timerEntities = null;

            if (_worker != null)
            {
                _worker.CancelAsync();
                _worker.Dispose();
                _worker = null;

                // Unregistering here pairs with the registration in Worker_Init, so the next Start
                // registers a fresh listener.
                UnregisterEntitiesListener();
            }

            // Only the next dates are cleared, so status readers still see when the last syncs
            // happened.
            _nextEntitiesSynchronization = DateTime.MinValue;
            _nextAccumulatedTotalsSynchronization = DateTime.MinValue;

            IsSynchronizationActive = false;
        }

        //
        // Register entities listener (to capture insert/update/delete events on server entities)
        //
        public void RegisterEntitiesListener()
        {
            // The null check keeps a single listener, so repeated calls do not register its
            // handlers twice.
            if (_entitiesListener == null)
            {
                // Passing the manager's Value creates it if no sync has touched it yet.
                _entitiesListener = new EntityCloudSyncOperationListener(_entitiesSyncManager.Value);
                _entitiesListener.RegisterListeners();
            }
        }

        #region notifications

        //
        // Notify info
        //
        public void NotifyInformation(string description, CloudSyncServiceCategory category)
        {
            // Raises the event and stores the database row only; unlike the warning and error
            // variants, nothing goes to CloudSync.log.
            var eventArgs = new CloudSyncServiceEventArgs(
                CloudSyncServiceNotificationKind.Information, category, description);
            Notify(eventArgs);
        }

        //
        // Notify synchronization process changes
        //
        public void NotifySynchronization(string description, CloudSyncServiceCategory category)
        {
            var eventArgs = new CloudSyncServiceEventArgs(
                CloudSyncServiceNotificationKind.Synchronization, category, description);
            Notify(eventArgs);
        }

        //
        // Notify important information
        //
        public void NotifyImportant(string description, CloudSyncServiceCategory category)
        {
            // Uses the same Information kind as NotifyInformation and adds a line in
            // CloudSync.log.
            var eventArgs = new CloudSyncServiceEventArgs(
                CloudSyncServiceNotificationKind.Information, category, description);
            Notify(eventArgs);

            Log.Write(description, LogPath);
        }

        //
        // Notify warnings
        //
        public void NotifyWarning(string description, CloudSyncServiceCategory category)
        {
            var eventArgs = new CloudSyncServiceEventArgs(
                CloudSyncServiceNotificationKind.Warning, category, description);
            Notify(eventArgs);

            Log.Write(description, LogPath);
        }

        //
        // Notify error with exception
        //
        public void NotifyError(string description, Exception exception, CloudSyncServiceCategory category)
        {
            var eventArgs = new CloudSyncServiceEventArgs(
                CloudSyncServiceNotificationKind.Error, category, description);
            Notify(eventArgs);

            // This overload passes the exception to the log writer; the event arguments carry only
            // the description.
            Log.Write(description, exception, LogPath);
        }

        //
        // Notify an error
        //
        public void NotifyError(string description, CloudSyncServiceCategory category)
        {
            var eventArgs = new CloudSyncServiceEventArgs(
                CloudSyncServiceNotificationKind.Error, category, description);
            Notify(eventArgs);

            Log.Write(description, LogPath);
        }

        #endregion notifications

        //
        // Start accumulated totals synchronization immediatly
        //
        public async Task SynchronizeAccumulatedTotals()
        {
            // When a sync is already running, this returns at once without waiting for it and
            // leaves the dates untouched.
            if (IsSynchronizingAccumulatedTotals == false)
            {
                await _accumulatedTotalSyncManager.Value.SyncAction();
                // The dates are updated only after this call's own sync completes; an exception
                // from SyncAction skips the update.
                UpdateAccumulatedTotalsSyncDates();
            }
        }

        //
        // Get sync status
        //
        public async Task<Tuple<int, int>> GetSyncStatus(DbUniversal database, Type entityTypeOf, DataOperations operations = 0)
        {
            // The lookup runs on a thread-pool thread. The operations default of 0 is cast to
            // DataOperations, and the result is null when no config provider is returned for the
            // type.
            return await Task.Factory.StartNew(() =>
            {
                 return EntitiesCloudSyncManager.GetCloudTableConfigProvider(entityTypeOf, operations)?.GetCloudSyncStatus(database);
            });
        }

        //
        // Start entities synchronization immediatly
        //
        public async Task SynchronizeEntities()
        {
            if (IsSynchronizingEntities == false)
            {
                await _entitiesSyncManager.Value.SyncAction();
                UpdateEntitiesSyncDates();
            }
        }

        #endregion index

        #region Helpers

        //
        // Notify event listeners
        //
        void Notify(CloudSyncServiceEventArgs serviceEventArgs)
        {
            // Every exception, whether from a subscriber or from the database insert, is caught
            // and written to the general log, so notifying never throws to callers. A handler that
            // throws also stops the CloudEventLog row from being inserted.
            try
            {
                // notify any object subscribed on the OnServiceNotification event
                if (OnServiceNotification != null)
                    OnServiceNotification(Instance, serviceEventArgs);

                // The stored date is in UTC, while the sync date properties use local time.
                var @event = new CloudEventLog()
                {
                    EventType = serviceEventArgs.NotificationType.ToString(),
                    EventCategory = serviceEventArgs.Category.ToString(),
                    Date = DateTime.UtcNow,
                    Message = serviceEventArgs.Description,
                };
                // The provider works on a clone of Db.CurrentDatabase, not on the shared instance.
                var provider = new CloudEventLogProvider(Db.CurrentDatabase.Clone());
                provider.Insert(@event);
            }
            catch (Exception exception)
            {
                Log.Write(exception);
            }
        }

        #region entity helpers

        //
        // Unregister entities listener
        //
        void UnregisterEntitiesListener()
        {
            // Safe to call repeatedly: it acts only while a listener is held.
            if (_entitiesListener != null)
            {
                _entitiesListener.Unregister();
                _entitiesListener = null;
            }
        }

        #endregion entity helpers

        #endregion Helpers

        #region recalculation routines

        //
        // Recalc fot all totals and reset sync status
        //
        public async Task<bool> RecalcAndSync(DateTime startDate, DateTime endDate)
        {
            // This is a plain flag with no lock, so two callers racing here can both pass the
            // check. If any awaited step throws, _recalculating is still cleared so later calls
            // can run.
            if (_recalculating)
                return false;

            // The flag is set before the try, so the finally below clears it on every path that
            // gets past the check.
            _recalculating = true;
            try
            {

            // One cloned database is shared by both providers and by UpdateAllTotals.
            var db = Db.CurrentDatabase.Clone();
            var accTotalProvider = new AccumulatedTotalProvider(db);
            var entitiesSyncProvider = new CloudEntitiesSyncProvider(db);
            var accumulatedTotalsUpdateService = new BulkUpdateService();
            var accumulatedTotalsUpdateManager = new AccumulatedTotalsUpdateManager();

            //
            // remove all documents between dates
            //
            await _entitiesSyncManager.Value.ClearDocumentsBetweenDates(startDate, endDate);
            // Each completed step sends a recalculation notice whose localized text is formatted
            // with the two dates in short date form.
            NotifyInformation(Localization.Language.Translate(45663, startDate.ToString("d"), endDate.ToString("d")), CloudSyncServiceCategory.Recalculation);

            //
            // mark documents between dates for sync
            //
            entitiesSyncProvider.MarkDocumentsForSyncBetweenDates(startDate, endDate);
            NotifyInformation(Localization.Language.Translate(45664, startDate.ToString("d"), endDate.ToString("d")), CloudSyncServiceCategory.Recalculation);

            //
            // stop acc totals update service
            //
            accumulatedTotalsUpdateService.Stop(false);
            // The update service is stopped around clearing and recalculation, and the finally
            // restarts it whether or not those steps throw.
            try
            {

            //
            // remove all accumulated totals between dates
            //
            await _accumulatedTotalSyncManager.Value.ClearAccumulatedTotalsBetweenDates(startDate, endDate);

            //
            // force recalc
            //
            accTotalProvider.ForceRecalcBetweenDates(startDate, endDate);
            // The include-today flag combines the special setting with the server sync time from
            // GetIncludeTodayFlag.
            await accumulatedTotalsUpdateManager.UpdateAllTotals(db, GetIncludeTodayFlag(GlobalVars.SpecialSettings.IncludeCurrentDateAccumulatedTotalsUpdate, db), true);
            }
            finally
            {
            //
            // start acc totals update service
            //
            accumulatedTotalsUpdateService.Start();
            }

            // Reached only when every step succeeded; otherwise the exception propagates to the
            // caller after both finally blocks run.
            NotifyInformation(Localization.Language.Translate(45665, startDate.ToString("d"), endDate.ToString("d")), CloudSyncServiceCategory.Recalculation);
            }
            finally
            {
                _recalculating = false;
            }

            // True means the recalculation ran; false is returned only when another recalculation
            // was in progress.
            return true;
        }

        #endregion recalculation routines

        #region Entity routines

        //
        // Force entities sync for date interval
        //
        public async Task EntitiesForcedSync(DateTime startDate, DateTime endDate, List<Type> entityTypes)
        {
            // The cloned database is shared by the marking provider and the config provider.
            var db = Db.CurrentDatabase.Clone();
            var entitiesSyncProvider = new CloudEntitiesSyncProvider(db);

            // Stopping first cancels the periodic timers so they do not sync alongside the forced
            // run. If a later step throws, Start is not reached and the service stays stopped.
            Stop();

            //
            // get config providers for specified types and operation
            //
            var configProviders = entityTypes
                .Select(e => _entitiesSyncManager.Value.GetCloudTableConfigProvider(e)).ToList();

            // With an empty type list nothing is marked, the loop does nothing, and the service is
            // still restarted.
            if (configProviders.Any())
            {
                entitiesSyncProvider.MarkEntitiesForSyncBetweenDates(startDate, endDate, configProviders);
            }

            var configProvider = new ConfigProvider(db);
            var finiteConfig = new CloudSyncFiniteConfig();

            // Under a debugger, a freshly constructed CloudSyncFiniteConfig is saved first, so the
            // Get below reads those stored values back.
            if (System.Diagnostics.Debugger.IsAttached)
            {
                configProvider.Save(finiteConfig);
            }

            configProvider.Get(finiteConfig);

            // The full sync runs only when the loaded config reports Valid; marking has already
            // happened either way.
            if (finiteConfig.Valid)
            {
                // Providers are synced one after another, in the order of entityTypes.
                foreach (var provider in configProviders)
                    await _entitiesSyncManager.Value.FullEntitySyncAction(provider);
            }

            // Stop nulled the worker, so this creates a new one. Under a debugger, Worker_Init
            // then declines and no timers are created.
            Start();
        }

        #endregion Entity routines

        #region Worker Actions

        //
        // Initialize service
        //
        void Worker_Init(object sender, DoWorkEventArgs e)
        {
            // Under a debugger the result is false, and RetryInitilizeService also returns at
            // once, so no retry loop starts.
            if (System.Diagnostics.Debugger.IsAttached)
            {
                NotifyWarning("CloudSyncService not started because application is in debug mode", CloudSyncServiceCategory.Synchronization);
                e.Result = false;
                return;
            }

            // In offline mode the false result leads to a retry after five minutes.
            if (GlobalVars.IsOffline)
            {
                NotifyWarning("CloudSyncService not started because application is in offline mode", CloudSyncServiceCategory.Synchronization);
                e.Result = false;
                return;
            }

            // The listener is registered on the worker thread, before timers exist.
            RegisterEntitiesListener();

            e.Result = true;
        }

        //
        // Initialization complete
        //
        void Worker_InitCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Error is checked first because reading Result on RunWorkerCompletedEventArgs throws
            // when the work failed.
            if (e.Error == null && e.Result != null && ((bool)e.Result) == true)
            {
                IsSynchronizationActive = true;

                //
                // create timers for accumulated totals and entities synchroniztion
                //
                _timerToken = new CancellationTokenSource();

                // Values of zero or less fall back to 5 minutes: an ini value of 0 gives 5, and 10
                // gives 10.
                int accumSyncInterval = IniFile.CloudAccSyncInterval > 0 ? IniFile.CloudAccSyncInterval : 5;   //sync interval in minutes
                int entitiesSyncInterval = IniFile.CloudSyncInterval > 0 ? IniFile.CloudSyncInterval : 5;      //sync interval in minutes

                if (_timerAccumulatedValues == null)
                {
                    // The first tick comes after 240 seconds, then one every accumSyncInterval
                    // minutes; the token is the state that each callback checks.
                    _timerAccumulatedValues = new Timer(
                        new TimerCallback(TimerAccumulated_SyncAction), _timerToken.Token,
                        TimeSpan.FromSeconds(240),
                        TimeSpan.FromMinutes(accumSyncInterval));

                    // The initial next date matches the timer's first due time.
                    _nextAccumulatedTotalsSynchronization = DateTime.Now.AddSeconds(240);
                    NotifyImportant(Localization.Language.Translate(43559, accumSyncInterval.ToString()), CloudSyncServiceCategory.Synchronization);
                }

                if (_timerEntities == null)
                {
                    // The entities timer first fires after 120 seconds, before the accumulated
                    // totals timer's first tick.
                    _timerEntities = new Timer(
                        new TimerCallback(TimerEntities_SyncAction), _timerToken.Token,
                        TimeSpan.FromSeconds(120),
                        TimeSpan.FromMinutes(entitiesSyncInterval));

                    _nextEntitiesSynchronization = DateTime.Now.AddSeconds(120);
                    NotifyImportant(Localization.Language.Translate(43570, entitiesSyncInterval.ToString()), CloudSyncServiceCategory.Synchronization);
                }
            }
            else
            {
                // On failure the flag stays false, so the Update*SyncDates methods clear the next
                // dates instead of scheduling them.
                IsSynchronizationActive = false;
                RetryInitilizeService();
            }
        }

        //
        // Retry initialization on error
        //
        void RetryInitilizeService()
        {
            if (System.Diagnostics.Debugger.IsAttached)
                return;

            NotifyWarning(Localization.Language.Translate(43571), CloudSyncServiceCategory.Synchronization);
            // This blocks the thread that raised the completion event for five minutes before the
            // worker is rerun.
            System.Threading.Thread.Sleep(TimeSpan.FromMinutes(5));
            // A Stop during the wait nulls _worker, so no rerun happens and a warning is sent
            // instead.
            if (_worker != null)
            {
                // Rerunning repeats Worker_Init and the completion handler, so retries continue
                // every five minutes until initialization succeeds.
                _worker.RunWorkerAsync();
            }
            else
            {
                NotifyWarning(Localization.Language.Translate(43573), CloudSyncServiceCategory.Synchronization);
            }
        }

        //
        // accumulated totals sync action
        //
        void TimerAccumulated_SyncAction(object state)
        {
            // Stop cancels the token and disposes the timers, so a tick already under way when
            // Stop runs returns here. The field is left alone, since after a restart it holds
            // the new timer.
            if (((CancellationToken)state).IsCancellationRequested)
            {
                return;
            }

            if (IsSynchronizingAccumulatedTotals == false)
            {
                // Wait blocks this timer thread until the sync finishes. A tick that arrives
                // meanwhile runs on another pool thread, sees IsSynchronizing true and skips the
                // sync.
                _accumulatedTotalSyncManager.Value.SyncAction().Wait();
            }

            // The dates are updated even when this tick skipped the sync because one was already
            // running.
            UpdateAccumulatedTotalsSyncDates();
        }

        //
        // entities sync action
        //
        void TimerEntities_SyncAction(object state)
        {
            // This is the same cancellation check as in the accumulated totals callback, using the
            // shared token.
            if (((CancellationToken)state).IsCancellationRequested)
            {
                return;
            }

            if (IsSynchronizingEntities == false)
            {
                // This blocks the timer thread the same way as the accumulated totals sync.
                _entitiesSyncManager.Value.SyncAction().Wait();
            }

            UpdateEntitiesSyncDates();
        }

        #endregion Worker Actions

        #region other routines

        //
        // Update accumulated totals sync dates
        //
        void UpdateAccumulatedTotalsSyncDates()
        {
            if (IsSynchronizationActive)
            {
                _lastAccumulatedTotalsSynchronization = DateTime.Now;
                // The next date is now plus the configured interval in minutes, read directly from
                // IniFile.
                _nextAccumulatedTotalsSynchronization = DateTime.Now.AddMinutes(IniFile.CloudAccSyncInterval);
            }
            else
            {
                // When synchronization is inactive, for example after a manual sync following
                // Stop, only the next date is cleared and the last date keeps its old value.
                _nextAccumulatedTotalsSynchronization = DateTime.MinValue;
            }
        }

        //
        // Update entities sync dates
        //
        void UpdateEntitiesSyncDates()
        {
            if (IsSynchronizationActive)
            {
                _lastEntitiesSynchronization = DateTime.Now;
                _nextEntitiesSynchronization = DateTime.Now.AddMinutes(IniFile.CloudSyncInterval);
            }
            else
            {
                _nextEntitiesSynchronization = DateTime.MinValue;
            }
        }

        public bool GetIncludeTodayFlag(bool includeToday, DbUniversal database)
        {
            // Any failure while loading the config returns false, whatever includeToday says.
            var config = new TaltaNex();
            try
            {
                var configProvider = new ConfigProvider(database);
                configProvider.Get(config);
            }
            catch (Exception)
            {
                return false;
            }

            // Only a UTC-kind sync time is compared; any other kind, or MinValue, falls back to
            // includeToday.
            if (config.AccumulatedSyncTime.Kind == DateTimeKind.Utc)
            {
                if (config.AccumulatedSyncTime > DateTime.MinValue)
                {
                    var todayOnServer = config.AccumulatedSyncTime;
                    // Only the time of day is compared. With a server time of 02:00 UTC, at 03:15
                    // UTC this returns true even when includeToday is false, and at 01:30 UTC it
                    // returns includeToday.
                    return DateTime.UtcNow.TimeOfDay > todayOnServer.TimeOfDay || includeToday;
                }
            }

            return includeToday;
        }

        #endregion other routines
    }

    /// <summary>
    /// Immutable carrier for one notification: all three values are fixed by the constructor.
    /// </summary>
    public class CloudSyncServiceEventArgs : EventArgs
    {
        private readonly CloudSyncServiceNotificationKind _notificationKind;
        private readonly CloudSyncServiceCategory _category;
        private readonly string _description;

        public CloudSyncServiceEventArgs(
            CloudSyncServiceNotificationKind notificationKind,
            CloudSyncServiceCategory category,
            string description)
        {
            _notificationKind = notificationKind;
            _category = category;
            _description = description;
        }

        /// <summary>
        /// Notify stores the ToString of this value as the log row's EventType and the ToString of
        /// Category as its EventCategory.
        /// </summary>
        public CloudSyncServiceNotificationKind NotificationType { get { return _notificationKind; } }
        public CloudSyncServiceCategory Category { get { return _category; } }
        public string Description { get { return _description; } }
    }
}
