namespace RalnoRa.Entities.UpdatePack
{
    /// <summary>
    /// Products the update server knows, by the id it is asked about (the updater's /App=N).
    /// </summary>
    public enum XDProduct
    {
        XDWebAPI = 1
    }
}
