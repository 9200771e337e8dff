/*
 * Widget that raises its Refresh event on a repeating timer. The interval defaults to 1,800,000 ms
 * (30 minutes) when there is no config or its rate is zero. Assigning Configuration replaces the
 * timer with one built from the new rate. The generic subclass only adds a typed Model.
 */
using System;
using System.Timers;
using RalnoRa.Entities;
using RalnoRa.GC.Reports.Model;

namespace RalnoRa.GC.Widgets
{
    public class ReportWidget : Widget
    {
        /// <summary>
        /// No synchronizing object is set, so Elapsed, and therefore Refresh handlers, run on a
        /// thread-pool thread.
        /// </summary>
        System.Timers.Timer timer;
        ReportWidgetConfig _config;
        public ReportWidget()
        {
            timer = new System.Timers.Timer();
            timer.Interval = 1800000;
            timer.Elapsed += timer_Elapsed;
            timer.Start();
        }

        public ReportWidget(ReportWidgetConfig config)
        {
            // The Configuration setter calls ResetTimer, but timer is still null here, so that
            // call does nothing and the timer is built just below.
            Configuration = config;
            timer = new System.Timers.Timer();
            timer.Interval = config.RefreshRate == 0 ? 1800000 : config.RefreshRate;
            timer.Elapsed += timer_Elapsed;
            timer.Start();
        }

        public override IConfigExtended Configuration
        {
            get
            {
                return _config;
            }
            set
            {

                // Direct cast: a config of another type throws InvalidCastException. A null config
                // passes the cast, but once a timer exists, ResetTimer throws when it reads
                // RefreshRate.
                _config = (ReportWidgetConfig)value;
                ResetTimer();
            }
        }

        public override object Content
        {
            get;
            set;
        }

        public void ResetTimer()
        {
            if (timer != null)
            {
                // Stopping the old timer first keeps it from raising Refresh alongside the new
                // one.
                timer.Stop();
                timer = new System.Timers.Timer();
                var refreshRate = ((ReportWidgetConfig)Configuration).RefreshRate;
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
    }


    public class ReportWidget<T> : ReportWidget
    {
        public T Model { get; set; }
        public ReportWidget(ReportWidgetConfig config) : base(config)
        {
        }

        public ReportWidget() : base() { }
    }

    public class ReportWidgetException : Exception
    {
        public ReportWidgetException(string message) : base(message)
        {
        }
    }
}
