/*
 * Records a new tax code for one item under a task Guid, with a flag for whether tax is included.
 * Two read-only properties build display text from global lists on each read: the item's
 * description, found by key, and the tax code's description, found by id. When the tax code is not
 * found, the text falls back to the bare number plus a translated message.
 */
using System;
using System.Linq;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    public class ItemTempTaxCode
    {
        private Guid _appTaskGuid;
        private string _itemKeyId;
        private bool _isTaxIncluded;
        private int _newTaxCode;

        public ItemTempTaxCode()
        {
        }

        [BrowsableFlags(Utils.BrowsableFlagTypes.IgnoreInList)]
        public Guid AppTaskGuid
        {
            get { return _appTaskGuid; }
            set { _appTaskGuid = value; }
        }

        [DisplayNameLocalized(35134)]
        [ColumnWidth(100)]
        [EntityLinkCellTemplate(typeof(ItemBE))]
        [EntityType(typeof(ItemBE), "KeyId", true)]
        public string ItemKeyId
        {
            get { return _itemKeyId; }
            set { _itemKeyId = value; }
        }

        [BrowsableFlags(Utils.BrowsableFlagTypes.IgnoreInList)]
        public bool IsTaxIncluded
        {
            get { return _isTaxIncluded; }
            set { _isTaxIncluded = value; }
        }

        [BrowsableFlags(Utils.BrowsableFlagTypes.InLists | Utils.BrowsableFlagTypes.InReports)]
        [TaxCellTemplate]
        [DisplayNameLocalized(38337)]
        public int NewTaxCode
        {
            get { return _newTaxCode; }
            set { _newTaxCode = value; }
        }

        [BrowsableFlags(Utils.BrowsableFlagTypes.InLists | Utils.BrowsableFlagTypes.InReports)]
        [DisplayNameLocalized(32239)]
        [ColumnWidth(150)]
        public string DescriptionHolder
        {
            get {
                // The first item with the exact key wins; when there is no match the result is ""
                // and not null.
                ItemBE item = GlobalVars.GlobalListItemBE.FirstOrDefault(o => o.KeyId == _itemKeyId);
                if (item != null)
                    return item.Description;
                else
                    return "";
            }
        }

        [BrowsableFlags(Utils.BrowsableFlagTypes.IgnoreInList)]
        public string NewTaxHolder
        {
            get
            {
                // For example, code 23 found with description "Normal" gives "23 - Normal"; when
                // 23 is missing, the result is "23 - " followed by the translation of text 43502.
                // The number always comes first, so the text is never empty.
                XConfigTaxCodeBE tc = GlobalVars.GlobalListTaxesCodes.FirstOrDefault(o => o.Id == _newTaxCode);
                if (tc != null)
                    return _newTaxCode.ToString() + " - " + tc.Description;
                else
                    return _newTaxCode.ToString() + " - " + Utils.Localization.Language.Translate(43502);
            }
        }
    }
}
