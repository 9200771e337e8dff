/*
 * Holds one report row (document, entity, item, quantity and stock figures) whose attributes set
 * grid column headers, widths, links and visibility. Setting ItemKeyId looks the item up in a
 * shared global dictionary and caches the item and its display text, which the read-only Item and
 * ItemDescription return. No setter raises change notification; callers must invoke
 * RaisePropertyChanged.
 */
using System;
using System.ComponentModel;
using RalnoRa.Entities;
using RalnoRa.Utils;
using static RalnoRa.Utils.ColumnCustomSort;

namespace RalnoRa.GC.Reports.Model
{
    public class ProductionOrderNEDetailData : ItemAttributesHolder, INotifyPropertyChanged
    {
        /// <summary>
        /// Starts empty, so ItemDescription returns "" until an ItemKeyId is found in the
        /// dictionary.
        /// </summary>
        private String _itemDescription = string.Empty;
        private String _itemKeyId;
        private ItemBE _item;

        [Browsable(false)]
        public Guid DocumentGuid { get; set; }

        [EntityLinkCellTemplate(typeof(ItemTransactionDocument), "DocumentGuid")]
        [DisplayNameLocalized(StringId.TRXDocument)]
        public String DocumentDescription { get; set; }

        [DisplayNameLocalized(StringId.TRXDate)]
        public DateTime DocumentDate { get; set; }

        [Browsable(false)]
        public Guid DetailGuid { get; set; }

        [EntityType(typeof(Entity), "EntityKeyId", true)]
        [EntityLinkCellTemplate(typeof(Entity))]
        [ColumnCustomSort(ColumnCustomSortMode.CustomSort)]
        [DisplayNameLocalized(StringId.TRXEntity)]
        [ColumnWidth(60D)]
        public String EntityKeyId { get; set; }

        [DisplayNameLocalized(StringId.EntityName)]
        [ColumnWidth(120D)]
        [SensitiveDataCellTemplate(typeof(Entity), "Name", "EntityKeyId")]
        public String EntityName { get; set; }

        [EntityLinkCellTemplate(typeof(ItemBE), "ItemKeyId")]
        [DisplayNameLocalized(StringId.ItemKeyId)]
        public String ItemKeyId
        {
            get
            {
                return _itemKeyId;
            }
            set
            {
                _itemKeyId = value;
                // On a missing key, the cached item and description keep their earlier values
                // rather than being cleared.
                if (GlobalVars.GlobalDictionaryItems.ContainsKey(ItemKeyId))
                {
                    _item = GlobalVars.GlobalDictionaryItems[ItemKeyId];
                    // AttributeCode is read at this moment, so it must be set before ItemKeyId for
                    // the attribute line to appear; a later change is not reflected.
                    if (string.IsNullOrEmpty(AttributeCode))
                        _itemDescription = _item.Description;
                    else
                        _itemDescription = _item.Description + "\n" + ItemAttributeElement.FromKey(AttributeCode).GetDescription(true);
                }
            }
        }

        [EntityLinkCellTemplate(typeof(ItemBE), "ItemKeyId")]
        [DisplayNameLocalized(StringId.ItemDescription)]
        public String ItemDescription => _itemDescription;


        [DisplayNameLocalized(StringId.Item)]
        [BrowsableFlags(BrowsableFlagTypes.InternalUsage)]
        public ItemBE Item =>  _item;

        [DisplayNameLocalized(StringId.TRXQuantity)]
        public Decimal Quantity { get; internal set; }

        [Browsable(false)]
        public Decimal ReferenceQuantity { get; set; }

        [DisplayNameLocalized(StringId.StockQuantity)]
        [QuantityCellTemplate]
        public Decimal ActualStock { get; set; }

        [Browsable(false)]
        public Decimal MinimumStock { get; set; }

        [Browsable(false)]
        public Decimal RestockStock { get; set; }


        // Implementação do INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(String propertyName)
        {
            // With no subscribers, the call does nothing.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public ProductionOrderNEDetailData Clone()
        {
            // The copy is shallow: it shares the cached item object and copies the current
            // PropertyChanged subscribers.
            return (ProductionOrderNEDetailData)base.MemberwiseClone();
        }
    }
}
