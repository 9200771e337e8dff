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
        GRID = 10,
        ReportTable = 11,
        HTML = 12,
        DragChart = 13,
        TilesDashboard = 14,
        TableWidget = 15,
        TableView = 16,
        Table = 17,
        Static = 18,
        SimpleTable = 19,
        List = 20,
        IframeWidget = 21,
    }
}
