/*
 * MyXDCredentials is one stored credential for a smart connection: login data, terminal, expiry
 * and an optional authenticated device. Its setters raise change notifications for the display
 * properties that read them. CredentialDescription shows a translated label and the terminal
 * number, and CredentialExtraDescription picks a status line from Active, Device, Type, terminal
 * and Running. Members marked JsonIgnore are not written to JSON. IsEqual compares a chosen set of
 * fields, Clone also copies the device, and ServerOf maps a connection type to a server value.
 */
using System;
using Newtonsoft.Json;
using RalnoRa.Utils.Localization;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    [Serializable]
    public class MyXDCredentials : SmartConnection
    {
        private bool _isNew;
        private bool _isChanged;
        private string _credentialId;
        private string _username;
        private string _password;
        private int _terminal;
        private string _authorization;
        private bool _active;
        private long _expirationDate;
        private SmartConnectionType _type;
        private RalnoRa.Entities.DeviceAuth.DeviceAuthentication _device;

        [JsonIgnore]
        public bool IsNew { get => _isNew; set => _isNew = value; }
        [JsonIgnore]
        public bool IsChanged { get => _isChanged; set => _isChanged = value; }
        public string CredentialId { get => _credentialId; set => _credentialId = value; }
        public string Username { get => _username; set => _username = value; }
        public string Password { get => _password; set => _password = value; }
        /// <summary>
        /// CredentialDescription embeds the terminal number, so it is notified here.
        /// </summary>
        public int Terminal { get => _terminal; set { _terminal = value; RaisePropertyChanged("CredentialDescription"); } }
        public string Authorization { get => _authorization; set => _authorization = value; }
        
        public long ExpirationDate 
        { 
            get => _expirationDate; 
            set 
            { 
                // Both IsExpired and CredentialExtraDescription read _expirationDate, so both are
                // notified.
                _expirationDate = value; 
                RaisePropertyChanged("IsExpired");
                RaisePropertyChanged("CredentialExtraDescription");
            } 
        }
       
        /// <summary>
        /// Gets or sets the device.
        /// </summary>
        /// <value>The device.</value>
        public RalnoRa.Entities.DeviceAuth.DeviceAuthentication Device {
            get { return _device; }
            set { _device = value; }
        }

        /// <summary>
        /// Type of the smart conections
        /// </summary>
        /// <value>The connection type.</value>
        public override SmartConnectionType Type {
            get { return _type; }
            set { _type = value; }
        }

        /// <summary>
        /// First line only used to identify the credentials type
        /// </summary>
        /// <value>The credential description.</value>
        [JsonIgnore]
        public override string CredentialDescription { get => Language.Translate(4029) + " " + _terminal.ToString(); }
        /// <summary>
        /// Second line is used to show some extra information about the status of the connections
        /// </summary>
        /// <value>The credential extra description.</value>
        [JsonIgnore]
        public override string CredentialExtraDescription { 
            get
            {
                // The checks run in order. An active credential with a device shows the device
                // alias; otherwise an XDService credential gets a status text by terminal. Every
                // other case shows translation 44927 followed by the expiry time.
                if(Active && Device != null)
                {
                    return Device.Alias;
                }

                if(Type == SmartConnectionType.XDService)
                {
                    // Only a credential for this terminal, as IniFile.Terminal gives it, reports
                    // its own state. Running takes precedence over active, and neither gives
                    // 44925; a credential for another terminal gets 44926.
                    if(Terminal == IniFile.Terminal)
                    {
                        if(Running)
                        {
                            return Language.Translate(44923);
                        }
                        else if(_active)
                        {
                            return Language.Translate(44924);
                        }
                        else
                        {
                            return Language.Translate(44925);
                        }
                    }
                    else
                    {
                        return Language.Translate(44926);
                    }
                }
                  
                // The expiry goes through the FromUnix extension and is formatted with "g", the
                // current culture's short date and short time.
                return (Language.Translate(44927) + " " + new DateTime().FromUnix(_expirationDate).ToString("g"));
            }
        }

        /// <summary>
        /// Means that a plugin/service is currently connected
        /// </summary>
        /// <value><c>true</c> if active; otherwise, <c>false</c>.</value>
        public override bool Active { get => _active; set => _active = value; }

        /// <summary>
        /// A runtime flag that is not saved to JSON; within this class only
        /// CredentialExtraDescription reads it.
        /// </summary>
        [JsonIgnore]
        public bool Running { get; set; }

        /// <summary>
        /// Active credentials never expire
        /// </summary>
        /// <value><c>true</c> if this instance is expired; otherwise, <c>false</c>.</value>
        [JsonIgnore]
        public override bool IsExpired { 
            get 
            {
                // Expired means the current time, converted by ToUnix, has reached _expirationDate
                // (equal counts) and the credential isn't active. The setter discards its value,
                // so IsExpired can't be stored or forced.
                return( Extensions.ToUnix(new DateTime(), DateTime.Now) >= _expirationDate && !Active);
            } 
            set { }
        }

        public override bool IsEqual(object obj)
        {
            if (obj == null || (!(obj is MyXDCredentials)))
            {
                return false;
            }

            MyXDCredentials isEqual = (MyXDCredentials)obj;

            // Compares type, both flags, id, terminal, username and expiry; password,
            // authorization, Active and Running are not compared. Devices match when both are
            // null, or when both exist and their aliases are both null or equal strings. One
            // device null and the other not is unequal.
            return Type.Equals(isEqual.Type) &&
                   IsNew == isEqual.IsNew &&
                   IsChanged == isEqual.IsChanged &&
                   CredentialId == isEqual.CredentialId &&
                   Terminal == isEqual.Terminal &&
                   Username == isEqual.Username &&
                   ExpirationDate == isEqual.ExpirationDate && 
                   ( 
                        (Device == null && isEqual.Device == null) || 
                       
                        (
                            Device != null && isEqual.Device != null &&
                            ((Device.Alias == null && isEqual.Device.Alias == null) ||
                            (Device.Alias != null && Device.Alias.Equals(isEqual.Device.Alias)))
                        )
                   );
        }

        public override SmartConnection Clone()
        {
            // MemberwiseClone copies every field, including the base class's PropertyChanged
            // delegate, so the clone notifies the same handlers. The device is then cloned so that
            // edits to the copy's device don't reach this one.
            MyXDCredentials myObject = (MyXDCredentials)this.MemberwiseClone();

            if(this.Device != null)
            {
                myObject.Device = this.Device.Clone();
            }

            return myObject;
        }

        public static RalnoRa.Entities.SmartConnectionServer ServerOf(int type)
        {
            // The int is cast to SmartConnectionType without a range check. A value matching none
            // of the listed types gives None.
            return ServerOf((SmartConnectionType)type);
        }

        public static RalnoRa.Entities.SmartConnectionServer ServerOf(RalnoRa.Entities.SmartConnectionType type)
        {
            // XDOrders and KitchenDisplay map to XDPOS, and XDSAT maps to XDGC. XDItems, XDService
            // and XDMobilePOS map to Both, and anything else maps to None.
            if(type == SmartConnectionType.XDOrders || type == SmartConnectionType.KitchenDisplay)
            {
                return RalnoRa.Entities.SmartConnectionServer.XDPOS;
            }
            if(type == SmartConnectionType.XDSAT)
            {
                return RalnoRa.Entities.SmartConnectionServer.XDGC;
            }
            if(type == RalnoRa.Entities.SmartConnectionType.XDItems ||
               type == RalnoRa.Entities.SmartConnectionType.XDService || 
               type == RalnoRa.Entities.SmartConnectionType.XDMobilePOS)
            {
                return RalnoRa.Entities.SmartConnectionServer.Both;
            }
            return RalnoRa.Entities.SmartConnectionServer.None;
        }
    }
}
