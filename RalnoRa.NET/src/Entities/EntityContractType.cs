/*
 * Describes a contract type: an Id and Description, a Renewable flag, and two enum settings shown
 * through EnumCellTemplate. EntityContract refers to one of these through its ContractType
 * property.
 */
using Newtonsoft.Json;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    [ClassTranslation(37491, 37491)]
    public class EntityContractType
    {
        private int _id;
        private string _description;
        private bool _renewable;
        private RalnoRa.Utils.ContractServiceType _contractType;
        private RalnoRa.Utils.SimplePeriodicityType _periodicity;

        /// <summary>
        /// Id and Description use the same caption numbers as in EntityContractGroup, so both
        /// classes show the same headings for these columns.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InReports)]
        [DisplayNameLocalized(37415, null)]
        [ColumnWidth(75)]
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InReports)]
        [DisplayNameLocalized(37416, null)]
        [ColumnWidth(200)]
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InReports)]
        [DisplayNameLocalized(37488, null)]
        [ColumnWidth(75)]
        public bool Renewable
        {
            get { return _renewable; }
            set { _renewable = value; }
        }

        /// <summary>
        /// EnumCellTemplate is given the same enum type as the property, so changing Periodicity's
        /// type means changing the typeof argument as well.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InReports)]
        [DisplayNameLocalized(37489, null)]
        [ColumnWidth(75)]
        [EnumCellTemplate(typeof(SimplePeriodicityType), false, false)]
        public RalnoRa.Utils.SimplePeriodicityType Periodicity
        {
            get { return _periodicity; }
            set { _periodicity = value; }
        }

        /// <summary>
        /// This ContractType is a ContractServiceType enum, not the EntityContractType object that
        /// EntityContract.ContractType holds, so code touching both must not confuse the two
        /// same-named properties.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InReports)]
        [DisplayNameLocalized(37516, null)]
        [ColumnWidth(75)]
        [EnumCellTemplate(typeof(ContractServiceType), false, false)]
        public RalnoRa.Utils.ContractServiceType ContractType
        {
            get { return _contractType; }
            set { _contractType = value; }
        }
    }
}
