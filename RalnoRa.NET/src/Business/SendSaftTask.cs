/*
 * Runs a scheduled SAF-T export and then delivers the result. SaftExportProcess checks the
 * directory first. For Portugal it exports and validates one file per enabled product; for any
 * other country it exports one file through the AO exporter. Each file that passes is added to
 * _allXmlFiles. Only when every export succeeds does the country's delivery method run email,
 * submission (Portugal only) and cloud upload as the settings allow, all reading _allXmlFiles.
 * That list and _saftFullPath are per-run state reset at the start of SaftExportProcess, so
 * delivery relies on the export running first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using RalnoRa.Business.SAFT;
using RalnoRa.Entities;
using RalnoRa.Enumerations;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.Business
{
    public class SendSaftTask : ScheduledTask
    {
        /// <summary>
        /// Cast from the constructor argument, so any other config type makes construction throw.
        /// </summary>
        private readonly SendSaftSettings _saftSettings;
        private readonly bool _includeBankReceipts;
        private readonly string _companyIdGlobal = string.Empty;
        /// <summary>
        /// Stays null until SaftExportProcess creates it, so the delivery methods are only usable
        /// after that point.
        /// </summary>
        private List<string> _allXmlFiles;
        private readonly bool _isSimplified;
        private string _saftFullPath;

        public SendSaftTask(IConfig settings) : base(settings)
        {
            _saftSettings = (SendSaftSettings)settings;
            // The company id, trimmed, or empty when unset; it is passed to both export managers.
            _companyIdGlobal = string.IsNullOrEmpty(GlobalVars.GlobalXConfigBE.CompanyID) ? string.Empty : GlobalVars.GlobalXConfigBE.CompanyID.Trim();
        }

        public override Guid TaskSchedulerId => TaskScheduleSAFT.SchedulerId;

        public override FunctionResponse Execute()
        {
            return SaftExportProcess();
        }

        public override ScheduledTask Clone()
        {
            // Settings are rebuilt property by property, so a property added to SendSaftSettings
            // must also be listed here or clones lose it.
            var newTask = new SendSaftTask(new SendSaftSettings
                                             {
                                                 Directory = _saftSettings.Directory,
                                                 XDGc = _saftSettings.XDGc,
                                                 XDPos = _saftSettings.XDPos,
                                                 XDRetail = _saftSettings.XDRetail,
                                                 XDRest = _saftSettings.XDRest,
                                                 IsCloudExportEnabled = _saftSettings.IsCloudExportEnabled,
                                                 IsSendByEmailEnabled = _saftSettings.IsSendByEmailEnabled,
                                                 IsSubmissionEnabled = _saftSettings.IsSubmissionEnabled,
                                             });
            // Copies the base ScheduledTask state from this task onto the new one after its
            // settings are in place.
            newTask.CopyFrom(this);
            return newTask;
        }

        /// <summary>
        /// Delivery for Portugal runs email, then submission, then cloud upload, each only if
        /// enabled. Exceptions other than AggregateException and InvalidOperationException, such as
        /// those rethrown by SendEmailSaft, leave this method.
        /// </summary>
        private FunctionResponse SendOrSubmitForPortugal()
        {
            // Each enabled step is combined into Success, so any failed step makes the result fail.
            FunctionResponse response = new FunctionResponse(true);
            try
            {
                if (_saftSettings.IsSendByEmailEnabled)
                {
                    response.Success &= SendEmailSaft();
                    
                }

                if (_saftSettings.IsSubmissionEnabled)
                {
                    response.Success &= SubmitSaft();
                }

                if (_saftSettings.IsCloudExportEnabled)
                {
                    // Blocks on the async upload with .Result, so an upload failure surfaces
                    // wrapped in an AggregateException, which the catch below handles.
                    response.Success &= this.ExportSaftToTaltaNex().Result;
                }

                return response;
            }
            catch (AggregateException ex)
            {
                // The inner exception's message is reported when present, so a failed upload shows
                // its own error rather than the wrapper's.
                response.AppendError(ex.InnerException != null ? ex.InnerException.Message : ex.Message);
                return response;
            }
            catch (InvalidOperationException ex)
            {
                response.AppendError(ex.Message);
                return response;
            }
        }

        /// <summary>
        /// Delivery for every country other than Portugal: the same as SendOrSubmitForPortugal, but
        /// with no submission step.
        /// </summary>
        private FunctionResponse SendOrSubmitForAngola()
        {
            FunctionResponse response = new FunctionResponse(true);
            try
            {
                if (_saftSettings.IsSendByEmailEnabled)
                {
                    response.Success &= SendEmailSaft();
                }
                

                if (_saftSettings.IsCloudExportEnabled)
                {
                    // Blocks on .Result like the Portugal path, so upload errors reach the
                    // AggregateException handler.
                    response.Success &= this.ExportSaftToTaltaNex().Result;
                }

                return response;
            }
            catch (AggregateException ex)
            {
                response.AppendError(ex.InnerException != null ? ex.InnerException.Message : ex.Message);
                return response;
            }
            catch (InvalidOperationException ex)
            {
                response.AppendError(ex.Message);
                return response;
            }
        }

        /// <summary>
        /// Exports one AO file covering StartTime to now. ValidateSAFT runs only when
        /// ExportSalesAuditFile returns true, and only a file passing both is added to
        /// _allXmlFiles.
        /// </summary>
        private FunctionResponse ExportSaftAO()
        {
            var response = new FunctionResponse(true);
            try
            {
                // The full timestamp is kept, e.g. 20240105100300.
                // Different times give different names.
                string fileName = "SAFT_AO_VENDAS_" + DateTime.UtcNow.ToString("yyyyMMddHHmmss");

                var exportSaftAoTaskProcess = new SaftAOExportationManager(StartTime, DateTime.UtcNow, _saftSettings.Directory, _companyIdGlobal);

                _saftFullPath = Path.Combine(_saftSettings.Directory, fileName + ".xml");

                if (exportSaftAoTaskProcess.ExportSalesAuditFile() && exportSaftAoTaskProcess.ValidateSAFT(_saftFullPath, true))
                {
                    _allXmlFiles.Add(_saftFullPath);

                    return response;
                }

                // Reached when export or validation returns false; the response carries the
                // translated error.
                response.AppendError(Language.Translate(30658));

                return response;
            }
            catch (InvalidOperationException ex)
            {
                response.AppendError(ex.Message);
                return response;
            }
            
        }

        private FunctionResponse SaftExportProcess()
        {
            var response = new FunctionResponse(true);
            try
            {
                // A missing or empty directory ends the run before anything is exported or sent.
                if (!Directory.Exists(_saftSettings.Directory) || string.IsNullOrEmpty(_saftSettings.Directory))
                {
                    response.AppendError(Language.Translate(41281));
                    return response;
                }

                // A fresh list per run, so files from an earlier Execute are not delivered again.
                _allXmlFiles = new List<string>();

                if (XDLicence.ClientCountryCode != (int)XDGlobalCode.Portugal)
                {
                    response = this.ExportSaftAO();
                }
                else
                {
                    // Products are exported in turn, and the first failed result is kept, so
                    // any failed product stops delivery.
                    if (_saftSettings.XDGc)
                    {
                        // The first enabled product's result replaces the initial success.
                        // Example: XDGc fails and XDRetail succeeds; the retail file is still
                        // written and listed, but response keeps the XDGc failure. With no product
                        // flag set, response stays successful and delivery runs with an empty
                        // list.
                        response = this.ExportSaftPT("_XDGC", "2123");
                    }

                    if (_saftSettings.XDRetail)
                    {
                        var retailResponse = this.ExportSaftPT("_XDRETAIL", "2611");
                        response = response.Success ? retailResponse : response;
                    }

                    if (_saftSettings.XDRest)
                    {
                        var restResponse = this.ExportSaftPT("_XDREST", "1522");
                        response = response.Success ? restResponse : response;
                    }

                    if (_saftSettings.XDPos)
                    {
                        var posResponse = this.ExportSaftPT("_XDPOS", "1523");
                        response = response.Success ? posResponse : response;
                    }
                }

                // Delivery runs only after every export has succeeded, and its response replaces
                // the export response.
                if (response.Success)
                {
                    response =
                        XDLicence.ClientCountryCode == (int)XDGlobalCode.Portugal
                            ? SendOrSubmitForPortugal()
                            : SendOrSubmitForAngola();

                }

                return response;
            }
            catch (InvalidOperationException ex)
            {
                response.AppendError(ex.Message);
                return response;
            }
        }

        /// <summary>
        /// Exports one product's file, named SAFT_PT_ plus a yyyyMMddHHmmss timestamp, the suffix
        /// and .xml. The suffix gives two products exported in the same second distinct names.
        /// </summary>
        private FunctionResponse ExportSaftPT(string optionSuffix, string optionCode)
        {
            var response = new FunctionResponse(true);
            try
            {
                string fileName = "SAFT_PT_" + DateTime.UtcNow.ToString("yyyyMMddHHmmss");

                SaftPTVersion version = SaftPTVersion.Version_1_04;
                var exportSaftTaskProcess = new SaftExportationManager(_isSimplified, version, false, null, StartTime, DateTime.Now, _saftSettings.Directory, _companyIdGlobal);

                _saftFullPath = Path.Combine(_saftSettings.Directory, fileName + optionSuffix + ".xml");

                // The checks short-circuit in order: product flag, then export, then validation. A
                // false at any step skips the rest and adds the translated error below.
                if (ValidationPT(optionCode) && exportSaftTaskProcess.Export(optionCode, _saftFullPath, new List<string>(), _includeBankReceipts) && exportSaftTaskProcess.ValidateSAFT(_saftFullPath))
                {
                    _allXmlFiles.Add(_saftFullPath);
                    return response;
                }

                response.AppendError(Language.Translate(30658));

                return response;
            }
            catch (InvalidOperationException ex)
            {
                response.AppendError(ex.Message);
                return response;
            }
        }

        /// <summary>
        /// Maps an option code back to its product flag, so a code is exported only while its flag
        /// is set; unknown codes return false.
        /// </summary>
        private bool ValidationPT(string optionCode)
        {
            switch (optionCode)
            {
                case "2123":
                    return _saftSettings.XDGc;
                case "2611":
                    return _saftSettings.XDRetail;
                case "1522":
                    return _saftSettings.XDRest;
                case "1523":
                    return _saftSettings.XDPos;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Submits every file exported in this run, for the year and month of the task's start
        /// time; false when any submission fails.
        /// </summary>
        private bool SubmitSaft()
        {
            try
            {
                // Year and month come from StartTime through int.ToString, so a March start sends
                // "3", not "03".
                var sendSaftHelper = new SendSaftHelper();
                var year = StartTime.Year.ToString();
                var month = StartTime.Month.ToString();

                bool success = true;
                // The &= operator evaluates the right side every time, so each file is submitted
                // even after an earlier one fails.
                foreach (var file in _allXmlFiles)
                    success &= sendSaftHelper.SubmitSaft(year, month, file).Success;
                return success;
            }
            catch (InvalidOperationException ex)
            {
                // Rethrown with the same message so the caller's InvalidOperationException handler
                // records it in the response.
                throw new InvalidOperationException(ex.Message);
            }
        }

        private bool SendEmailSaft()
        {
            try
            {
                var sendSaftHelper = new SendSaftHelper();
                var response = sendSaftHelper.SendEmail(_allXmlFiles);

                return response;
            }
            catch (Exception ex)
            {
                // Logs the exception and rethrows it unchanged; the delivery callers catch only
                // AggregateException and InvalidOperationException.
                Log.Write(ex);
                throw;
            }
        }

        private async Task<bool> ExportSaftToTaltaNex()
        {
            var cloudRequestManager = new CloudRequestManager();

            // Uploads every file exported in this run.
            bool success = true;
            // Files upload one after another, each awaited before the next, and a failed upload
            // does not stop later ones.
            foreach (var file in _allXmlFiles)
                success &= await cloudRequestManager.UploadSaftFile(StartTime, DateTime.UtcNow, DateTime.UtcNow, file);
            return success;
        }
    }
}
