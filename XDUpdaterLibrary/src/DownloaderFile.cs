namespace XDUpdaterLibrary
{
    /// <summary>
    /// A file of the update server's list of files newer than a version: its path under the base path, where to
    /// download it, and the MD5 (lower-case hex) it must have when the server gives one.
    /// </summary>
    public class DownloaderFile
    {
        public string FileName { get; set; }

        public string Url { get; set; }

        public string CheckSum { get; set; }
    }
}
