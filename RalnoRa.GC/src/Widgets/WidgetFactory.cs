/*
 * Base for factories that create widgets of one WidgetTypeId and build their default
 * configurations. The config-taking BuildWidget copies the palette and legend and value display
 * options from a chart config into the factory. It then calls the subclass's BuildWidget and
 * assigns the config last, so anything the widget does on assignment, such as resetting its timer,
 * runs after it is built. The default report and chart configs belong to the current user, refresh
 * every 1,800,000 ms and record the factory's type as an integer.
 */
using System;
using RalnoRa.Framework;
using RalnoRa.Entities;
using RalnoRa.GC.Reports.Model;

namespace RalnoRa.GC.Widgets
{
    public abstract class WidgetFactory: IWidgetFactory
    {        
        public abstract IWidget BuildWidget(int ChartPalette=0, bool isNew = false);
        private bool _showValues;
        /// <summary>
        /// The legend is shown by default, and values are hidden because _showValues starts false.
        /// </summary>
        private bool _showLegend=true;
        public WidgetFactory(WidgetTypeId type)
        {
            WidgetType = type;
            // Without an explicit key, the key is the enum member's name, e.g. WidgetTypeId.Report
            // gives "Report"; a value with no named member gives null.
            WidgetKeyId= Enum.GetName(typeof(WidgetTypeId), type);
        }

        public WidgetFactory(string keyId, WidgetTypeId type)
        {
            WidgetKeyId = keyId;
            WidgetType = type;
        }

        public virtual string Title { get { return null; } }

        public string WidgetKeyId
        {
            get;
            set;
        }

        public WidgetTypeId WidgetType
        {
            get;
            set;
        }

        public object Thumbnail
        {
            get;
            set;
        }

        public bool ShowLegend
        {
            get
            {
                return _showLegend;
            }
            set
            {
                _showLegend = value;
            }
        }

        public bool ShowValues
        {
            get
            {
                return _showValues;
            }
            set
            {
                _showValues = value;
            }
        }



        /// <summary>
        /// ShowLegend and ShowValues are stored on the factory itself, so they stay set for later
        /// builds. The palette argument is replaced only when the config is one of the two chart
        /// config types.
        /// </summary>
        public virtual IWidget BuildWidget(IConfigExtended config, int ChartPalette = 0, bool isNew = false)
        {
            if(config is ChartWidgetConfig)
            {
                ChartPalette = (config as ChartWidgetConfig).ChartPalette;
                ShowLegend = (config as ChartWidgetConfig).ShowLegend;
                ShowValues = (config as ChartWidgetConfig).ShowValues;
            }
            if (config is ChartWithParamWidgetConfig)
            {
                ChartPalette = (config as ChartWithParamWidgetConfig).ChartPalette;
                ShowLegend = (config as ChartWithParamWidgetConfig).ShowLegend;
                ShowValues = (config as ChartWithParamWidgetConfig).ShowValues;
            }
            var wdg = BuildWidget(ChartPalette, isNew);
            wdg.Configuration = config;
            return wdg;
        }
       

        public virtual IConfigExtended BuildDefaultReportConfig()
        {
            // Description is always the name of WidgetTypeId.Report, while the factory's own type
            // is stored in ReportType.
            return new ReportWidgetConfig
            {
                Id = Guid.NewGuid(),
                PermissionType = Utils.PermissionTypes.Self,
                UserId = SystemSettings.CurrentUser.Id,
                RefreshRate = 1800000,
                Description = Enum.GetName(typeof(WidgetTypeId), WidgetTypeId.Report),
                ReportType = (int)WidgetType
            };
        }

        public virtual IConfigExtended BuildDefaultChartConfig(int chartPalette)
        {
            return new ChartWidgetConfig
            {
                Id = Guid.NewGuid(),
                PermissionType = Utils.PermissionTypes.Self,
                UserId = SystemSettings.CurrentUser.Id,
                RefreshRate = 1800000,
                Description = Enum.GetName(typeof(WidgetTypeId), WidgetTypeId.Chart),
                ChartType = (int)WidgetType,
                ChartPalette = chartPalette
            };
        }
    }
}
