/*
 * Registers the backup task type with the scheduler: a fixed id, a translated name and
 * description, and a single required directory field tied to _directoryPathId.
 * CreateSettings(items) reads that field into BackupTaskSettings; it shows a warning and returns
 * null when the path is empty or a drive root. CreateSettings(task) rebuilds the field with a
 * task's saved path, and CreateTask wraps the settings in AutomaticBackup. No custom configuration
 * dialog is offered.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RalnoRa.Extendable_Interfaces;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.Business
{
    public class TaskSchedulerBackup : ITaskScheduler
    {
        public static Guid SchedulerId { get; } = new Guid("95C68BB8-107F-4E1E-9006-FFC3A5F775EA");

        /// <summary>
        /// Links the directory field built in GetSettingItem and CreateSettings(task) to its
        /// handler in CreateSettings(items).
        /// </summary>
        private readonly Guid _directoryPathId = new Guid("8D81D2F4-E7D8-4F71-94DE-0670A3BCC4B4");

        public Guid Id => SchedulerId;

        public string TaskName => Language.Translate(10103);

        public string TaskDescription => Language.Translate(46275);

        public bool SupportsCustomConfig => false;

        /// <summary>
        /// A new list is built on each read.
        /// </summary>
        public List<BaseRequestItem> Settings => GetSettingItem();

        public bool CanBeLoaded()
        {
            return true;
        }

        public IConfig CreateSettings()
        {
            return new BackupTaskSettings();
        }

        public IConfig CreateSettings(List<BaseRequestItem> baseRequestItems)
        {
            var BackupSettings = new BackupTaskSettings();
            var actions = new Dictionary<Guid, Action<BaseRequestItem>>
                          {
                              {
                                  _directoryPathId, item =>
                                                    {
                                                        BackupSettings.Path = (item as RequestItem<string>).Value;
                                                    }
                              }
                          };

            // Items whose Id has no handler are skipped; if two carry the directory Id, the later
            // one wins.
            foreach (var baseRequestItem in baseRequestItems.Where(item => actions.ContainsKey(item.Id)))
            {
                actions[baseRequestItem.Id].Invoke(baseRequestItem);
            }

            if (string.IsNullOrEmpty(BackupSettings.Path))
            {
                MessageDispatcher.ViewMessage(ViewMessageImage.Warning, Language.Translate(38168), Language.Translate(41073));
                return null;
            }

            // GetFullPath resolves a relative path against the current directory. Example: C:\
            // equals its own root and is rejected, while C:\Backups has parent C:\ and is
            // accepted.
            var fullPath = Path.GetFullPath(BackupSettings.Path);
            var directory = new DirectoryInfo(fullPath);
            if (Path.GetPathRoot(fullPath) == fullPath  || directory.Parent == null)
            {
                MessageDispatcher.ViewMessage(ViewMessageImage.Warning, Language.Translate(38168), Language.Translate(46738));
                return null;
            }

            return BackupSettings;
        }

        public List<BaseRequestItem> CreateSettings(ScheduledTask task)
        {
            // A task with other settings or none yields an empty list, so no field is shown.
            BackupTaskSettings settings = task.Settings as BackupTaskSettings;
            if (settings is null)
            {
                return new List<BaseRequestItem>();
            }

            return new List<BaseRequestItem>
                   {
                       new RequestItem<string>(Language.Translate(41104), settings.Path)
                       {
                           Id = _directoryPathId,
                           CaptionPosition = LabelPosition.Left,
                           Template = ItemTemplate.DirectoryChooserCombo,
                           ItemSize = DataRequestItemHeight.Normal,
                           IsRequired = true
                       }
                   };
        }

        public ScheduledTask CreateTask(IConfig settings)
        {
            return new AutomaticBackup(settings);
        }

        public FunctionResponse<IConfig> ShowConfig()
        {
            // Null, consistent with SupportsCustomConfig being false.
            return null;
        }

        private List<BaseRequestItem> GetSettingItem()
        {
            // The same field as in CreateSettings(task) but with an empty value, so changes to its
            // template or Id must be made in both places.
            return new List<BaseRequestItem>
                   {
                       new RequestItem<string>(Language.Translate(41104), string.Empty)
                       {
                           Id = _directoryPathId,
                           CaptionPosition = LabelPosition.Left,
                           Template = ItemTemplate.DirectoryChooserCombo,
                           ItemSize = DataRequestItemHeight.Normal,
                           IsRequired = true
                       }
                   };
        }
    }
}
