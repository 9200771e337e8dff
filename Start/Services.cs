using System;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using RalnoRa.Data;
using RalnoRa.Plugins.Manager;
using RalnoRa.Utils;

namespace RalnoRa.Start
{
    public static partial class Program
    {
        /// <summary>
        /// The lists the documents and reports read, filled once the terminal is known.
        /// </summary>
        private static void LoadLists()
        {
            GlobalVars.LoadListCustomers();
            GlobalVars.LoadListItems();
            GlobalVars.LoadListPaymentModes();
            GlobalVars.LoadListEmployees();
            // No login screen: the start works as the first user (Admin) of the database.
            GlobalVars.GlobalEmployeeNumber = 1;
            GlobalVars.LoadListBusinessAccount();
            GlobalVars.LoadListAccountHeading();
            GlobalVars.LoadListAccountCategories();
            GlobalVars.LoadListItemGroups();
            GlobalVars.LoadListDocumentTypes2();
            GlobalVars.LoadBatchTypes();
            GlobalVars.LoadSerialNumberTypes();
            GlobalVars.LoadItemAttributes();
            GlobalVars.GlobalListItemBarcodeBE = new ItemBarcodeProvider().GetAll();
            GlobalVars.GlobalListTerminals = new TerminalProvider().GetAll();
            GlobalVars.LoadListPrinters();
            GlobalVars.LoadDictDok();
        }

        /// <summary>
        /// What the main window registered before it showed itself: the plug-ins of plugins/ (and
        /// the program's own exports) through MEF, the reports, the dashboard widgets and the
        /// dashboard service, and the background services that the settings turn on.
        /// </summary>
        private static void Register()
        {
            var catalog = new AggregateCatalog(new AssemblyCatalog(typeof(GlobalVars).Assembly));
            // Only the plug-ins that PluginManager has on (a file it does not list yet is on), from
            // the plugins folder it lists.
            if (Directory.Exists("plugins"))
                foreach (var plugin in new RalnoRa.Plugins.PluginManager().GetAllMergedPlugins().FindAll(p => p.Value))
                    catalog.Catalogs.Add(new DirectoryCatalog(Path.GetFullPath("plugins"), plugin.Key));
            var container = new CompositionContainer(catalog);
            DocumentExtensionManager.DocumentPlugins = container.GetExports<RalnoRa.Plugins.IDocumentExtensions>();
            DocumentExtensionManager.DetailPlugins = container.GetExports<RalnoRa.Plugins.IDetailValueChange>();
            DocumentExtensionManager.EntityPlugins = container.GetExports<RalnoRa.Plugins.IEntityExtensions>();
            DocumentExtensionManager.DocumentConversionPlugins = container.GetExports<RalnoRa.Plugins.IDocumentConverterExtensions>();
            DocumentExtensionManager.DocumentImporters = container.GetExports<RalnoRa.Business.Document.IDocumentImporter>();
            SimpleViewExtensionManager.PluginList = container.GetExports<RalnoRa.Plugins.ISimpleViewExtensions>();
            PainelViewExtensionManager.PainelView = container.GetExports<RalnoRa.Plugins.IPainelViewExtension>();
            CovenantAgreementExtensionsManager.PluginList = container.GetExports<RalnoRa.Plugins.ICovenantAgreementExtensions>();
            RalnoRa.GC.Reports.ReportExtensions.ReportPlugins = container.GetExports<RalnoRa.GC.Reports.IReportMenu>();
            RalnoRa.Data.Providers.ScheduledTaskProvider.SetTaskSchedulers(container.GetExports<RalnoRa.Extendable_Interfaces.ITaskScheduler>());
            foreach (var brand in container.GetExportedValues<RalnoRa.Extendable_Interfaces.IBranding>())
                Branding.CurrentBrand = brand;
            // The online shop plug-ins; the first is the current shop, whose orders sync on its timer.
            RalnoRa.Entities.OnlineShop.AllShops = new System.Collections.Generic.List<Lazy<RalnoRa.Plugins.IOnlineShopClient>>(container.GetExports<RalnoRa.Plugins.IOnlineShopClient>());
            RalnoRa.Entities.OnlineShop.Current = RalnoRa.Entities.OnlineShop.AllShops.Count > 0 ? RalnoRa.Entities.OnlineShop.AllShops[0].Value : null;
            RalnoRa.Entities.OnlineShop.StartSync();

            RalnoRa.GC.Reports.Utils.ReportManager.AddReportAssembly(typeof(RalnoRa.GC.Reports.Model.ReportBase).Assembly);
            RalnoRa.GC.Reports.Utils.ReportManager.AddReportAssembly(typeof(RalnoRa.GC.Widgets.WidgetServices).Assembly);
            RalnoRa.GC.Reports.Utils.ReportGlobalVars.AddTypeBuilder();
            RalnoRa.GC.Reports.Utils.ReportGlobalVars.LoadParametersConfig();
            ExportDelegates.GetDynamicReports = RalnoRa.GC.Reports.Data.DynamicReportDelegateProvider.GetDynamicReports;
            ExportDelegates.GetDynamicCharts = RalnoRa.GC.Reports.Data.DynamicReportDelegateProvider.GetDyamicCharts;
            ExportDelegates.GetDynamicReport = RalnoRa.GC.Reports.Data.DynamicReportDelegateProvider.GetDynamicReport;
            ExportDelegates.GetDynamicChart = RalnoRa.GC.Reports.Data.DynamicReportDelegateProvider.GetDynamicChart;
            ExportDelegates.GetReportReference = RalnoRa.GC.Reports.Data.DynamicReportDelegateProvider.GetReportReference;

            RalnoRa.GC.Widgets.WidgetServices.Register();
            RalnoRa.GC.Widgets.CloudDashboardService.RegisterCloudWidgets();
            RalnoRa.Framework.Services.CloudDashboardService.Register("ICloudDashboardService", new RalnoRa.GC.Widgets.CloudDashboardService());

            // A request to close (after work that needs the program restarted) ends the start.
            Shutdown.ShutDownRequest += (sender, e) =>
            {
                Console.WriteLine("Shutdown requested: " + e.Message);
                StopServices();
                Environment.Exit(0);
            };

            // With a cloud account set, the program opens the WebSocket over which the cloud dashboard
            // asks for its dashboards and widgets (server: the CloudServerUri setting).
            var cloudAccount = new RalnoRa.Entities.TaltaNex();
            if (new ConfigProvider().Get(cloudAccount) && !string.IsNullOrEmpty(cloudAccount.Account))
            {
                _cloud = new RalnoRa.Utils.CloudSync.CloudWebSocketRequestManager();
                Console.WriteLine("Cloud: " + (_cloud.Connect().Result ? "connected" : "not connected, retrying"));
                // The tables and the accumulated totals are sent to the cloud on their timers; the
                // days that documents changed are recalculated first.
                RalnoRa.CloudSync.CloudSyncService.Instance.Start();
                new RalnoRa.CloudSync.BulkUpdateService().Start();
            }

            // With a Dropbox account connected, the backup is made when it is due and timed for the next one;
            // with no screen to ask, a backup that asks for confirmation is confirmed.
            RalnoRa.Business.DropboxBackupManager.CheckAndBackupToDropbox(() => true);

            // With the loyalty service set up, the movements it missed are sent again on a timer.
            var qero = new RalnoRa.Entities.QeroSettings();
            if (new ConfigProvider().Get(qero))
            {
                GlobalVars.GlobalQeroSettings = qero;
                _qeroContingency = new RalnoRa.Business.QeroContingencyService();
                _qeroContingency.Start();
            }

            // The stored tasks (price and tax updates on their dates) run on the task manager's timer;
            // the screen that ran each due task is missing, so it is run here.
            GlobalVars.ShowAppTaskExecuteDialogRequest -= RunAppTask;
            GlobalVars.ShowAppTaskExecuteDialogRequest += RunAppTask;
            _appTasks = new AppTaskManager { Tasks = new AppTaskProvider().GetAll().FindAll(t => t != null) };
            _appTasks.Start();

            // The stored scheduled tasks (backup, SAF-T) run when their schedule is due.
            _scheduledTasks = new RalnoRa.Business.TaskSchedulerService();
            _scheduledTasks.Start();

            // This install's Web API address is published to the registry, for the licence's account only.
            RalnoRa.HostUpdater.HostUpdaterEngine.Initialize();

            // The totals the cloud dashboard reads are kept up to date as documents are saved.
            RalnoRa.Framework.DataOperationsManager.Register(new AccumulatedTotalSalesDocumentOperationListener());
            RalnoRa.Framework.DataOperationsManager.Register(new AccumulatedTotalDocumentHeaderBEOperationListener());

            // Terminals of one shop talk over the network, unless they sync through the database.
            if (GlobalVars.GlobalXConfigBE.OtherConfigurations.SyncType != (int)SyncType.Database)
            {
                _dataSync = new DataSyncService(new RalnoRa.Business.IPSyncServer());
                _dataSync.Start();
            }
        }

        private static void RunAppTask(object sender, AppTaskExecuteEventArgs e)
        {
            try { e.AppTask.Execute(null); }
            catch (Exception ex) { e.Error = ex; }
        }

        private static DataSyncService _dataSync;
        private static RalnoRa.Business.QeroContingencyService _qeroContingency;
        private static AppTaskManager _appTasks;
        private static RalnoRa.Business.TaskSchedulerService _scheduledTasks;
        private static RalnoRa.Utils.CloudSync.CloudWebSocketRequestManager _cloud;

        private static void StopServices()
        {
            if (_cloud != null)
            {
                // Disconnect stops the reconnecting too; it cancels the socket before closing it, so
                // the close can find the socket aborted.
                try { _cloud.Disconnect().Wait(); } catch (Exception ex) { Log.Write(ex); }
                RalnoRa.CloudSync.CloudSyncService.Instance.Stop();
                new RalnoRa.CloudSync.BulkUpdateService().Stop(false);
            }
            if (_dataSync != null)
                _dataSync.Stop();
            if (_qeroContingency != null)
                _qeroContingency.Stop();
            if (_appTasks != null)
                _appTasks.Stop();
            if (_scheduledTasks != null)
                _scheduledTasks.Stop();
        }
    }
}
