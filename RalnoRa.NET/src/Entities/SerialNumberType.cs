/*
 * Describes a serial number type: an id, a description, the movement type it applies to, and up to
 * three identifiers. Each identifier has a flag marking it global, and the second and third each
 * also have a use flag. All properties are plain fields with no logic linking them, so clearing
 * UseIdentifier2 or UseIdentifier3 does not clear the matching identifier string. Every property
 * carries a localized display-name number, a column width, and BrowsableFlags that show it in
 * lists and quick searches.
 */
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    /// <summary>
    /// Instances are keyed on Id alone, with the second UniqueKeyId argument null. Synchronization
    /// goes through SerialNumberTypeSynchronizer.
    /// </summary>
    [UniqueKeyId(new string[] { "Id" }, null)]
    [ClassTranslation(39554)]
    [DataSyncProvider(typeof(RalnoRa.DataSync.Syncers.SerialNumberTypeSynchronizer))]
    public class SerialNumberType
    {
        // Id starts at 0 until assigned. The UniqueKeyId attribute above makes it the key.
        private int _id;

        private string _description;

        // New instances default MovementType to ItemMovementType.Entry instead of the enum's zero
        // value.
        private ItemMovementType _movementType = ItemMovementType.Entry;

        // Identifier1 has no matching use flag, unlike Identifier2 and Identifier3. All three
        // identifier strings are null until set.
        private string _identifier1;

        private bool _identifier1IsGlobal;

        // All use and IsGlobal flags start false. No setter checks another, so an identifier
        // string can hold text while its use flag is false.
        private bool _useIdentifier2;

        private string _identifier2;

        private bool _identifier2IsGlobal;

        private bool _useIdentifier3;

        private string _identifier3;

        private bool _identifier3IsGlobal;

        [DisplayNameLocalized(39555)]
        [ColumnWidth(50)]
        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        public int Id
        {
            get
            {
                return this._id;
            }
            set
            {
                this._id = value;
            }
        }

        // Id's column is 50 wide and MovementType's is 100. Description and every identifier
        // property use 150.
        [DisplayNameLocalized(39556)]
        [ColumnWidth(150)]
        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        public string Description
        {
            get
            {
                return this._description;
            }
            set
            {
                this._description = value;
            }
        }

        // EnumCellTemplate ties this column to the ItemMovementType enum, with both of its boolean
        // options passed as false.
        [DisplayNameLocalized(39524)]
        [ColumnWidth(100)]
        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [EnumCellTemplate(typeof(ItemMovementType), false, false)]
        public ItemMovementType MovementType
        {
            get
            {
                return this._movementType;
            }
            set
            {
                this._movementType = value;
            }
        }

        [DisplayNameLocalized(39557)]
        [ColumnWidth(150)]
        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        public string Identifier1
        {
            get
            {
                return this._identifier1;
            }
            set
            {
                this._identifier1 = value;
            }
        }

        [DisplayNameLocalized(39558)]
        [ColumnWidth(150)]
        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        public bool Identifier1IsGlobal
        {
            get
            {
                return this._identifier1IsGlobal;
            }
            set
            {
                this._identifier1IsGlobal = value;
            }
        }

        [DisplayNameLocalized(39559)]
        [ColumnWidth(150)]
        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        public bool UseIdentifier2
        {
            get
            {
                return this._useIdentifier2;
            }
            set
            {
                this._useIdentifier2 = value;
            }
        }

        [DisplayNameLocalized(39560)]
        [ColumnWidth(150)]
        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        public string Identifier2
        {
            get
            {
                return this._identifier2;
            }
            set
            {
                this._identifier2 = value;
            }
        }

        [DisplayNameLocalized(39561)]
        [ColumnWidth(150)]
        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        public bool Identifier2IsGlobal
        {
            get
            {
                return this._identifier2IsGlobal;
            }
            set
            {
                this._identifier2IsGlobal = value;
            }
        }

        [DisplayNameLocalized(39562)]
        [ColumnWidth(150)]
        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        public bool UseIdentifier3
        {
            get
            {
                return this._useIdentifier3;
            }
            set
            {
                this._useIdentifier3 = value;
            }
        }

        [DisplayNameLocalized(39563)]
        [ColumnWidth(150)]
        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        public string Identifier3
        {
            get
            {
                return this._identifier3;
            }
            set
            {
                this._identifier3 = value;
            }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches)]
        [DisplayNameLocalized(39564)]
        [ColumnWidth(150)]
        public bool Identifier3IsGlobal
        {
            get
            {
                return this._identifier3IsGlobal;
            }
            set
            {
                this._identifier3IsGlobal = value;
            }
        }
    }
}
