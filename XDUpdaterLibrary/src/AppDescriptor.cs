namespace XDUpdaterLibrary
{
    /// <summary>
    /// The apps the updater knows by the number given in /App=N; the number is also the product id the update
    /// server is asked about.
    /// </summary>
    public enum AppDescriptor
    {
        XDWebAPI = 1,
        RalnoRa = 2
    }
}
