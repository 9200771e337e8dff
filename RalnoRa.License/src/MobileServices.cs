namespace RalnoRa.License
{
    /// <summary>
    /// The error numbers a handheld gets back as ERRORID. GeneralSyncError is the number the
    /// action sync already sends for a failure (1100); Unauthorized follows it.
    /// </summary>
    public enum MobileServices
    {
        GeneralSyncError = 1100,
        Unauthorized = 1101,
    }
}
