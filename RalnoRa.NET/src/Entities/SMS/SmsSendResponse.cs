/*
 * Represents the reply to sending SMS messages. It overrides the SmsBaseResponse result and error
 * members and adds the id of the last message, a list of SMSIDs pairing each message id with its
 * receiver number, and a count of inserted messages. GetErrorMessage turns SendErrorCodes values
 * into translated texts and returns ErrorDesc for any other code.
 */
using System.Collections.Generic;
using RalnoRa.Utils.Localization;

namespace RalnoRa.Entities.SMS
{
    public class SmsSendResponse : SmsBaseResponse
    {
        private string _result;
        private int _errorCode;
        private string _errorDesc;
        /// <summary>
        /// Stays null until assigned; each entry ties one SMSID to one receiver number.
        /// </summary>
        private List<SMSIDs> _SMSIDs;
        /// <summary>
        /// Stored apart from the SMSIDs list; nothing here checks it against the list's last entry.
        /// </summary>
        private string _lastSMSID;
        /// <summary>
        /// Taken from the reply as given, not derived from the number of SMSIDs entries.
        /// </summary>
        private int _nrOfInsertedMessages;
        #region Properties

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

        public string LastSMSID
        {
            get
            {
                return _lastSMSID;
            }

            set
            {
                _lastSMSID = value;
            }
        }

        public List<SMSIDs> SMSIDs
        {
            get
            {
                return _SMSIDs;
            }

            set
            {
                _SMSIDs = value;
            }
        }

        public int NrOfInsertedMessages
        {
            get
            {
                return _nrOfInsertedMessages;
            }

            set
            {
                _nrOfInsertedMessages = value;
            }
        }
        #endregion

        /// <summary>
        /// Interpreta os códigos de erro que são enviados pelo serviço de SMS e traduz na respectiva mensagem
        /// </summary>
        public override string GetErrorMessage()
        {
            string _strTemp = string.Empty;

            // Seven enum members are matched here; compared with the credits reply, this adds the
            // unknown-SMSID, final-status and send-by-package permission cases.
            switch (ErrorCode)
            {
                case (int)SendErrorCodes.Success:
                    _strTemp = Utils.Localization.Language.Translate(38136);
                    break;
                case (int)SendErrorCodes.InvalidUserOrCompany:
                    _strTemp = Utils.Localization.Language.Translate(38137);
                    break;
                case (int)SendErrorCodes.UnexistingCompanyCredits:
                    _strTemp = Utils.Localization.Language.Translate(38138);
                    break;
                case (int)SendErrorCodes.UnexistingSmsWithSMSID:
                    _strTemp = Utils.Localization.Language.Translate(38139);
                    break;
                case (int)SendErrorCodes.StatusIsFinal:
                    _strTemp = Utils.Localization.Language.Translate(38140);
                    break;
                case (int)SendErrorCodes.NoPermissionsOnSendByPackage:
                    _strTemp = Utils.Localization.Language.Translate(38147);
                    break;
                case (int)SendErrorCodes.Other:
                    _strTemp = Utils.Localization.Language.Translate(38141);
                    break;
                // Codes outside SendErrorCodes return ErrorDesc as received, which may be null.
                default:
                    _strTemp = this.ErrorDesc;
                    break;
            }
            return _strTemp;
        }



    }
    /// <summary>
    /// Holds one sent message id and the number it was sent to.
    /// </summary>
    public class SMSIDs
    {
        private string _SMSID;
        private string _SMSReceiverNumber;

        #region Properties
        public string SMSID
        {
            get
            {
                return _SMSID;
            }

            set
            {
                _SMSID = value;
            }
        }

        public string SMSReceiverNumber
        {
            get
            {
                return _SMSReceiverNumber;
            }

            set
            {
                _SMSReceiverNumber = value;
            }
        }
        #endregion
    }
}
