/*
 * Holds a unit of measure whose Formula is kept inside an owned ItemMeasures object, with
 * attributes that mark its key, its localized column titles and its synchronizer type. Change
 * tracking hashes six values in the constructor and hashes them again in HasChanges. Formula is
 * read through Measures, so a formula edited on the Measures object is caught, but no other state
 * of Measures is hashed. Clone copies the starting hash, so a clone reports changes measured
 * against the source's construction state.
 */
using RalnoRa.DataSync;
using RalnoRa.DataSync.Syncers;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    /// <summary>
    /// Unit of measure, unique by Id and synced through ItemUnitSynchronizer.
    /// </summary>
    [UniqueKeyId(new string[] { "Id" })]
    [ClassTranslation(36675, 32180)]
    [DataSyncProvider(typeof(ItemUnitSynchronizer))]
    public class ItemUnitBE
    {
        // Set once in the constructor and never updated, so HasChanges stays true after an edit
        // until every value is put back as it was.
        private int _initialHashCode;
        private int _id;
        private string _description;
        private string _shortName;
        private bool _useFormula;
        // Assigned by reference through the Measures setter, so a caller who keeps the object it
        // passed in can still change Formula from outside.
        private ItemMeasures _measures;
        private int _decimalPlaces;

        public ItemUnitBE()
        {
            // Measures is created here so Formula has somewhere to read and write from the start.
            _measures = new ItemMeasures();
            // Taken after _measures exists, so the formula term holds the starting formula of the
            // new Measures rather than the 0 used for a null Measures.
            _initialHashCode = ComputeValueHash();
        }

        private int ComputeValueHash()
        {
            // unchecked lets the multiply-add wrap on overflow instead of throwing when the build
            // checks arithmetic.
            unchecked
            {
                // With Id 0 and Description null, the first steps give 17*31+0=527 and then
                // 527*31+0=16337; a null string or a false flag adds 0 in the same way.
                int hash = 17;
                hash = hash * 31 + _id;
                hash = hash * 31 + (_description != null ? _description.GetHashCode() : 0);
                hash = hash * 31 + (_shortName != null ? _shortName.GetHashCode() : 0);
                hash = hash * 31 + (_useFormula ? 1 : 0);
                // Read through the property, so a null Measures adds 0 here instead of throwing.
                string formula = Formula;
                hash = hash * 31 + (formula != null ? formula.GetHashCode() : 0);
                hash = hash * 31 + _decimalPlaces;
                return hash;
            }
        }

        [DisplayNameLocalized(36666)]
        [BrowsableFlags(Utils.BrowsableFlagTypes.InLists | Utils.BrowsableFlagTypes.InQuicksearches)]
        [ColumnWidth(45)]
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        [DisplayNameLocalized(36667)]
        [BrowsableFlags(Utils.BrowsableFlagTypes.InLists | Utils.BrowsableFlagTypes.InQuicksearches)]
        [ColumnWidth(120)]
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        [DisplayNameLocalized(31643)]
        [BrowsableFlags(Utils.BrowsableFlagTypes.InLists | Utils.BrowsableFlagTypes.InQuicksearches)]
        [ColumnWidth(45)]
        public string ShortName
        {
            get { return _shortName; }
            set { _shortName = value; }
        }

        [DisplayNameLocalized(37285)]
        [BrowsableFlags(Utils.BrowsableFlagTypes.InLists | Utils.BrowsableFlagTypes.InQuicksearches)]
        [ColumnWidth(20)]
        public bool UseFormula
        {
            get { return _useFormula; }
            set { _useFormula = value; }
        }

        [DisplayNameLocalized(37284)]
        [BrowsableFlags(Utils.BrowsableFlagTypes.InLists | Utils.BrowsableFlagTypes.InQuicksearches)]
        [ColumnWidth(300)]
        public string Formula
        {
            // Formula lives inside Measures; if Measures is set to null, reads return null and
            // writes are dropped.
            get
            {
                if (_measures != null)
                {
                    return _measures.Formula;
                }
                return null;
            }
            set
            {
                if (_measures != null)
                {
                    _measures.Formula = value;
                }
            }
        }

        [DisplayNameLocalized(37320)]
        [BrowsableFlags(Utils.BrowsableFlagTypes.DefaultNotVisible)]
        public ItemMeasures Measures
        {
            get { return _measures; }
            set { _measures = value; }
        }

        [DisplayNameLocalized(15030)]
        [BrowsableFlags(Utils.BrowsableFlagTypes.DefaultNotVisible)]
        public int DecimalPlaces
        {
            get { return _decimalPlaces; }
            set { _decimalPlaces = value; }
        }


        // Measures is cloned as well so the copy's formula can be edited without touching the
        // source.
        public ItemUnitBE Clone()
        {
            ItemUnitBE unit = (ItemUnitBE)this.MemberwiseClone();
            // Throws if Measures has been set to null.
            unit.Measures = this.Measures.Clone();
            return unit;
        }

        // Two different states whose hashes collide would hide a change, and swapping Measures for
        // another object with the same formula reports no change.
        public bool HasChanges()
        {
            if (_initialHashCode != ComputeValueHash())
                return true;

            return false;
        }
    }
}
