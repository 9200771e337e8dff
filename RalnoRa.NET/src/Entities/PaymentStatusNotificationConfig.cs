/*
 * Holds notification settings for payment status changes. For each of three statuses (paid,
 * returned, returned with error) there is a send flag and a layout Guid for SMS and another pair
 * for email, plus three general flags. Every setter stores its value and then raises
 * PropertyChanged with the property's name, so subscribers see each change. Serialize and
 * Deserialize round-trip the settings as JSON with Newtonsoft.Json; Deserialize assigns through
 * the setters, so loading also notifies subscribers.
 */
using System;
using System.ComponentModel;

namespace RalnoRa.Entities
{
    public class PaymentStatusNotificationConfig : IConfig, INotifyPropertyChanged
    {
        /// <summary>
        /// The fields come in pairs: a send flag and the layout Guid it uses, one pair per channel
        /// and status.
        /// </summary>
        private bool _sendSMSToPaidStatus;
        private Guid _sMSLayoutToPaidStatus;

        private bool _sendSMSToReturnedStatus;
        private Guid _sMSLayoutToReturnedStatus;

        private bool _sendSMSToReturnedWithErrorStatus;
        private Guid _sMSLayoutToReturnedWithErrorStatus;

        private bool _sendEmailToPaidStatus;
        private Guid _emailLayoutToPaidStatus;

        private bool _sendEmailToReturnedStatus;
        private Guid _emailLayoutToReturnedStatus;

        private bool _sendEmailToReturnedWithErrorStatus;
        private Guid _emailLayoutToReturnedWithErrorStatus;

        /// <summary>
        /// These three flags belong to no channel or status and have no layout Guid.
        /// </summary>
        private bool _showResume;

        private bool _sendToRelatedEntity;
        private bool _generateMBReference;
         
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when something has subscribed. It fires on every set, even
        /// when the new value equals the old one.
        /// </summary>
        private void PropertyChange(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        
        /// <summary>
        /// Fixed identifier returned for every instance. As a get-only property it is written by
        /// Serialize but not read back by Deserialize.
        /// </summary>
        public string Id
        {
            get
            {
                return "PAYMENTSTATUSNOTIFICATIONCONFIG";
            }
        }

        public string SecondaryId
        {
            get
            {
                return "";
            }
        }

        /// <summary>
        /// Each flag and its layout are independent properties: turning the flag off leaves the
        /// layout Guid as it was, and nothing here checks the Guid.
        /// </summary>
        public bool SendSMSToPaidStatus
        {
            get { return _sendSMSToPaidStatus; }
            set { _sendSMSToPaidStatus = value;
            // The name is a string literal, so renaming the property means updating it here as
            // well; the same holds for every setter below.
            PropertyChange("SendSMSToPaidStatus");
            }
        }

        public Guid SMSLayoutToPaidStatus
        {
            get { return _sMSLayoutToPaidStatus; }
            set { _sMSLayoutToPaidStatus = value;
                PropertyChange("SMSLayoutToPaidStatus");
            }
        }

        public bool SendSMSToReturnedStatus
        {
            get { return _sendSMSToReturnedStatus; }
            set { _sendSMSToReturnedStatus = value;
                PropertyChange("SendSMSToReturnedStatus");
            }
        }

        public Guid SMSLayoutToReturnedStatus
        {
            get { return _sMSLayoutToReturnedStatus; }
            set { _sMSLayoutToReturnedStatus = value;
                PropertyChange("SMSLayoutToReturnedStatus");
            }
        }

        public bool SendSMSToReturnedWithErrorStatus
        {
            get { return _sendSMSToReturnedWithErrorStatus; }
            set { _sendSMSToReturnedWithErrorStatus = value;
                PropertyChange("SendSMSToReturnedWithErrorStatus");
            }
        }

        public Guid SMSLayoutToReturnedWithErrorStatus
        {
            get { return _sMSLayoutToReturnedWithErrorStatus; }
            set { _sMSLayoutToReturnedWithErrorStatus = value;
                PropertyChange("SMSLayoutToReturnedWithErrorStatus");
            }
        }

        public bool SendEmailToPaidStatus
        {
            get { return _sendEmailToPaidStatus; }
            set { _sendEmailToPaidStatus = value;
                PropertyChange("SendEmailToPaidStatus");
            }
        }

        public Guid EmailLayoutToPaidStatus
        {
            get { return _emailLayoutToPaidStatus; }
            set { _emailLayoutToPaidStatus = value;
                PropertyChange("EmailLayoutToPaidStatus");
            }
        }

        public bool SendEmailToReturnedStatus
        {
            get { return _sendEmailToReturnedStatus; }
            set { _sendEmailToReturnedStatus = value;
                PropertyChange("SendEmailToReturnedStatus");
            }
        }

        public Guid EmailLayoutToReturnedStatus
        {
            get { return _emailLayoutToReturnedStatus; }
            set { _emailLayoutToReturnedStatus = value;
                PropertyChange("EmailLayoutToReturnedStatus");
            }
        }

        public bool SendEmailToReturnedWithErrorStatus
        {
            get { return _sendEmailToReturnedWithErrorStatus; }
            set { _sendEmailToReturnedWithErrorStatus = value;
                PropertyChange("SendEmailToReturnedWithErrorStatus");
            }
        }

        public Guid EmailLayoutToReturnedWithErrorStatus
        {
            get { return _emailLayoutToReturnedWithErrorStatus; }
            set { _emailLayoutToReturnedWithErrorStatus = value;
                PropertyChange("EmailLayoutToReturnedWithErrorStatus");
            }
        }

        public bool ShowResume
        {
            get { return _showResume; }
            set { _showResume = value;
                PropertyChange("ShowResume");
            }
        }

        public bool SendToRelatedEntity
        {
            get { return _sendToRelatedEntity; }
            set { _sendToRelatedEntity = value;
                PropertyChange("SendToRelatedEntity");
            }
        }

        public bool GenerateMBReference
        {
            get { return _generateMBReference; }
            set
            {
                _generateMBReference = value;
                PropertyChange("GenerateMBReference");
            }
        }
  
        /// <summary>
        /// Writes every public property, including Id and SecondaryId, as one JSON object; the
        /// PropertyChanged event is not written.
        /// </summary>
        public string Serialize()
        {
            if (this != null)
                return Newtonsoft.Json.JsonConvert.SerializeObject(this);
            return string.Empty;
        }

        /// <summary>
        /// Parses into a temporary instance first, so malformed JSON or a null result returns false
        /// with no property touched. On success all fifteen values are copied through the setters,
        /// raising fifteen PropertyChanged events. An exception thrown by a handler is caught as
        /// well, returning false with the earlier properties already updated.
        /// </summary>
        public bool Deserialize(string objectString)
        {
            try
            {
                PaymentStatusNotificationConfig p = Newtonsoft.Json.JsonConvert.DeserializeObject<PaymentStatusNotificationConfig>(objectString);
                if (p != null)
                {
                    this.SendSMSToPaidStatus = p.SendSMSToPaidStatus;
                    this.SMSLayoutToPaidStatus = p.SMSLayoutToPaidStatus;
                    this.SendSMSToReturnedStatus = p.SendSMSToReturnedStatus;
                    this.SMSLayoutToReturnedStatus = p.SMSLayoutToReturnedStatus;
                    this.SendSMSToReturnedWithErrorStatus = p.SendSMSToReturnedWithErrorStatus;
                    this.SMSLayoutToReturnedWithErrorStatus = p.SMSLayoutToReturnedWithErrorStatus;
                    this.SendEmailToPaidStatus = p.SendEmailToPaidStatus;
                    this.EmailLayoutToPaidStatus = p.EmailLayoutToPaidStatus;
                    this.SendEmailToReturnedStatus = p.SendEmailToReturnedStatus;
                    this.EmailLayoutToReturnedStatus = p.EmailLayoutToReturnedStatus;
                    this.SendEmailToReturnedWithErrorStatus = p.SendEmailToReturnedWithErrorStatus;
                    this.EmailLayoutToReturnedWithErrorStatus = p.EmailLayoutToReturnedWithErrorStatus;
                    this.ShowResume = p.ShowResume;
                    this.SendToRelatedEntity = p.SendToRelatedEntity;
                    // A property added to this class must also be copied here, or it will be saved
                    // but never loaded.
                    this.GenerateMBReference = p.GenerateMBReference;
                    return true;
                }
            }
            catch (Exception)
            {
                // Catches every exception type, so callers see only the false result and never the
                // cause.
                return false;
            }
            return false;
        }
    }
}
