using System;
using RalnoRa.Entities;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.Business
{
    /// <summary>
    /// Scheduled backup: writes the database backup archive to the directory of its settings.
    /// </summary>
    public class AutomaticBackup : ScheduledTask
    {
        private readonly BackupTaskSettings _backupSettings;

        public AutomaticBackup(IConfig settings) : base(settings)
        {
            _backupSettings = (BackupTaskSettings)settings;
        }

        public override Guid TaskSchedulerId => TaskSchedulerBackup.SchedulerId;

        /// <summary>
        /// Succeeds when the archive was written; BackupUtilCLR gives no file name otherwise.
        /// </summary>
        public override FunctionResponse Execute()
        {
            var response = new FunctionResponse(true);
            var zipFileName = new BackupUtilCLR().StartBackupInForeground(_backupSettings.Path);
            if (string.IsNullOrEmpty(zipFileName))
            {
                response.AppendError(Language.Translate(10103) + ": " + _backupSettings.Path);
            }

            return response;
        }

        public override ScheduledTask Clone()
        {
            // Settings are copied so the clone does not share them with this task.
            var newTask = new AutomaticBackup(new BackupTaskSettings { Path = _backupSettings.Path });
            newTask.CopyFrom(this);
            return newTask;
        }
    }
}
