namespace RalnoRa.Business
{
    /// <summary>
    /// What an entry of an FTP listing is.
    /// </summary>
    public enum FTPObjectType
    {
        File,
        Directory
    }
}
