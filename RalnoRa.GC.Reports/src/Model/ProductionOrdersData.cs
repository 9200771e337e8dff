/*
 * Holds one production order as a report grid row, with display driven by attributes. Properties
 * flagged Grid show as columns and Browsable(false) ones stay hidden. Properties flagged
 * ObjectDependency hold the ids that the EntityLinkCellTemplate attributes name through nameof.
 * SerieNumber and ItemDescription are computed from other properties on each read, not stored.
 */
using System;
using System.ComponentModel;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.Model
{
    public class ProductionOrdersData : ItemAttributesHolder
    {
        private int _number;
        private int _serieId;
        private string _itemKeyId;
        private string _observations;
        private DateTime _creationDate;
        private CompositeType _compositeType;
        private ProductionState _productionState;
        private int _materialsWarehouseId;
        private int _productionWarehouseId;
        private int _finalWarehouseId;
        private int _productionQuantity;
        private int _userId;
        private string _materialsWarehouse;
        private string _productionWarehouse;
        private string _finalWarehouse;
        private DateTime _productionDate;
        private DateTime _finalDate;
        private decimal _itemStock;

        /// <summary>
        /// Shows series and number as "serie/number", so series 3 and number 125 give "3/125". The
        /// link template is given SerieId and Number by name to locate the production order.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.Grid), DisplayNameLocalized(39771), ColumnWidth(60), EntityLinkCellTemplate(typeof(ProductionOrder), DocTypeField.SerieId, nameof(SerieId), nameof(Number))]
        public string SerieNumber => this.SerieId.ToString() + "/" + this.Number.ToString();

        /// <summary>
        /// Hidden from browsing, but read by SerieNumber and named in its link template.
        /// </summary>
        [Browsable(false)]
        public int Number { get => this._number; set => this._number = value; }

        [Browsable(false)]
        public int SerieId { get => this._serieId; set => this._serieId = value; }

        /// <summary>
        /// The description is looked up in GlobalVars.GlobalDictionaryItems on every read, and a
        /// key not present there yields string.Empty.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.Grid), EntityLinkCellTemplate(typeof(ItemBE), nameof(ItemKeyId)), DisplayNameLocalized(30129)]
        public string ItemDescription
        {
            get
            {
                if (GlobalVars.GlobalDictionaryItems.ContainsKey(this.ItemKeyId))
                {
                    return GlobalVars.GlobalDictionaryItems[this.ItemKeyId].Description;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Not a grid column itself. ItemDescription reads it, and its link template names it.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.ObjectDependency)]
        public string ItemKeyId { get => this._itemKeyId; set => this._itemKeyId = value; }

        [BrowsableFlags(BrowsableFlagTypes.Grid), DisplayNameLocalized(39772)]
        public int ProductionQuantity { get => this._productionQuantity; set => this._productionQuantity = value; }

        [BrowsableFlags(BrowsableFlagTypes.Grid), DisplayNameLocalized(38830), EnumCellTemplate(typeof(CompositeType))]
        public CompositeType CompositeType { get => this._compositeType; set => this._compositeType = value; }

        [BrowsableFlags(BrowsableFlagTypes.Grid), DisplayNameLocalized(38410), EnumCellTemplate(typeof(ProductionState))]
        public ProductionState ProductionState { get => this._productionState; set => this._productionState = value; }

        [BrowsableFlags(BrowsableFlagTypes.Grid), DisplayNameLocalized(39211)]
        public DateTime CreationDate { get => this._creationDate; set => this._creationDate = value; }

        [BrowsableFlags(BrowsableFlagTypes.Grid), DisplayNameLocalized(39601)]
        public DateTime ProductionDate { get => this._productionDate; set => this._productionDate = value; }

        [BrowsableFlags(BrowsableFlagTypes.Grid), DisplayNameLocalized(31843)]
        public DateTime FinalDate { get => this._finalDate; set => this._finalDate = value; }

        /// <summary>
        /// The warehouse name is shown in the grid and linked through MaterialsWarehouseId. The
        /// production and final warehouse pairs below follow the same pattern of name column plus
        /// hidden id.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.Grid), EntityLinkCellTemplate(typeof(WarehouseBE), nameof(MaterialsWarehouseId)), DisplayNameLocalized(39773)]
        public string MaterialsWarehouse { get => this._materialsWarehouse; set => this._materialsWarehouse = value; }

        [BrowsableFlags(BrowsableFlagTypes.ObjectDependency)]
        public int MaterialsWarehouseId { get => this._materialsWarehouseId; set => this._materialsWarehouseId = value; }

        [BrowsableFlags(BrowsableFlagTypes.Grid), EntityLinkCellTemplate(typeof(WarehouseBE), nameof(ProductionWarehouseId)), DisplayNameLocalized(39774)]
        public string ProductionWarehouse { get => this._productionWarehouse; set => this._productionWarehouse = value; }

        [BrowsableFlags(BrowsableFlagTypes.ObjectDependency)]
        public int ProductionWarehouseId { get => this._productionWarehouseId; set => this._productionWarehouseId = value; }

        [BrowsableFlags(BrowsableFlagTypes.Grid), EntityLinkCellTemplate(typeof(WarehouseBE), nameof(FinalWarehouseId)), DisplayNameLocalized(39775)]
        public string FinalWarehouse { get => this._finalWarehouse; set => this._finalWarehouse = value; }

        [BrowsableFlags(BrowsableFlagTypes.ObjectDependency)]
        public int FinalWarehouseId { get => this._finalWarehouseId; set => this._finalWarehouseId = value; }

        [Browsable(false)]
        public int UserId { get => this._userId; set => this._userId = value; }

        [BrowsableFlags(BrowsableFlagTypes.Grid), DisplayNameLocalized(37790), ColumnWidth(400), ColumnVisibleIndex(12)]
        public string Observations { get => this._observations; set => this._observations = value; }

        /// <summary>
        /// Carries no BrowsableFlags, unlike the Grid-flagged properties, and is shown with the
        /// quantity cell template.
        /// </summary>
        [DisplayNameLocalized(35201), QuantityCellTemplate()]
        public decimal ItemStock { get => this._itemStock; set => this._itemStock = value; }
    }
}
