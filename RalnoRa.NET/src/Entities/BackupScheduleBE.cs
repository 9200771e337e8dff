namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// When backups were made and restored, and when the next one is due.
    /// </summary>
    public class BackupScheduleBE
    {
        public List<DateTime> BackupList { get; set; }
        public List<DateTime> RestoreList { get; set; }
        public DateTime NextBackup { get; set; }
    }
}
