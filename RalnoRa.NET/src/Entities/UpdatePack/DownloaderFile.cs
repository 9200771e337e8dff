namespace RalnoRa.Entities.UpdatePack
{
    /// <summary>
    /// A file of the update server's list of files newer than a pack: where it goes and where to download it.
    /// </summary>
    public class DownloaderFile
    {
        public string FileName { get; set; }

        public string Url { get; set; }
    }
}
