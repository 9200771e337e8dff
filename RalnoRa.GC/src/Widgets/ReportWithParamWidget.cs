/*
 * Timer-driven widget tied to ReportWithParamWidgetConfig. Each elapsed interval raises Refresh.
 * Setting Configuration rebuilds the timer from the config's refresh rate, where 0 means 1,800,000
 * ms. The generic subclass limits its Model to ReportBase types.
 */
using System;
using System.Timers;
using RalnoRa.Entities;
using RalnoRa.GC.Reports.Model;

namespace RalnoRa.GC.Widgets
{
    public class ReportWithParamWidget : Widget
    {
        System.Timers.Timer timer;
        ReportWithParamWidgetConfig _config;

        public int Palette { get; set; }

        public override object Content
        {
            get;
            set;
        }

        public ReportWithParamWidget(ReportWithParamWidgetConfig config)
        {
            if (config != null)
            {
                // The Configuration setter runs ResetTimer while timer is still null, so it does
                // nothing; the timer is then built from config.RefreshRate as given.
                Configuration = config;
                timer = new System.Timers.Timer();
                timer.Interval = config.RefreshRate;
                timer.Elapsed += timer_Elapsed;
                timer.Start();
            }
            else
            {
                // With no config, the 1,800,000 ms default is used and Configuration stays null.
                timer = new System.Timers.Timer();
                timer.Interval = 1800000;
                timer.Elapsed += timer_Elapsed;
                timer.Start();
            }
        }
      
        public void ResetTimer()
        {
            // Both checks matter: timer is null during construction, and Configuration is null
            // when no config was given or the assigned one was not a ReportWithParamWidgetConfig.
            if (timer != null && Configuration != null)
            {
                timer.Stop();
                timer = new System.Timers.Timer();
                var refreshRate = ((ReportWithParamWidgetConfig)Configuration).RefreshRate;
                if (refreshRate == 0) refreshRate = 1800000;
                timer.Interval = refreshRate;
                timer.Elapsed += timer_Elapsed;
                timer.Start();
            }
        }

        void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            OnRefresh(this, new EventArgs());
        }

        public void OnRefresh(object sender, EventArgs args)
        {
            if (Refresh != null)
                Refresh(sender, args);
        }

        public override object Thumbnail
        {
            get;
            set;
        }

        public override event EventHandler<EventArgs> Refresh;

        public override IConfigExtended Configuration
        {
            get
            {
                return _config;
            }
            set
            {

                // The as cast turns a config of another type into null instead of throwing;
                // ResetTimer then returns early, so the current timer keeps running unchanged.
                _config = value as ReportWithParamWidgetConfig;
                ResetTimer();
            }
        }
    }

    public class ReportWithParamWidget<T> : ReportWithParamWidget
        where T : ReportBase
    {
        public T Model { get; set; }

        public ReportWithParamWidget(ReportWithParamWidgetConfig config) : base(config)
        {
        }
    }
}
