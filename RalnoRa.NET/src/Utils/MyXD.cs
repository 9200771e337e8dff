/*
 * Checks the current license against boot data from a service, and falls back to an older service
 * when the first returns nothing; it also reports usage and sync times back to the service.
 * SelectLicence drives the check: it runs the boot rules, optionally the work-date check, and then
 * sends application data. A failing rule ends the sequence by throwing a warning or error
 * exception. Each instance creates its own pair of service objects, while the license number,
 * terminal and database settings come from shared static state.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using RalnoRa.Business;
using RalnoRa.License;

namespace RalnoRa.Utils
{
    public class MyXD
    {
        /// <summary>
        /// True when the setting is missing or parses as true, and also whenever no debugger is
        /// attached, so a false result needs both a debugger and a setting of false. A value
        /// Convert.ToBoolean cannot parse throws FormatException.
        /// </summary>
        internal static bool ValidateOnlineLicense
        {
            get
            {
                var v = ConfigurationManager.AppSettings["ValidateOnlineLicense"];
                return Convert.ToBoolean(v == null ? "true" : v) || !Debugger.IsAttached;
            }
        }

        private readonly MyXDServiceManager _myXDSvcManager;
        private readonly MyXDOldService _myXDOldSvc;

        public MyXD()
        {
            _myXDSvcManager = MyXDServiceManager.CreateNew();
            _myXDOldSvc = new MyXDOldService();
        }

        public void SelectLicence(bool validateDateWork)
        {
            // When the service has no boot data the older service is tried; if both return null,
            // the method does nothing.
            var licBootData = _myXDSvcManager.GetBootData(XDLicence.Number);
            if (licBootData == null)
            {
                licBootData = _myXDOldSvc.SelectLicense();
            }
            if (licBootData != null)
            {
                // Rules run before the date check and the update, so a rule exception means no
                // application data is sent.
                VerifyLicenseRules(licBootData);
                if (validateDateWork)
                    VerifyDateWork(licBootData);

                UpdateLicense();
            }
        }

        public void SaveMyXDPassword(string pass)
        {
            try
            {
                // Only database type 1 stores the password; other types return without doing
                // anything.
                if (IniFile.DbType != 1)
                    return;

                _myXDSvcManager.SetMyXDPassword(XDLicence.Number, pass);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        public void UpdateMobileSync()
        {
            try
            {
                DateTime date;
                try
                {
                    date = NetworkUtils.GetUtcNetworkTime();
                }
                catch
                {
                    // If network time cannot be read, the local clock is used instead, and that
                    // value is not UTC.
                    date = DateTime.Now;
                }
                _myXDSvcManager.SetLastMobileSync(XDLicence.Number, date);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        public bool UpdateUsedModules(LicenseModules module)
        {
            try
            {
                _myXDSvcManager.SaveUsedModules(new UsedModule
                {
                    LicenseNumber = XDLicence.Number,
                    ModuleKeyId = Convert.ToInt32(module),
                    TerminalId = IniFile.Terminal,
                    LastUsedDate = DateTime.Now
                });
                // Success gives true and any service error gives false, so callers never see the
                // exception.
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return false;
            }
        }

        public static void UpdateUsedModulesAsync(LicenseModules module)
        {
            // The report is sent only when the license allows the option, the client VAT value
            // equals neither of the two fixed values, and no debugger is attached.
            if (FunctionValidation.LicenseCanUseOption() && !XDLicence.ClientVat.Equals("999999999") && !XDLicence.ClientVat.Equals("999999990") && !System.Diagnostics.Debugger.IsAttached)
            {
                // Any exception in the thread is swallowed. The thread is a foreground thread by
                // default, so it can keep the process alive until the call finishes.
                System.Threading.Thread x = new System.Threading.Thread(() => {
                    try
                    {
                        var myXD = new MyXD();
                        myXD.UpdateUsedModules(module);
                    }
                    catch { };
                });

                x.Start();
            }
        }

        public static void VerifyDateWork(DateTime licenseDateWork)
        {
            DateTime networkDate;
            try
            {
                networkDate = NetworkUtils.GetUtcNetworkTime();
            }
            catch
            {
                networkDate = DateTime.Now;
            }

            // The static license work date acts as a floor, so the later of the two dates is
            // checked.
            if (licenseDateWork < XDLicence.DateWork)
            {
                licenseDateWork = XDLicence.DateWork;
            }

            // A year of 9999 turns the check off.
            if (licenseDateWork.Year != 9999)
            {
                var days = XDLicence.BusinessModel == XDBusinessModels.Online ? 20 : 20;
                // With a work date at midnight of day 0, checks on days 12 through 20 raise the
                // warning and checks from day 21 on raise the error. A work date with a time of
                // day moves the warning start to day 13, because that comparison keeps the time.
                var compareDate = licenseDateWork.Date;

                //Over 20 day offline tolerance limit
                if (compareDate.AddDays(days) < networkDate.Date)
                {
                    // A passing verification code check suppresses the error, just as it
                    // suppresses the warning below.
                    if (!new CodeVerificationManager().Verify(-9999))
                    {
                        throw new RalnoRa.Exceptions.DateWorkErrorException(licenseDateWork, XDLicence.GetDataWorkErrorMessage());
                    }
                }
                else if (licenseDateWork.AddDays(12) <= networkDate.Date)
                {
                    if (!new CodeVerificationManager().Verify(-9999))
                    {
                        throw new RalnoRa.Exceptions.DateWorkWarningException(licenseDateWork, XDLicence.GetDataWorkWarningMessage(networkDate, licenseDateWork));
                    }
                }
            }
        }

        internal string GetVerificationCode()
        {
            // The boot data's last code is used when boot data exists; the older service is asked
            // only when it does not.
            var licBootData = _myXDSvcManager.GetBootData(XDLicence.Number);
            if (licBootData != null)
                return licBootData.LastVerificationCode;

            return _myXDOldSvc.GetVerificationCode();
        }

        internal DateTime GetDateWork()
        {
            var licBootData = _myXDSvcManager.GetBootData(XDLicence.Number);
            var lastDateWork = licBootData != null ? licBootData.XDDateWork : _myXDOldSvc.GetDateWork();

            // Returns the later of the stored date and the static license work date.
            if (lastDateWork < XDLicence.DateWork)
            {
                return XDLicence.DateWork;
            }
            else
            {
                return lastDateWork;
            }
        }

        private void UpdateLicense()
        {
            // Skipped while a debugger is attached or when no internet connection is found.
            if (System.Diagnostics.Debugger.IsAttached || !NetworkUtils.CheckForInternetConnection())
                return;

            try
            {
                // The license number is split on its dots: the first part is the country key and
                // the second the key id. A number without a dot throws inside the try and so takes
                // the fallback below.
                _myXDSvcManager.SaveApplicationData(new ApplicationData
                {
                    KeyId = XDLicence.Number.Split('.')[1],
                    CountryKey = XDLicence.Number.Split('.')[0],
                    ApplicationDatabaseType = IniFile.DbType,
                    ApplicationLastAccessDate = NetworkUtils.GetUtcNetworkTime(),
                    ApplicationLastErrorlog = "",
                    ApplicationVersion = 2.429m.ToString(),
                    ExternalApp = IniFile.TerminalConfiguration.ExternalExe,
                    OSVersion = Platform.SOStringVersion
                });
            }
            catch (Exception)
            {
                // Any failure here, including the network time call, sends the update through the
                // older service instead.
                _myXDOldSvc.UpdateLicense();
            }
        }

        private void VerifyLicenseRules(LicenseBootData licBootData)
        {
            // Checks run in a fixed order and the first match throws, so later flags go unreported
            // while an earlier one is set. Boot001 values 1 and 2 raise their warnings only when
            // an update is available.
            if (licBootData.Boot001 == 1)
            {
                if (new Business.XDUpdateManager().IsUpdateAvailable())
                {
                    throw new RalnoRa.Exceptions.Boot001_0WarningException();
                }
            }
            else if (licBootData.Boot001 == 2)
            {
                if (new Business.XDUpdateManager().IsUpdateAvailable())
                {
                    throw new RalnoRa.Exceptions.Boot001_1WarningException();
                }
            }

            if (licBootData.Boot002 == 1)
            {
                throw new RalnoRa.Exceptions.Boot002WarningException(licBootData.Boot002Message);
            }

            if (licBootData.Boot003 == 1)
            {
                throw new RalnoRa.Exceptions.Boot003WarningException();
            }

            if (licBootData.Boot004 == 1)
            {
                throw new RalnoRa.Exceptions.Boot004WarningException();
            }

            // A set partner block always throws. It is an error once the block day's midnight is
            // at or before the full network time, and a warning otherwise.
            if (licBootData.LicPartnerBlock)
            {
                DateTime blockDate = licBootData.LicPartnerBlockDate;
                DateTime currentDate = NetworkUtils.GetUtcNetworkTime();

                if (blockDate.Date <= currentDate)
                {
                    throw new RalnoRa.Exceptions.LicPartnerBlockErrorException(blockDate, XDLicence.GetLicPartnerBlockErrorMessage(blockDate));
                }
                else
                {
                    throw new RalnoRa.Exceptions.LicPartnerBlockWarningException(blockDate, XDLicence.GetLicPartnerBlockWarningMessage(blockDate));
                }
            }
        }

        private void VerifyDateWork(LicenseBootData licBootData)
        {
            // The date is checked only when the boot data belongs to the current license number,
            // built as country key, dot, key id, and holds a date later than DateTime.MinValue.
            if (licBootData != null && licBootData.CountryKey + "." + licBootData.KeyId == XDLicence.Number
               && licBootData.XDDateWork > DateTime.MinValue)
            {
                VerifyDateWork(licBootData.XDDateWork);
            }
        }
    }
}
