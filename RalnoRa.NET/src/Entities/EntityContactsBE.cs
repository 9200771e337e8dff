/*
 * Holds one contact record tied to an entity through EntityKeyId: names, phones, emails, address,
 * social handles, picture ids, coordinates, consent state and GDPR responses. Attributes on each
 * property set list and quick-search visibility, localized captions and cell templates.
 * EntityNameHolder, Country and the explicit IPersonalDataHolder.EntityId look the key up in
 * GlobalVars.GlobalDictionaryEntities to fetch the entity's name, country or Guid. The other
 * IPersonalDataHolder members choose a single email and, for PT contacts, a single mobile number
 * out of the several stored fields. Clone returns a shallow copy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using RalnoRa.Business;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    [ClassTranslation(38015)]
    [UniqueKeyId("Id")]
    [HasSensitiveData(false)]
    public class EntityContactsBE : ExtendableObject, RalnoRa.Entities.IEntityGeoLocalize, IPersonalDataHolder
    {
        private int _id;
        private string _entityKeyId;
        private string _name;
        private bool _sex;
        private DateTime _birthDate;
        private string _address;
        private string _phone1;
        private string _phone2;
        private string _mobilePhone1;
        private string _mobilePhone2;
        private string _mobilePhone3;
        private string _email1;
        private string _email2;
        private string _email3;
        private string _obs;
        private string _title;
        private string _postalCode;
        private string _state;
        private string _position;
        private DateTime _syncStamp;
        private string _faceBook;
        private string _linkedIn;
        private string _skype;
        private string _picturePath;
        private EntityContactType _entityType;
        private Guid _pictureId;
        private Guid _thumbId;
        private string _latitude;
        private string _longitude;
        private string _country; //Only as "alias" since Country is dectected by the EntityKeyId
        private Bitwise _sensitiveDataLevel;
        private EntityConsentmentState _entityConsentmentStatus;
        private string _idNumber;

        public EntityContactsBE()
        {
            // SyncStamp starts at the local time of construction (DateTime.Now, not UTC). Loaders
            // can overwrite it through SyncStamp.
            _syncStamp = DateTime.Now;
        }


        [BrowsableFlags(BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.IgnoreInList)]
        [DisplayNameLocalized(38016)]
        public int Id
        {
            set { _id = value; }
            get { return _id; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [DisplayNameLocalized(38017)]
        [SensitiveDataCellTemplate(typeof(Entity), "KeyId", "EntityKeyId")]
        public string EntityKeyId
        {
            set { _entityKeyId = value; }
            get { return _entityKeyId; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [DisplayNameLocalized(39493)]
        [ColumnWidth(200)]
        [SensitiveDataCellTemplate(typeof(Entity), "Name", "EntityKeyId")]
        public string EntityNameHolder
        {
            // Read-only and computed on every read. Nothing is cached.
            get
            {
                // Stays "" when the key is null or empty, when the global dictionary is null, or
                // when the key is not in it.
                string name = "";
                if (!string.IsNullOrEmpty(_entityKeyId) && GlobalVars.GlobalDictionaryEntities != null)
                {
                    if (GlobalVars.GlobalDictionaryEntities.ContainsKey(_entityKeyId))
                        name = GlobalVars.GlobalDictionaryEntities[_entityKeyId].Name;
                }
                return name;
            }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [DisplayNameLocalized(38018)]
        public string Title
        {
            set { _title = value; }
            get { return _title; }
        }


        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [DisplayNameLocalized(38019)]
        public string Name
        {
            set { _name = value; }
            get { return _name; }
        }


        /// <summary>
        /// Stored as a bool. GetSex turns it into the letter shown in lists.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
        [DisplayNameLocalized(38020)]
        public bool Sex
        {
            set { _sex = value; }
            get { return _sex; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [DisplayNameLocalized(38021)]
        [DateCellTemplate(false)]
        public DateTime BirthDate
        {
            set { _birthDate = value; }
            get { return _birthDate; }
        }


        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [DisplayNameLocalized(38022)]
        public string Address
        {
            set { _address = value; }
            get { return _address; }
        }


        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [DisplayNameLocalized(38023, "1")]
        public string Phone1
        {
            set { _phone1 = value; }
            get { return _phone1; }
        }


        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [DisplayNameLocalized(38023, "2")]
        public string Phone2
        {
            set { _phone2 = value; }
            get { return _phone2; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [DisplayNameLocalized(38024, "1")]
        [PhoneNumber()]
        public string MobilePhone1
        {
            set { _mobilePhone1 = value; }
            get { return _mobilePhone1; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [DisplayNameLocalized(38024, "2")]
        [PhoneNumber()]
        public string MobilePhone2
        {
            set { _mobilePhone2 = value; }
            get { return _mobilePhone2; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [DisplayNameLocalized(38024, "3")]
        [PhoneNumber()]
        public string MobilePhone3
        {
            set { _mobilePhone3 = value; }
            get { return _mobilePhone3; }
        }


        [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
        public string PicturePath
        {
            set { _picturePath = value; }
            get { return _picturePath; }
        }


        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [DisplayNameLocalized(38025, "1")]
        [MailToCellTemplate()]
        [ColumnWidth(200)]
        [EmailAddress()]
        public string Email1
        {
            set { _email1 = value; }
            get { return _email1; }
        }


        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [DisplayNameLocalized(38025, "2")]
        [MailToCellTemplate()]
        [ColumnWidth(200)]
        [EmailAddress()]
        public string Email2
        {
            set { _email2 = value; }
            get { return _email2; }
        }


        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [DisplayNameLocalized(38025, "3")]
        [MailToCellTemplate()]
        [ColumnWidth(200)]
        [EmailAddress()]
        public string Email3 
        {
            set { _email3 = value; }
            get { return _email3; }
        }


        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [DisplayNameLocalized(38026)]
        public string Obs
        {
            set { _obs = value; }
            get { return _obs; }
        }


        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [DisplayNameLocalized(38027)]
        public string PostalCode
        {
            set { _postalCode = value; }
            get { return _postalCode; }
        }


        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [DisplayNameLocalized(38028)]
        public string State
        {
            set { _state = value; }
            get { return _state; }
        }

        /// <summary>
        /// City and State share _state, so setting either one overwrites the other. Only State is
        /// shown in lists.
        /// </summary>
        [Browsable(false)]
        public string City
        {
            set { this._state = value; }
            get { return this._state; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists)]
        [DisplayNameLocalized(38029)]
        public string Position
        {
            set { _position = value; }
            get { return _position; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists)]
        [DisplayNameLocalized(38020)]
        public string GetSex
        {
            get
            {
                // true gives "F" and false gives "M". The default false therefore reads as "M".
                if (_sex == true)
                    return "F";
                else
                    return "M";
            }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists)]
        [DisplayNameLocalized(38021)]
        public string GetBirthDate
        {
            get
            {
                // An unset birth date is DateTime.MinValue and prints as "0001-01-01".
                return _birthDate.ToString("yyyy-MM-dd");
            }
        }

        [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
        public DateTime SyncStamp
        {
            set { _syncStamp = value; }
            get { return _syncStamp; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists)]
        [FacebookCellTemplate()]
        public string FaceBook
        {
            set { _faceBook = value; }
            get { return _faceBook; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists)]
        [LinkedInCellTemplate()]
        public string LinkedIn
        {
            set { _linkedIn = value; }
            get { return _linkedIn; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists)]
        [SkypeCellTemplate()]
        public string Skype
        {
            set { _skype = value; }
            get { return _skype; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists)]
        [EnumCellTemplate(typeof(EntityContactType),false,false)]
        [DisplayNameLocalized(38030)]
        public EntityContactType EntityType
        {
            get { return _entityType; }
            set { _entityType = value; }
        }

        [Browsable(false)]
        [EntityModelIgnore()]
        public Guid PictureId
        {
            set { _pictureId = value; }
            get { return _pictureId; }
        }

        [Browsable(false)]
        [EntityModelIgnore()]
        public Guid ThumbId
        {
            set { _thumbId = value; }
            get { return _thumbId; }
        }

        /// <summary>
        /// Built on each read. The image is fetched from PictureResourceManager by ThumbId, not
        /// PictureId. JsonIgnore keeps it out of Newtonsoft serialization.
        /// </summary>
        [Browsable(false)]
        [SensitiveDataCellTemplate()]
        [Newtonsoft.Json.JsonIgnore()]
        public Bitmap Picture
        {
            get
            {

                // An empty ThumbId returns null without calling the resource manager.
                if (ThumbId != Guid.Empty && ThumbId != null)
                    return PictureResourceManager.GetBitmap(ThumbId);
                else
                    return null;

            }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InEditViews)]
        [DisplayNameLocalized(38031)]
        [Latitude()]
        public string Latitude
        {
            // Latitude and Longitude both pass the value through StringUtils.ValidateStringLength
            // with a limit of 20 before storing it.
            set { _latitude = StringUtils.ValidateStringLength(value,20); }
            get { return _latitude; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InEditViews)]
        [DisplayNameLocalized(38032)]
        [Longitude()]
        public string Longitude
        {
            set { _longitude = StringUtils.ValidateStringLength(value,20); }
            get { return _longitude; }
        }

        [Browsable(false)]
        public string Country
        {
            set { _country = value; }
            get
            {
                // When the key is found, the getter overwrites _country with the entity's country,
                // so a value set earlier is only returned when the key is empty or absent.
                // Example: after Country = "ES", with an entity whose Country is "PT", a read
                // returns "PT" and keeps it.
                if (!string.IsNullOrEmpty(this._entityKeyId) && GlobalVars.GlobalDictionaryEntities.ContainsKey(this._entityKeyId))
                    _country = GlobalVars.GlobalDictionaryEntities[this._entityKeyId].Country;
                return _country;
            }
        }

        /// <summary>
        /// A null or 0 assigned through the setter is stored as 1, so the level never reads 0 after
        /// an assignment. The field itself starts at its default until first set.
        /// </summary>
        public Bitwise SensitiveDataLevel { get => _sensitiveDataLevel; set => _sensitiveDataLevel = value == null || value == 0 ? (Bitwise)1 : value; }

        [DBField("EntityConsentmentStatus")]
        public EntityConsentmentState EntityConsentmentStatus { get => _entityConsentmentStatus; set => _entityConsentmentStatus = value; }
        string IPersonalDataHolder.EntityId
        {
            get
            {
                // Builds "<entity Guid>.<Id>". For example, contact Id 42 gives the entity's Guid
                // text followed by ".42". A key missing from the dictionary gives "".
                if (GlobalVars.GlobalDictionaryEntities.ContainsKey(this._entityKeyId))
                    return GlobalVars.GlobalDictionaryEntities[this._entityKeyId].Guid.ToString() + "." + this._id.ToString();
                return "";
            }
        }

        /// <summary>
        /// The archive id is the entity key itself.
        /// </summary>
        string IPersonalDataHolder.DigitalArchiveId => this._entityKeyId.ToString();
        string IPersonalDataHolder.ContactName => Name;

        string IPersonalDataHolder.ContactEmail
        {
            get
            {
                string email = string.Empty;
                if (!string.IsNullOrWhiteSpace(Email1))
                {
                    email = Email1.Trim();
                }
                else if (!string.IsNullOrWhiteSpace(Email2))
                {
                    email = Email2.Trim();
                }
                else if (!string.IsNullOrWhiteSpace(Email3))
                {
                    email = Email3.Trim();
                }
                return email;
            }
        }

        string IPersonalDataHolder.ContactMobilePhoneNumber
        {
            get
            {

                string phone = string.Empty;
                // Only contacts whose Country reads "PT" can yield a number. Any other country
                // returns "". Country may be refreshed from the entity dictionary here.
                if (this.Country == "PT")
                {
                    // The fields are tried as Phone1, Phone2, MobilePhone1, MobilePhone2,
                    // MobilePhone3. A field is taken when its trimmed text has at least 9
                    // characters and its last 9 start with "9". Example: "+351 912345678" ends in
                    // "912345678" and is returned whole as trimmed. "213456789" starts with "2"
                    // and is skipped.
                    if (!string.IsNullOrWhiteSpace(Phone1) && Phone1.Trim().Length >= 9 && Phone1.Trim().Substring(Phone1.Trim().Length - 9).StartsWith("9"))
                    {
                        phone = Phone1.Trim();
                    }
                    else if (!string.IsNullOrWhiteSpace(Phone2) && Phone2.Trim().Length >= 9 && Phone2.Trim().Substring(Phone2.Trim().Length - 9).StartsWith("9"))
                    {
                        phone = Phone2.Trim();
                    }
                    else if (!string.IsNullOrWhiteSpace(MobilePhone1) && MobilePhone1.Trim().Length >= 9 && MobilePhone1.Trim().Substring(MobilePhone1.Trim().Length - 9).StartsWith("9"))
                    {
                        phone = MobilePhone1.Trim();
                    }
                    else if (!string.IsNullOrWhiteSpace(MobilePhone2) && MobilePhone2.Trim().Length >= 9 && MobilePhone2.Trim().Substring(MobilePhone2.Trim().Length - 9).StartsWith("9"))
                    {
                        phone = MobilePhone2.Trim();
                    }
                    else if (!string.IsNullOrWhiteSpace(MobilePhone3) && MobilePhone3.Trim().Length >= 9 && MobilePhone3.Trim().Substring(MobilePhone3.Trim().Length - 9).StartsWith("9"))
                    {
                        phone = MobilePhone3.Trim();
                    }
                }
                return phone;
            }
        }

        /// <summary>
        /// Not initialized by the constructor, so it is null until a caller assigns a list.
        /// </summary>
        public List<GDPREntityConsentmentResponse> Responses { get; set; }
       
        /// <summary>
        /// Always empty for contacts.
        /// </summary>
        string IPersonalDataHolder.ContactVat => "";
        
        public string ForgetfulnessReason { get; set; }
        public string IdNumber { get => _idNumber; set => _idNumber = value; }

        public EntityContactsBE Clone()
        {
            // MemberwiseClone is shallow: the copy shares the Responses list and reference fields
            // with the original.
            return (EntityContactsBE)MemberwiseClone();
        }
    }
}
