/*
 * Represents a reply about SMS credits. It overrides the SmsBaseResponse result, error code and
 * error description members with backing fields, and adds a list of AvailableCreditsInfo entries.
 * GetErrorMessage turns the numeric ErrorCode into text. A code matching one of the listed
 * CreditErrorCodes members gets a localized string from Language.Translate, and any other code
 * falls back to ErrorDesc as received. AvailableCreditsInfo is a plain holder of counters.
 */
using System.Collections.Generic;
using RalnoRa.Utils.Localization;

namespace RalnoRa.Entities.SMS
{
    public class SmsCreditsResponse : SmsBaseResponse
    {
        private string _result;
        private int _errorCode;
        private string _errorDesc;

        /// <summary>
        /// Stays null until assigned; nothing in this class creates an empty list.
        /// </summary>
        private List<AvailableCreditsInfo> _availableCreditsInfo;

        #region Properties

        /// <summary>
        /// Result, ErrorCode and ErrorDesc override the base members, so code holding an
        /// SmsBaseResponse reaches these backing fields.
        /// </summary>
        public override string Result

        {
            get
            {
                return _result;
            }

            set
            {
                _result = value;
            }
        }

        public override int ErrorCode

        {
            get
            {
                return _errorCode;
            }

            set
            {
                _errorCode = value;
            }
        }

        public override string ErrorDesc
        {
            get
            {
                return _errorDesc;
            }

            set
            {
                _errorDesc = value;
            }
        }


        public List<AvailableCreditsInfo> AvailableCreditsInfo
        {
            get
            {
                return _availableCreditsInfo;
            }

            set
            {
                _availableCreditsInfo = value;
            }
        }
        #endregion

        /// <summary>
        /// Read this only after the response is filled in; before that, ErrorCode holds the int
        /// default of 0 and the text depends on which enum member, if any, equals 0.
        /// </summary>
        public override string GetErrorMessage()
        {
            // The empty starting value is always replaced, because every branch of the switch
            // assigns it.
            string _strTemp = string.Empty;

            // Each case casts an enum member to int to compare against the raw code, so a code
            // that matches no listed member goes to default.
            switch (ErrorCode)
            {
                case (int)CreditErrorCodes.Success:
                    // The success code also yields a translated text, so a non-empty message does
                    // not by itself mean a failure.
                    _strTemp = Utils.Localization.Language.Translate(38136);
                    break;
                case (int)CreditErrorCodes.InvalidUserOrCompany:
                    _strTemp = Utils.Localization.Language.Translate(38137);
                    break;
                case (int)CreditErrorCodes.UnexistingCompanyCredits:
                    _strTemp = Utils.Localization.Language.Translate(38138);
                    break;
                case (int)CreditErrorCodes.UnavailableService:
                    _strTemp = Utils.Localization.Language.Translate(38144);
                    break;
                case (int)CreditErrorCodes.Other:
                    _strTemp = Utils.Localization.Language.Translate(38141);
                    break;
                // ErrorDesc is returned unchanged, so an unset description makes this method
                // return null.
                default:
                    _strTemp = this.ErrorDesc;
                    break;
            }
            return _strTemp;
        }


    }

    /// <summary>
    /// One credit summary entry with integer counters; no totals or differences are computed here.
    /// </summary>
    public class AvailableCreditsInfo
    {
        private int _acquired;
        private int _consumed;
        private int _consumedLandLine;
        /// <summary>
        /// This is held as a separate value from Scheduled and Consumed; nothing in this class
        /// derives it from them.
        /// </summary>
        private int _availableCreditsWithoutScheduled;
        private int _scheduled;
        /// <summary>
        /// AvailableCredits is a string, unlike the int counters beside it, so it cannot be summed
        /// with them without parsing.
        /// </summary>
        private string _availableCredits;

        #region Properties

        public int Acquired
        {
            get
            {
                return _acquired;
            }

            set
            {
                _acquired = value;
            }
        }

        public int Consumed
        {
            get
            {
                return _consumed;
            }

            set
            {
                _consumed = value;
            }
        }

        public int ConsumedLandLine
        {
            get
            {
                return _consumedLandLine;
            }

            set
            {
                _consumedLandLine = value;
            }
        }


        public int AvailableCreditsWithoutScheduled
        {
            get
            {
                return _availableCreditsWithoutScheduled;
            }

            set
            {
                _availableCreditsWithoutScheduled = value;
            }
        }

        public int Scheduled
        {
            get
            {
                return _scheduled;
            }

            set
            {
                _scheduled = value;
            }
        }

        public string AvailableCredits
        {
            get
            {
                return _availableCredits;
            }

            set
            {
                _availableCredits = value;
            }
        }
        #endregion
    }
}
