namespace RalnoRa.Utils
{
    /// <summary>
    /// How a view is shown: in the main window's document area, as its own window, or as a
    /// modal dialog.
    /// </summary>
    public enum WindowTypes
    {
        Document = 0,
        Window = 1,
        Dialog = 2,
    }
}
