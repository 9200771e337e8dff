namespace RalnoRa.Entities
{
    /// <summary>
    /// The backup schedule under the name the backup code creates it by; GlobalVars keeps it as
    /// BackupScheduleBE.
    /// </summary>
    public class BackupSchedule : BackupScheduleBE
    {
    }
}
