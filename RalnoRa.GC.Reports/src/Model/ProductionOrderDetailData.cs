/*
 * Describes one material line of a production order for a report grid, pairing values stored on
 * the line with values read live from the attached ProductionOrder. Derived properties read
 * ProductionOrder on every get and fall back to an empty string or zero while it is null, so
 * ProductionOrder should be set before the row is shown. Item descriptions come from the shared
 * GlobalVars.GlobalDictionaryItems lookup. The quantities chain together: the per-unit Quantity
 * times the order's produced quantity gives the line total, and that total scales the unit cost.
 */
using System;
using System.ComponentModel;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    public class ProductionOrderDetailData : ItemAttributesHolder
    {
        /// <summary>
        /// Shows the series and number joined by a slash, so series A and number 12 give "A/12".
        /// The link template refers to ProductionOrder.SerieId and ProductionOrder.Number by path,
        /// so those member names must stay in step.
        /// </summary>
        [DisplayNameLocalized("Production")]
        [ColumnWidth(60)]
        [EntityLinkCellTemplate(typeof(ProductionOrder), DocTypeField.SerieNumber, "ProductionOrder.SerieId", "ProductionOrder.Number")]
        public string SerieNumber
        {
            get
            {
                if (ProductionOrder != null)
                {
                    return ProductionOrder.SerieId + "/" + ProductionOrder.Number;
                }

                return string.Empty;
            }
        }

        [Browsable(false)]
        public Guid Guid { get; internal set; }

        [Browsable(false)]
        public Guid ProductionOrderGuid { get; internal set; }

        /// <summary>
        /// The link template names this property by string, so renaming it would break this link
        /// and the one on ProductionOrderItemDescription.
        /// </summary>
        [EntityLinkCellTemplate(typeof(ItemBE), "ProductionOrderItemKeyId")]
        [DisplayNameLocalized("Product")]
        public string ProductionOrderItemKeyId
        {
            get
            {
                if (ProductionOrder != null)
                {
                    return ProductionOrder.ItemKeyId;
                }
                return string.Empty;
            }
        }

        [EntityLinkCellTemplate(typeof(ItemBE), "ProductionOrderItemKeyId")]
        [DisplayNameLocalized("ProductDescription")]
        public string ProductionOrderItemDescription
        {
            get
            {
                // Looks up the order's item in the shared item dictionary each time the property
                // is read; an item missing from the dictionary shows an empty description.
                if (GlobalVars.GlobalDictionaryItems.ContainsKey(ProductionOrderItemKeyId))
                {
                    return GlobalVars.GlobalDictionaryItems[ProductionOrderItemKeyId].Description;
                }

                return string.Empty;
            }
        }

        [BrowsableFlags(BrowsableFlagTypes.GridList)]
        [DisplayNameLocalized("State")]
        [EnumCellTemplate(typeof(ProductionState))]
        public ProductionState ProductionOrderState { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.GridList)]
        [DisplayNameLocalized("Type")]
        [EnumCellTemplate(typeof(CompositeType))]
        public CompositeType ProductionOrderType { get; set; }

        /// <summary>
        /// Returns the planned quantity plus the deviation, so 100 planned with a deviation of -4
        /// gives 96.
        /// </summary>
        [DisplayNameLocalized("ProductionQuantity")]
        public decimal ProductionQuantity
        {
            get
            {
                if (ProductionOrder != null)
                {
                    return ProductionOrder.ProductionQuantity + ProductionOrder.ProductionDeviation;
                }

                return Decimal.Zero;
            }
        }

        [DisplayNameLocalized("PlannedQuantity")]
        public decimal ProductionPlannedQuantity
        {
            get
            {
                if (ProductionOrder != null)
                {
                    return ProductionOrder.ProductionQuantity;
                }

                return Decimal.Zero;
            }
        }

        [DisplayNameLocalized("Deviation")]
        public decimal ProductionDeviation
        {
            get
            {
                if (ProductionOrder != null)
                {
                    return ProductionOrder.ProductionDeviation;
                }

                return Decimal.Zero;
            }
        }

        [EntityLinkCellTemplate(typeof(ItemBE), "ItemKeyId")]
        [DisplayNameLocalized("KeyId")]
        public string ItemKeyId { get; internal set; }

        [EntityLinkCellTemplate(typeof(ItemBE), "ItemKeyId")]
        [DisplayNameLocalized("Description")]
        public string ItemDescription
        {
            get
            {
                // When an attribute code is set, its description is added on a second line below
                // the item description.
                if (GlobalVars.GlobalDictionaryItems.ContainsKey(ItemKeyId))
                {
                    if (string.IsNullOrEmpty(AttributeCode))
                    {
                        return GlobalVars.GlobalDictionaryItems[ItemKeyId].Description;
                    }
                    else
                    {
                        return GlobalVars.GlobalDictionaryItems[ItemKeyId].Description + "\n" + ItemAttributeElement.FromKey(AttributeCode).GetDescription(true);
                    }
                }

                return string.Empty;
            }
        }

        [DisplayNameLocalized("lbl_Quantity")]
        public decimal Quantity { get; internal set; }

        /// <summary>
        /// Gives the material needed for the whole order: a per-unit Quantity of 0.5 with a
        /// ProductionQuantity of 96 gives 48. It is zero while ProductionOrder is null.
        /// </summary>
        [DisplayNameLocalized("TotalDetailQuantity")]
        public decimal TotalDetailQuantity
        {
            get
            {
                return Quantity * ProductionQuantity;
            }
        }


        [DisplayNameLocalized("ActualStock")]
        [QuantityCellTemplate]
        public decimal ActualStock { get; set; }

        [QuantityCellTemplate]
        [DisplayName("Stock Diferencial")]
        public decimal DiferencialStock { get; set; }

        [Browsable(false)]
        public decimal MinimumStock { get; set; }

        [Browsable(false)]
        public decimal RestockStock { get; set; }

        [Browsable(false)]
        public DetailStateType DetailState { get; internal set; }

        [Browsable(false)]
        public StockFlow StockFlow { get; internal set; }
        
        [Browsable(false)]
        public StockBehaviour StockBehaviour { get; internal set; }

        [DisplayNameLocalized("ProductionWastage")]
        public bool IsWastedProduct { get; internal set; }

        [DisplayNameLocalized("lbl_Cost")]
        [AmountCellTemplate]
        public decimal ItemUnitPrice { get; internal set; }

        /// <summary>
        /// Continuing the example, a unit cost of 2 with a TotalDetailQuantity of 48 gives 96.
        /// </summary>
        [DisplayNameLocalized("DocumentDetailTotalPrice")]
        [AmountCellTemplate]
        public decimal ItemTotalCost
        {
            // The unit price is multiplied by TotalDetailQuantity, so the per-unit Quantity is
            // reflected in this cost.
            get
            {
                return ItemUnitPrice * TotalDetailQuantity;
            }
        }

        /// <summary>
        /// Source for every derived order value in this class; none of those properties caches, so
        /// changing this reference changes what they return at once.
        /// </summary>
        [Browsable(false)]
        public ProductionOrder ProductionOrder { get; set; }

        /// <summary>
        /// The warehouse name is set from outside, while the link uses MaterialsWarehouseId, which
        /// is read from ProductionOrder; this class does not keep the two in step.
        /// </summary>
        [EntityLinkCellTemplate(typeof(WarehouseBE), "MaterialsWarehouseId")]
        [DisplayNameLocalized("MaterialWarehouse")]
        public string MaterialsWarehouse { get; set; }

        /// <summary>
        /// Offered as a filter field only, not as a column; it is zero while no order is attached.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.Filter)]
        public int MaterialsWarehouseId
        {
            get
            {
                if (ProductionOrder != null)
                {
                    return ProductionOrder.MaterialsWarehouseId;
                }

                return 0;
            }
        }

        [EntityLinkCellTemplate(typeof(WarehouseBE), "ProductionWarehouseId")]
        [DisplayNameLocalized("ProductionLocale")]
        public string ProductionWarehouse { get; set; }

        /// <summary>
        /// Same pattern as MaterialsWarehouseId, and the link on ProductionWarehouse names this
        /// property by string.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.Filter)]
        public int ProductionWarehouseId
        {
            get
            {
                if (ProductionOrder != null)
                {
                    return ProductionOrder.ProductionWarehouseId;
                }

                return 0;
            }
        }

        [EntityLinkCellTemplate(typeof(WarehouseBE), "FinalWarehouseId")]
        [DisplayNameLocalized("Warehouse")]
        public string FinalWarehouse { get; set; }

        /// <summary>
        /// Same pattern again; FinalWarehouse's link template depends on this property keeping its
        /// name.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.Filter)]
        public int FinalWarehouseId
        {
            get
            {
                if (ProductionOrder != null)
                {
                    return ProductionOrder.FinalWarehouseId;
                }
                return 0;
            }
        }
    }
}
