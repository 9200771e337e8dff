namespace RalnoRa.Framework
{
    /// <summary>
    /// Kind of widget; unlike WidgetID, it starts at 1.
    /// </summary>
    public enum WidgetTypeId
    {
        Chart = 1,
        Report = 2,
        DynamicChart = 3,
        DynamicReport = 4,
        Image = 5,
        Menu = 6,
        NewsFeed = 7,
        WebPage = 8,
        Store = 9,
        /// <summary>
        /// Kinds the dashboard library's widgets report; each takes a number of its own.
        /// </summary>
        DragChart = 10,
        GRID = 11,
        List = 12,
        Table = 13,
        TableView = 14,
        TableWidget = 15,
        SimpleTable = 16,
        ReportTable = 17,
        HTML = 18,
        IframeWidget = 19,
        Static = 20,
        TilesDashboard = 21,
    }
}
