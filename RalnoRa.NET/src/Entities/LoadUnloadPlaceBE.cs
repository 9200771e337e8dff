/*
 * Holds one load or unload place as a mutable entity that can tell whether it was edited. The
 * constructor records a hash of the editable fields, and HasChanges recomputes that hash from the
 * same fields to compare against it. Address and State expose the Description and City fields
 * under the geolocation interface, and ToAddress copies the place into an Address object.
 * SyncStamp is set at construction but is left out of the hash, so changing it alone never affects
 * HasChanges.
 */
using System;
using System.ComponentModel;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.Entities
{
    /// <summary>
    /// Load or unload place, synced through LoadUnloadPlaceSynchronizer and keyed by Id.
    /// </summary>
    [ClassTranslation(31503)]
    [DataSyncProvider(typeof(RalnoRa.DataSync.Syncers.LoadUnloadPlaceSynchronizer))]
    [UniqueKeyId("Id")]
    public class LoadUnloadPlaceBE : ExtendableObject, IEntityGeoLocalize
    {
        #region Properties
        [BrowsableFlags(BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InLists)]
        [DisplayNameLocalized(31562)]
        [ColumnWidthAttribute(50)]
        public int Id {
            get { return _id; }
            // Id is one of the hashed fields, so assigning a different key after construction
            // normally makes HasChanges return true.
            set { _id = value; }
        }
        [BrowsableFlags(BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InLists)]
        [DisplayNameLocalized(31563)]
        [ColumnWidthAttribute(250)]
        public string Description {
            get { return _description; }
            set { _description = value; }
        }
        [Browsable(false)]
        public DateTime SyncStamp
        {
            get{return _syncStamp;}
            // SyncStamp is not in the state hash, so setting it never changes what HasChanges
            // returns.
            set { _syncStamp = value; }
        }
        [BrowsableFlags(BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InLists)]
        [DisplayNameLocalized(31564)]
        public string City {
            get { return _city; }
            set { _city = value; }
        }
        [BrowsableFlags(BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InLists)]
        [DisplayNameLocalized(31565)]
        [ColumnWidthAttribute(90)]
        public string PostalCode {
            get { return _postalCode; }
            set { _postalCode = value; }
        }
        [BrowsableFlags(BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InLists)]
        [DisplayNameLocalized(31566)]
        public string Country {
            get { return _country; }
            set { _country = value; }
        }
        [BrowsableFlags(BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InLists)]
        [DisplayNameLocalized(32096)]
        public int WarehouseId
        {
            get { return _warehouseId; }
            // WarehouseId is hashed but is not copied by ToAddress.
            set { _warehouseId = value; }
        }
        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InEditViews | BrowsableFlagTypes.DefaultNotVisibleInObject)]
        [DisplayNameLocalized(31288)]
        [Latitude]
        public string Latitude
        {
            get { return _latitude; }
            // Coordinates are kept as text and passed through ValidateStringLength with a limit of
            // 20.
            set { _latitude = StringUtils.ValidateStringLength(value, 20); }
        }
        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InEditViews | BrowsableFlagTypes.DefaultNotVisibleInObject)]
        [DisplayNameLocalized(31289)]
        [Longitude]
        public string Longitude
        {
            get { return _longitude; }
            // Longitude uses the same limit of 20 as Latitude, and both coordinate strings are
            // hashed, so editing either counts as a change.
            set { _longitude = StringUtils.ValidateStringLength(value, 20); }
        }
        #region IEntityGeoLocalize methods
        /// <summary>
        /// For geolocation, Address is the same field as Description. Setting either one changes
        /// both.
        /// </summary>
        [Browsable(false)]
        public string Address
        {
            get { return _description; }
            // Writing Address overwrites Description, and because _description is hashed,
            // HasChanges sees the edit.
            set { _description = value; }
        }
        /// <summary>
        /// State shares its field with City. ToAddress also fills StateOrProvince from City.
        /// </summary>
        [Browsable(false)]
        public string State
        {
            get { return _city; }
            set { _city = value; }
        }
        #endregion

        #endregion

        #region Atributos
        private int _id;
        private string _description;
        private DateTime _syncStamp;
        private string _city;
        private string _postalCode;
        private string _country;
        private int _warehouseId;
        private string _latitude;
        private string _longitude;
        /// <summary>
        /// Zero only until the constructor runs. All fields are still at their defaults then, so
        /// the baseline is the hash of an empty place, with Id 0 and null strings.
        /// </summary>
        private int _initialHashCode = 0;
        #endregion

        #region Constructors
        /// <summary>
        /// The hash is captured before SyncStamp is set. HasChanges compares the current hash
        /// against it.
        /// </summary>
        public LoadUnloadPlaceBE() {
            _initialHashCode = ComputeStateHash();
            _syncStamp = DateTime.Now;
        }
        #endregion

        #region Metodos

        /// <summary>
        /// Shallow copy. String fields are immutable, so the clone shares no mutable state.
        /// </summary>
        public LoadUnloadPlaceBE Clone()
        {
            // MemberwiseClone also copies _initialHashCode, so the clone compares against the
            // original's baseline rather than its own state at cloning time.
            LoadUnloadPlaceBE clone = (LoadUnloadPlaceBE)this.MemberwiseClone();

            return clone;
        }

        public bool HasChanges()
        {
            // Only the hashes are compared, so an edit that is later undone, such as City going
            // from "A" to "B" and back to "A", gives false again.
            if (_initialHashCode != ComputeStateHash())
            {
                return true;
            }
            return false;
        }

        private int ComputeStateHash()
        {
            // A field is tracked by HasChanges only if it appears in this list, and SyncStamp is
            // left out.
            return Hash.OfValues(_id, _description, _city, _postalCode, _country, _warehouseId, _latitude,
                _longitude);
        }

        /// <summary>
        /// Description becomes Line1, and City fills both City and StateOrProvince.
        /// </summary>
        public RalnoRa.Entities.Address ToAddress()
        {
            // Id, WarehouseId, Latitude and Longitude are not carried into the Address.
            RalnoRa.Entities.Address result = new RalnoRa.Entities.Address()
            {
                Line1 = Description,
                PostalCode = PostalCode,
                StateOrProvince = City,
                City = City,
                Country = Country
            };

            return result;
        }
        #endregion
    }
}
