namespace RalnoRa.Utils
{
    /// <summary>
    /// The layout a view opens with when the user has saved none (GlobalVars.GlobalDefaultViewSettings,
    /// by view id).
    /// </summary>
    public class DefaultViewConfig
    {
        public string ViewId { get; set; }

        /// <summary>
        /// The serialized layout of the view's panels and grids.
        /// </summary>
        public string LayoutSettings { get; set; }
    }

    /// <summary>
    /// How a view is first shown in the session (GlobalVars.GlobalInitialViewSettings, by view
    /// id): its window type and the filter it starts with.
    /// </summary>
    public class InitialViewConfig
    {
        public string ViewId { get; set; }

        public WindowTypes WindowType { get; set; }

        public string InitialFilter { get; set; }
    }
}
