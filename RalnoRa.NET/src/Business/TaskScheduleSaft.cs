/*
 * Plugs one scheduled-task type into the scheduler through ITaskScheduler. It builds a settings
 * form as a list of request items, and it reads a filled-in form back into a SendSaftSettings,
 * which CreateTask wraps in a SendSaftTask. CreateBaseRequestItem lays out the form: a directory
 * chooser, an application group shown only for Portugal licences, an options group, and a
 * validator. Each item gets a fixed Guid, and CreateSettings(List) reads values back by those
 * Guids, sending groups on through HandleGroupItem. Building and reading must therefore keep using
 * the same id fields. The Settings property rebuilds a default form on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Enumerations;
using RalnoRa.Extendable_Interfaces;
using RalnoRa.Framework;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.Business
{
    public class TaskScheduleSAFT : ITaskScheduler
    {
        /// <summary>
        /// This value is static, and Id returns it, so every instance reports the same identity.
        /// </summary>
        public static Guid SchedulerId { get; } = new Guid("5201FD75-6732-4601-B3AD-2AB910CFBEEC");
        public Guid Id => SchedulerId;
        public string TaskName => Language.Translate(35508);
        public string TaskDescription => Language.Translate(46170);
        public bool SupportsCustomConfig => false;
        /// <summary>
        /// Calls CreateBaseRequestItem with no settings on each access, so the caller gets a fresh
        /// form filled with default values.
        /// </summary>
        public List<BaseRequestItem> Settings => GetSettingSaftItem();

        /// <summary>
        /// These ids link each form item to the setting it fills. CreateBaseRequestItem assigns
        /// them and the reading methods compare against them, so both sides must refer to these
        /// same fields.
        /// </summary>
        private readonly Guid _directoryPathId = new Guid("C876A201-90BF-48A1-8A30-39047D318C63");
        private readonly Guid _checkBoxRestId = new Guid("2321A1B4-67AA-412E-B957-4F56271E6B4B");
        private readonly Guid _checkBoxPosId = new Guid("F1BF51D8-8492-4643-9158-482F1E47403C");
        private readonly Guid _checkBoxRetailId = new Guid("9285CDAC-40A6-40F4-85BF-055CFB862385");
        private readonly Guid _checkBoxGCId = new Guid("F0E9DC24-9D66-48D9-9EC8-2D1E9CE18FCA");

        private readonly Guid _groupAplicationId = new Guid("824580DA-119A-4275-9462-0B3B573D58C8");
        private readonly Guid _groupOptionsId = new Guid("11A1E7FC-4660-43DE-BCBD-3448797BB246");
        private readonly Guid _checkBoxSendByEmailId = new Guid("280C6025-41AC-460C-8387-48A448039B69");
        private readonly Guid _checkBoxSubmissionId = new Guid("FDD30743-5616-41B3-A888-DCF518E6884E");
        private readonly Guid _checkBoxExportToCloudId = new Guid("F1584FDF-43AD-4824-923B-F695D9BB8F59");

        private readonly SendSaftHelper _sendSaftHelper = new SendSaftHelper();

        /// <summary>
        /// Computed once for each instance when it is constructed. Only public email configurations
        /// of the XD client type count. If none qualify, CreateSettings(List) refuses to build
        /// settings.
        /// </summary>
        private readonly List<EmailConfiguration> _emailConfigurations = GlobalVars.GlobalDictionaryEmailConfiguration.Values.Where(x => x.PermissionType == EmailPermissionType.Public && x.ClientType == EmailClientType.XD).ToList();

        public IConfig CreateSettings() 
        { 
            return new SendSaftSettings();
        }

        public List<BaseRequestItem> CreateSettings(ScheduledTask task)
        {
            // A task whose Settings is null or of another type gets an empty form instead of
            // failing.
            if (!(task.Settings is SendSaftSettings settings))
            {
                return new List<BaseRequestItem>();
            }

            return CreateBaseRequestItem(settings); 
        }

        public IConfig CreateSettings(List<BaseRequestItem> baseRequestItems)
        {
            var sendSaftSettings = new SendSaftSettings();

            // When no qualifying email configuration exists, the user sees a warning and the
            // caller gets null instead of a settings object.
            if (_emailConfigurations.Count == 0)
            {
                MessageDispatcher.ViewMessage(ViewMessageImage.Warning, Language.Translate(38168), Language.Translate(46326));
                return null;
            }

            // Maps top-level item ids to the code that copies each value into the settings. Both
            // group ids go to the same handler, which then checks the group id itself. The
            // directory entry assumes the item is a RequestItem<string>.
            var actions = new Dictionary<Guid, Action<BaseRequestItem>>
            {
                {_directoryPathId, item=> sendSaftSettings.Directory=(item as RequestItem<string>).Value},
                {_groupAplicationId, item=> HandleGroupItem(item as RequestItemGroup, sendSaftSettings)},
                {_groupOptionsId, item=>HandleGroupItem(item as RequestItemGroup, sendSaftSettings)}
            };

            // Items whose ids are not keys in the map are skipped, for example the validator.
            // Items are applied in input order, so if an id appears twice, the later item wins.
            var itensToProcess = baseRequestItems.Where(item => actions.ContainsKey(item.Id));

            foreach (var item in itensToProcess)
            {
                actions[item.Id].Invoke(item);
            }

            return sendSaftSettings;
        }

        private void HandleGroupItem(RequestItemGroup groupItem, SendSaftSettings sendSaftSettings)
        {
            // The caller's as-cast gives null when the item is not a RequestItemGroup, and in that
            // case the settings are left untouched.
            if (groupItem == null)
            {
                return;
            }
            // Both handlers run for every group. Each one returns at once unless the group's id is
            // its own, so at most one of them copies values.
            HandleApplicationGroupItems(groupItem, sendSaftSettings);
            HandleOptionsGroupItems(groupItem, sendSaftSettings);
        }

        private void HandleApplicationGroupItems(RequestItemGroup groupItem, SendSaftSettings sendSaftSettings)
        {
            if (groupItem.Id != _groupAplicationId)
            {
                return;
            }
            // Only the four application checkboxes are read. A checkbox that the form did not
            // include leaves its property as SendSaftSettings was constructed.
            foreach (var item in groupItem.Content)
            {
                if (item.Id == _checkBoxGCId)
                {
                    // Each branch expects a RequestItem<bool>. An item of another type under one
                    // of these ids would make the as-cast return null, and reading Value would
                    // then throw.
                    sendSaftSettings.XDGc = (item as RequestItem<bool>).Value;

                }
                else if (item.Id == _checkBoxPosId)
                {
                    sendSaftSettings.XDPos = (item as RequestItem<bool>).Value;

                }
                else if (item.Id == _checkBoxRetailId)
                {
                    sendSaftSettings.XDRetail = (item as RequestItem<bool>).Value;

                }
                else if (item.Id == _checkBoxRestId)
                {
                    sendSaftSettings.XDRest = (item as RequestItem<bool>).Value;
                }
            }
        }

        private void HandleOptionsGroupItems(RequestItemGroup groupItem, SendSaftSettings sendSaftSettings)
        {
            if (groupItem.Id != _groupOptionsId)
            {
                return;
            }

            // Reads the three option checkboxes the same way. Other items in the group are
            // ignored.
            foreach (var item in groupItem.Content)
            {
                if (item.Id == _checkBoxSendByEmailId)
                {
                    sendSaftSettings.IsSendByEmailEnabled = (item as RequestItem<bool>).Value;

                }
                else if (item.Id == _checkBoxSubmissionId)
                {
                    sendSaftSettings.IsSubmissionEnabled = (item as RequestItem<bool>).Value;

                }
                else if (item.Id == _checkBoxExportToCloudId)
                {
                    sendSaftSettings.IsCloudExportEnabled = (item as RequestItem<bool>).Value;
                }
            }
        }

        public ScheduledTask CreateTask(IConfig settings) 
        { 
            return new SendSaftTask(settings);
        }

        /// <summary>
        /// Returns no response, which matches SupportsCustomConfig being false.
        /// </summary>
        public FunctionResponse<IConfig> ShowConfig()
        {
            return null;
        }

        /// <summary>
        /// Without settings, every default applies, and Directory is set to the terminal's
        /// configured export path. If that path is empty, the current user's desktop folder is used
        /// instead. The directory fallback is computed even when settings are passed in, but it is
        /// then unused.
        /// </summary>
        private  List<BaseRequestItem> CreateBaseRequestItem(SendSaftSettings settings = null)
        {
            var desktopProtocol = string.IsNullOrEmpty(IniFile.TerminalConfiguration.TerminalMisc.ExportSAFTPath) ? 
                Environment.GetFolderPath(Environment.SpecialFolder.Desktop) : IniFile.TerminalConfiguration.TerminalMisc.ExportSAFTPath;
            if (settings == null)
            {
                settings = new SendSaftSettings { Directory = desktopProtocol };
            }

            var contentAplicationList = new List<BaseRequestItem>();
            var contentOptionsList = new List<BaseRequestItem>();
            var contentList = new List<BaseRequestItem>();

            


            // Application checkboxes are added only for Portugal licences, and each one only when
            // some configured document series carries its certification number. For example, a
            // series list whose only match is the XDPos certification yields a group containing
            // just the XDPos checkbox.
            if (XDLicence.ClientCountryCode == (int) XDGlobalCode.Portugal)
            {
                var listConfigDocumentsSeries = GlobalVars.GlobalListXConfigDocumentsSeries;
                // A null or empty series list leaves the application list empty, although the
                // group is still added further down.
                if (listConfigDocumentsSeries != null && listConfigDocumentsSeries.Count > 0)
                {    
                    if (GlobalVars.GlobalListXConfigDocumentsSeries.Exists(x => x.CertificationNumber.Equals(2123)))
                    {
                        contentAplicationList.Add(new RequestItem<bool>("Gestão Comercial", settings.XDGc)
                            { Id = _checkBoxGCId, CaptionPosition = LabelPosition.Left, ItemSize = DataRequestItemHeight.Normal });
                    }

                    if (GlobalVars.GlobalListXConfigDocumentsSeries.Exists(x => x.CertificationNumber.Equals((int)CertificationApplication.XDRest_Disco)))
                    {
                        contentAplicationList.Add(new RequestItem<bool>("XDRest/Disco", settings.XDRest)
                            { Id = _checkBoxRestId, CaptionPosition = LabelPosition.Left, ItemSize = DataRequestItemHeight.Normal });
                    }

                    if (GlobalVars.GlobalListXConfigDocumentsSeries.Exists(x => x.CertificationNumber.Equals((int)CertificationApplication.XDPos)))
                    {
                        contentAplicationList.Add(new RequestItem<bool>("XDPos", settings.XDPos)
                            { Id = _checkBoxPosId, CaptionPosition = LabelPosition.Left, ItemSize = DataRequestItemHeight.Normal });
                    }
                    if (GlobalVars.GlobalListXConfigDocumentsSeries.Exists(x => x.CertificationNumber.Equals(2611)))
                    {
                        contentAplicationList.Add(new RequestItem<bool>("XD Retail", settings.XDRetail)
                            { Id = _checkBoxRetailId, CaptionPosition = LabelPosition.Left, ItemSize = DataRequestItemHeight.Normal });
                    }
                }
            }

            // The directory chooser is always the first item and is prefilled from
            // settings.Directory.
            contentList.Add(new RequestItem<string>(Language.Translate(41104), settings.Directory)
            {
                Id = _directoryPathId,
                CaptionPosition = LabelPosition.Left,
                Template = ItemTemplate.DirectoryChooserCombo,
                ItemSize = DataRequestItemHeight.Normal
            });
            // Outside Portugal, the form has neither the application group nor the submission
            // checkbox.
            if (XDLicence.ClientCountryCode == (int)XDGlobalCode.Portugal)
            {
                contentList.Add(new RequestItemGroup("Aplicações") { Id = _groupAplicationId, Content = contentAplicationList, AllowGroupActivation = false });
                // Shows the saved value, but the user can change it only when the helper reports
                // that submission is enabled.
                contentOptionsList.Add(new RequestItem<bool>("Submissão", settings.IsSubmissionEnabled)
                {
                    Id = _checkBoxSubmissionId,
                    CaptionPosition = LabelPosition.Left,
                    ItemSize = DataRequestItemHeight.Normal,
                    AllowEdit = _sendSaftHelper.IsSubmissionEnabled
                });
            }
            // Added for every country. The user can edit it only when the helper allows sending
            // email.
            contentOptionsList.Add(new RequestItem<bool>("Enviar por email", settings.IsSendByEmailEnabled)
            {
                Id = _checkBoxSendByEmailId,
                CaptionPosition = LabelPosition.Left,
                ItemSize = DataRequestItemHeight.Normal,
                AllowEdit = _sendSaftHelper.IsSendEmailEnabled
            });
            // Editable only while the matching global active flag is true. Otherwise it just shows
            // the saved value.
            contentOptionsList.Add(new RequestItem<bool>("Upload para o TaltaNex", settings.IsCloudExportEnabled)
            {
                Id = _checkBoxExportToCloudId,
                CaptionPosition = LabelPosition.Left,
                ItemSize = DataRequestItemHeight.Normal,
                AllowEdit = GlobalVars.IsTaltaNexActive
            });
            contentList.Add(new RequestItemGroup("Opções") { Id = _groupOptionsId, Content = contentOptionsList, AllowGroupActivation = false, Orientation = ItemGroupOrientation.Vertical });
            // The closure reads Value from the same item objects the application group holds. It
            // passes when any application box is ticked or the licence country is Angola. For
            // example, an Angola licence passes with an empty list, while any other country with
            // no box ticked shows the message and fails.
            contentList.Add(new RequestItemValidator(a =>
            {
                var isValid = contentAplicationList.OfType<RequestItem<bool>>().Any(x => x.Value) || XDLicence.ClientCountryCode == (int)XDGlobalCode.Angola;
                if (!isValid)
                {
                    MessageDispatcher.Show("É necessário escolher uma das aplicações", "Envio de saft", MessageButton.OK, MessageImage.Exclamation);
                }

                return isValid;
            }));
            return contentList;
        }

        private List<BaseRequestItem> GetSettingSaftItem()
        {
            return CreateBaseRequestItem();
        }

        /// <summary>
        /// Always returns true, with no condition checked.
        /// </summary>
        public bool CanBeLoaded()
        {
            return true;
        }
    }
}
