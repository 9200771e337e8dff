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
    }
}
