/*
 * Describes a contract group as an Id and Description pair, with list, quicksearch and report
 * flags on both; EntityContract holds one through its ContractGroup property. Unlike
 * EntityContract, it has no base class and no UniqueKeyId attribute.
 */
using Newtonsoft.Json;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    [ClassTranslation(37490, 37490)]
    public class EntityContractGroup
    {
        private int _id;
        private string _description;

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
    }
}
