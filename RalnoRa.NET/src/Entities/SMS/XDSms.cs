/*
 * Models one outgoing SMS for display in lists and for change notification. The constructor stamps
 * the start time, sets the status to Pending and copies the alpha sender from the global SMS
 * config when one is loaded. CharCount counts each character found in DoubleChars as two, and
 * MessageCount divides that count by 160 and rounds up. StatusMessage turns Status into a fixed
 * label, adding the Error text for errors. Setting Status or Error raises PropertyChanged for
 * itself and for StatusMessage, so bound views refresh the derived label.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using RalnoRa.Utils.Localization;

namespace RalnoRa.Entities.SMS
{
    public class XDSms : INotifyPropertyChanged
    {
        private int _cc;
        private int _TTL;
        private int _send24;
        private string _error;
        private SmsStatus _status;
        private string _alfaSender;
        private string _messageText;
        private DateTime _startDate;
        private String _statusMessage;
        private List<String> _phoneNumbers;
        /// <summary>
        /// Characters listed here count as two in CharCount. The array is public, static and
        /// mutable, so changing it changes the count for every instance.
        /// </summary>
        public static Char[] DoubleChars = { '\\', '|', '{', '}', '[', ']', '€' };
        public event PropertyChangedEventHandler PropertyChanged;



        public XDSms()
        {
            _startDate = DateTime.Now;
            _status = SmsStatus.Pending;
            // Without a loaded config, AlfaSender stays null until it is set.
            if (Utils.GlobalVars.GlobalSMSConfig != null)
                _alfaSender = Utils.GlobalVars.GlobalSMSConfig.AlfaSender;
        }

        [Utils.BrowsableFlags(Utils.BrowsableFlagTypes.InLists)]
        [Utils.ColumnWidth(80.0)]
        [Utils.DisplayNameLocalized(38155)]
        public string NumbersHolder
        {
            // Joins the numbers with semicolons, for example "111" and "222" become "111;222"; a
            // null or empty list gives an empty string.
            get
            {
                if (PhoneNumbers != null && PhoneNumbers.Count > 0)
                    return string.Join(";", PhoneNumbers);
                else
                    return string.Empty;
            }
        }

        [Utils.BrowsableFlags(Utils.BrowsableFlagTypes.InLists)]
        [Utils.ColumnWidth(250.0)]
        [Utils.DisplayNameLocalized(38156)]
        public string MessageText
        {
            get { return _messageText; }
            set { _messageText = value; }
        }

        [Utils.BrowsableFlags(Utils.BrowsableFlagTypes.InLists)]
        [Utils.ColumnWidth(50.0)]
        [Utils.DisplayNameLocalized(38157)]
        public int CharCount
        {
            // For example, "a{b" counts as 1 + 2 + 1 = 4, because '{' is in DoubleChars; null or
            // empty text counts as 0.
            get
            {
                if (string.IsNullOrEmpty(_messageText)) return 0;
                int ccount = 0;

                foreach (char c in _messageText)
                {
                    if (DoubleChars.Contains(c)) ccount += 2;
                    else ccount++;
                }
                return ccount;
            }
        }

        [Utils.BrowsableFlags(Utils.BrowsableFlagTypes.InLists)]
        [Utils.ColumnWidth(50.0)]
        [Utils.DisplayNameLocalized(38158)]
        public int MessageCount
        {
            // For example, 161 counted characters give 161 / 160 = 1.006, rounded up to 2
            // messages, while exactly 160 gives 1. Empty text still counts as one message.
            get
            {
                if (CharCount > 0)
                    return (int)Math.Ceiling((decimal)(CharCount / (double)160));
                else
                    return 1;

            }
        }

        [Utils.BrowsableFlags(Utils.BrowsableFlagTypes.InLists)]
        [Utils.ColumnWidth(80.0)]
        [Utils.DisplayNameLocalized(38165)]
        public string StatusMessage
        {
            // Only the three listed statuses get a label; any other SmsStatus value yields an
            // empty string.
            get
            {
                var _result = string.Empty;

                switch (Status)
                {
                    case SmsStatus.Pending:
                        _result = "Pendente";
                        break;
                    case SmsStatus.Sent:
                        _result = "Enviado";
                        break;
                    case SmsStatus.Error:
                        // string.Format renders a null Error as nothing, leaving just "Error: ".
                        _result = string.Format("Error: {0}", Error);
                        break;
                }
                return _result;
            }
        }

        [Utils.BrowsableFlags(Utils.BrowsableFlagTypes.IgnoreInList)]
        [Utils.DisplayNameLocalized(38165)]
        [Utils.EnumCellTemplate(typeof(SmsStatus), false, false)]
        public SmsStatus Status
        {
            get { return _status; }

            // StatusMessage has no setter, so its change event is raised here to keep bindings
            // that show it current.
            set
            {
                _status = value;
                RaisePropertyChanged("Status");
                RaisePropertyChanged("StatusMessage");
            }
        }

        [Utils.BrowsableFlags(Utils.BrowsableFlagTypes.IgnoreInList)]
        [Utils.DisplayNameLocalized(38159)]
        public int CC
        {
            get { return _cc; }
            set { _cc = value; }
        }

        [Utils.BrowsableFlags(Utils.BrowsableFlagTypes.IgnoreInList)]
        [Utils.DisplayNameLocalized(38160)]
        public int TTL
        {
            get { return _TTL; }
            set { _TTL = value; }
        }

        [Utils.BrowsableFlags(Utils.BrowsableFlagTypes.IgnoreInList)]
        [Utils.DisplayNameLocalized(38161)]
        public int Send24
        {
            get { return _send24; }
            set { _send24 = value; }
        }

        [Utils.BrowsableFlags(Utils.BrowsableFlagTypes.IgnoreInList)]
        [Utils.DisplayNameLocalized(38162)]
        public string AlfaSender
        {
            get { return _alfaSender; }
            set { _alfaSender = value; }
        }

        [Utils.BrowsableFlags(Utils.BrowsableFlagTypes.IgnoreInList)]
        [Utils.DisplayNameLocalized(38163)]
        public DateTime StartDate
        {
            // Defaults to the time of construction, not the time of sending, unless it is
            // reassigned.
            get { return _startDate; }
            set { _startDate = value; }
        }

        [Utils.BrowsableFlags(Utils.BrowsableFlagTypes.IgnoreInList)]
        [Utils.DisplayNameLocalized(38164)]
        public List<string> PhoneNumbers
        {
            get { return _phoneNumbers; }
            set { _phoneNumbers = value; }
        }

        [Utils.BrowsableFlags(Utils.BrowsableFlagTypes.IgnoreInList)]
        public string Error
        {
            get { return _error; }
            // StatusMessage is raised too, because the error label embeds this text.
            set
            {
                _error = value;
                RaisePropertyChanged("Error");
                RaisePropertyChanged("StatusMessage");
            }
        }


        /// <summary>
        /// Public, so callers can raise notifications for properties whose setters do not raise
        /// them, such as MessageText, PhoneNumbers or AlfaSender.
        /// </summary>
        public void RaisePropertyChanged(string propertyName)
        {
            // take a copy to prevent thread issues
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
