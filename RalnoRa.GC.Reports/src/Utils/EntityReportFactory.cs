/*
 * Registers report requests, builds each report's view model and parameters, passes the result to
 * a view-creating delegate, and keeps the owning view model's saved report settings in step.
 * Classic and pivot reports are registered by model type under a fresh guid in ReportTypesGuid.
 * Dynamic reports are registered by their existing guid in DynamicReports. GenerateReport either
 * goes through CreateReport, which resolves the guid back to a view model, or only records the
 * creation mode through SaveReport. The ReportSettings.EntityReports list is shared by SaveReport,
 * which inserts or updates entries, and RemoveReport, which deletes them and is handed to every
 * view as a delegate.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using RalnoRa.Entities;
using System.Linq;
using RalnoRa.GC.Reports.Data;

namespace RalnoRa.GC.Reports.Utils
{
    public class EntityReportFactory
    {
        /// <summary>
        /// Supplied from outside. CreateReport calls it without a null check for every report built
        /// in NewView mode, so it must be assigned before the first such report.
        /// </summary>
        public static CreateReportViewDelegate CreateReportView = null;
        /// <summary>
        /// Bound to RemoveReport in the constructor and passed to every view through
        /// ReportGeneratorArguments, so the receiver can drop the report's settings entry.
        /// </summary>
        public RemoveReportDelegate _removeReport;
        private object _reportContainer;
        private ViewModelBase _viewModelBase;
        /// <summary>
        /// Builds a view model from a report model type and a guid; CreateReport treats the
        /// BaseModel of its result as a ReportBase.
        /// </summary>
        private GetViewModelFromReport CreateViewModel;
        /// <summary>
        /// Guids registered by the string overload of GenerateReport; CreateReport consults this
        /// set only when the guid is not in ReportTypesGuid.
        /// </summary>
        public HashSet<string> DynamicReports = new HashSet<string>();
        /// <summary>
        /// Maps each guid made by the Type overload of GenerateReport to its report model type.
        /// RemoveReport and SaveReport use the type, not the guid, to find settings entries.
        /// </summary>
        public Dictionary<string, Type> ReportTypesGuid = new Dictionary<string, Type>();

        public EntityReportFactory(ViewModelBase viewModelBase, GetViewModelFromReport getViewModel, object container)
        {
            _reportContainer = container;
            _viewModelBase = viewModelBase;
            CreateViewModel = getViewModel;
            _removeReport = new RemoveReportDelegate(RemoveReport);
        }

        public Object ReportContainer
        {
            get { return _reportContainer; }
            set { _reportContainer = value; }
        }

        public ViewModelBase ViewModelBase
        {
            get { return _viewModelBase;}
            set { _viewModelBase = value;}
        }


        /// <summary>
        /// The guid decides the view model type. A registered model type wins; otherwise a dynamic
        /// guid gives DynamicReportData for DynamicData and DynamicChart for DynamicChart. Any
        /// other combination, for example a dynamic guid with GCReportType.Classic, leaves the view
        /// model null and ends in the error branch.
        /// </summary>
        private  void CreateReport(ViewModelBase ParentViewModel, string guid, GCReportType gcReportType)
        {

            ViewModelBase reportViewModel = null;
            if (ReportTypesGuid.ContainsKey(guid))
            {
                reportViewModel = CreateViewModel(ReportTypesGuid[guid], guid);
            }
            else if(DynamicReports.Contains(guid))
            {
                if(gcReportType == GCReportType.DynamicData)
                {
                    reportViewModel = CreateViewModel(typeof(DynamicReportData), guid);
                }
                else if(gcReportType == GCReportType.DynamicChart)
                {
                    reportViewModel = CreateViewModel(typeof(DynamicChart), guid);
                }
            } 

            if (reportViewModel!=null)
            {
                ReportBase report = reportViewModel.BaseModel as ReportBase;
                ReportParameterFactory ReportParamFactory = new ReportParameterFactory(report, _viewModelBase);
       
                // Each created report adds its own handler, so a RefreshReport raised on the
                // owning view model reaches every report built by this factory.
                _viewModelBase.RefreshReport += new EventHandler(report.RefreshRequest);
                ReportGeneratorArguments reportGeneratorArg = null;

                // Linking follows the parent's cache flag; a parent that is not an
                // ICachedViewModel is linked as uncached.
                if (ParentViewModel != null)
                {
                    bool cached = false;
                    if (ParentViewModel is ICachedViewModel)
                        cached = (ParentViewModel as ICachedViewModel).Cached;
                    ParentViewModel.LinkTo(reportViewModel, cached);
                }

                // Declared parameters are built from the report itself. Otherwise dynamic
                // parameters come from field lists: a DynamicReport uses its own data, and a chart
                // uses the stored dynamic data record.
                if (report.HasParameters())
                {
                    ReportParamFactory.CreateParameters();
                }
                else
                {
                    if(reportViewModel.BaseModel is DynamicReport)
                    {
                        DynamicReport dr = reportViewModel.BaseModel as DynamicReport;
                        ReportParamFactory.CreateDynamicParameters(dr.Data.Fields);
                    }
                    else if(reportViewModel.BaseModel is DynamicChart)
                    {
                        ChartReport chr = reportViewModel.BaseModel as ChartReport;
                        if(chr!=null)
                        {
                            // The chart's fields come from the dynamic data record loaded by the
                            // chart's DynamicReportGuid.
                            DynamicReportProvider<DynamicReportData> DynamicReportDataProv = new DynamicReportProvider<DynamicReportData>();
                            DynamicReportData data = DynamicReportDataProv.Get(chr.DynamicReportGuid);
                            ReportParamFactory.CreateDynamicParameters(data.Fields);
                        }
                        
                    }
                    else
                    ReportParamFactory.CreateDynamicParameters();
                }

                // ReportId carries the report's runtime class name, while the name and caption
                // come from the report's Name and Description.
                reportGeneratorArg = new ReportGeneratorArguments()
                {
                    ReportGuid = guid,
                    ReportType = gcReportType,
                    Container = _reportContainer,
                    ReportName = report.Name,
                    RemoveReport = _removeReport,
                    ReportViewModel = reportViewModel,
                    ParentViewModel = ParentViewModel,
                    ReportCaption = report.Description,
                    ReportId = report.GetType().Name
                };
                CreateReportView(reportGeneratorArg);
                // The view is created before the settings entry is written. The entry is saved
                // with NewView because only NewView requests reach this method.
                SaveReport(guid, gcReportType, ReportCreationMode.NewView);

                // Reports that do not generate themselves get one refresh, after their parameters,
                // view and settings entry exist.
                if (!report.AutoGenerate)
                {
                    report.Refresh();
                }
            }
            else
            {
                // With a debugger attached the failure throws; otherwise the user sees a
                // translated error message and the failure is logged.
                if (System.Diagnostics.Debugger.IsAttached)
                    throw new ArgumentNullException("reportViewModel is null. Check ReportsViewModelMapping");

                MessageDispatcher.ViewMessage(ViewMessageImage.Error, Language.Translate(34690), Language.Translate(34691));
                Log.Write("Failed to Create Report. ReportViewModel is null. Check ReportsViewModelMapping");
            }
        }

        /// <summary>
        /// Every call registers the model type under a newly generated guid, so two calls for the
        /// same type give two guids that both resolve to that type. In any mode other than NewView
        /// no view is built and only the settings entry is written.
        /// </summary>
        public void GenerateReport(ViewModelBase ParentViewModel, Type reportModelType, GCReportType gcReportType, ReportCreationMode mode = ReportCreationMode.NewView)
        {
            Guid guid = Guid.NewGuid();
            if(!ReportTypesGuid.ContainsKey(guid.ToString()))
            {
                ReportTypesGuid.Add(guid.ToString(), reportModelType);
            } 
            else
            {
                ReportTypesGuid[guid.ToString()] = reportModelType;
            }

            if(mode == ReportCreationMode.NewView)
                CreateReport(ParentViewModel, guid.ToString(), gcReportType);
            else
            {
                SaveReport(guid.ToString(), gcReportType, mode);
            }
            
        }

        /// <summary>
        /// Dynamic reports keep the guid they are given, and registering it again leaves the set
        /// unchanged. The gcReportType must be DynamicData or DynamicChart for CreateReport to find
        /// a view model.
        /// </summary>
        public void GenerateReport(ViewModelBase ParentViewModel, string guid, GCReportType gcReportType, ReportCreationMode mode = ReportCreationMode.NewView)
        {
            if (!DynamicReports.Contains(guid))
            {
                DynamicReports.Add(guid);
            }

            if (mode == ReportCreationMode.NewView)
                CreateReport(ParentViewModel, guid, gcReportType);
            else
                SaveReport(guid, gcReportType, mode);
        }

        /// <summary>
        /// Classic and pivot entries are removed by model type, so every settings entry of that
        /// type goes, even one saved through another guid; an unregistered guid removes nothing.
        /// Dynamic entries are removed by guid, and other report types are ignored. The guid itself
        /// stays in ReportTypesGuid or DynamicReports.
        /// </summary>
        private void RemoveReport(string guid, GCReportType reportType)
        {
            switch(reportType)
            {
                case GCReportType.Classic:
                case GCReportType.Pivot:
                    if (ReportTypesGuid.ContainsKey(guid))
                    {
                        Type type = ReportTypesGuid[guid];
                        _viewModelBase.ReportSettings.EntityReports.RemoveAll(x => (x.ReportType != null) && x.ReportType.Equals(type));
                    }
                    break;
                case GCReportType.DynamicData:
                case GCReportType.DynamicChart:
                    _viewModelBase.ReportSettings.EntityReports.RemoveAll(x => (string.Equals(x.ReportGuid, guid)));
                    break;
                default:
                    break;

            }
                
        }

        /// <summary>
        /// Inserts or updates the settings entry for one report with the given creation mode.
        /// Classic and pivot entries are matched by model type: generating the same type twice
        /// yields two guids, but the second call finds the first entry and only changes its
        /// CreationMode. An unregistered classic guid writes nothing.
        /// </summary>
        private void SaveReport(string guid, GCReportType reportType, ReportCreationMode mode)
        {
            switch (reportType)
            {
                case GCReportType.Classic:
                case GCReportType.Pivot:
                    if (ReportTypesGuid.ContainsKey(guid))
                    {
                        Type type = ReportTypesGuid[guid];
                        EntityReport repDetail = _viewModelBase.ReportSettings.EntityReports.FirstOrDefault(x => (x.ReportType != null) && x.ReportType.Equals(type));
                        if (repDetail != null)
                        {
                            repDetail.CreationMode = mode;
                        }
                        else
                        {
                            repDetail = new EntityReport()
                            {
                                ReportType = type,
                                GCReportType = reportType,
                                CreationMode = mode
                            };
                            _viewModelBase.ReportSettings.EntityReports.Add(repDetail);
                        }
                    }
                    break;
                case GCReportType.DynamicData:
                case GCReportType.DynamicChart:
                    // This compares ReportGuid for every entry, so a settings entry with a
                    // null ReportGuid here never matches.
                    EntityReport repDetailgu = _viewModelBase.ReportSettings.EntityReports.FirstOrDefault(x => (string.Equals(x.ReportGuid, guid)));
                    if (repDetailgu != null)
                    {
                        repDetailgu.CreationMode = mode;
                    }
                    else
                    {
                        repDetailgu = new EntityReport()
                        {
                            ReportGuid = guid,
                            GCReportType = reportType,
                            CreationMode = mode
                        };
                        _viewModelBase.ReportSettings.EntityReports.Add(repDetailgu);
                    }
                    break;
                default:
                    break;

            }

        }

    }

    /// <summary>
    /// Carries everything CreateReportView needs to build and host a report view, including the
    /// delegate that removes the report's settings entry.
    /// </summary>
    public class ReportGeneratorArguments
    {
        private string _reportGuid;
        private object _container;
        private string _reportName;
        private string _reportCaption;
        private GCReportType _reportType;
        private ViewModelBase _reportViewModel;
        private ViewModelBase _parentViewModel;
        private RemoveReportDelegate _removeReport;
        private string _reportId;

        public string ReportGuid
        {
            get { return _reportGuid; }
            set { _reportGuid = value; }
        }


        public object Container
        {
            get { return _container; }
            set { _container = value; }
        }

        public string ReportName
        {
            get { return _reportName; }
            set { _reportName = value; }
        }

        public string ReportCaption
        {
            get { return _reportCaption; }
            set { _reportCaption = value; }
        }

        public GCReportType ReportType
        {
            get { return _reportType; }
            set { _reportType = value; }
        }

        public ViewModelBase ReportViewModel
        {
            get { return _reportViewModel; }
            set{ _reportViewModel = value; }
        }

        public ViewModelBase ParentViewModel
        {
            get { return _parentViewModel; }
            set { _parentViewModel = value; }
        }

        public RemoveReportDelegate RemoveReport
        {
            get { return _removeReport; }
            set { _removeReport = value; }
        }

        public string ReportId
        {
            get { return _reportId; }
            set { _reportId = value; }
        }
    }


}
