namespace RalnoRa.Entities
{
    /// <summary>
    /// A user's own screen preferences.
    /// </summary>
    public class UserPreferences
    {
        public bool AllowMultipleViews { get; set; }
        public bool ShowInfoMessages { get; set; }
    }
}
