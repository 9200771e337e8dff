using RalnoRa.Entities;

namespace RalnoRa.Utils
{
    /// <summary>
    /// The schedule the backup writers (BackupUtilCLR, DropboxBackupManager) create and save as
    /// JSON; GlobalVars.GlobalBackupSchedule holds it as its BackupScheduleBE.
    /// </summary>
    public class BackupSchedule : BackupScheduleBE
    {
    }
}
