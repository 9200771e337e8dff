/*
 * Stores a dashboard's settings: a map from panel GUIDs to ints, a chart palette number, the
 * dashboard GUID, a name and an untyped thumbnail.
 */
using System;
using System.Collections.Generic;

namespace RalnoRa.Entities

{
    public class DashboardPreferences
    {
        /// <summary>
        /// Starts empty, but the PanelGuids setter can replace it with any dictionary, including
        /// null.
        /// </summary>
        private Dictionary<Guid, int> _panelList = new Dictionary<Guid, int>();

        public Dictionary<Guid, int> PanelGuids
        {
            get { return _panelList; }
            set { _panelList = value; }
        }


        public int ChartPalette { get; set; }

        private Guid _dashboardId = Guid.Empty;
        public Guid DashboardId
        {
            get { return _dashboardId; }
            set { _dashboardId = value; }
        }

        public string Name
        {
            get;
            set;
        }

        public object Thumbnail
        {
            get;
            set;
        }

    }
}
