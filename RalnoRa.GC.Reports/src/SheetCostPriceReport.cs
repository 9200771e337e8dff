/*
 * Produces a cost sheet for each item from its composition. Every component line carries its
 * quantity and a price equal to quantity times the component's purchase price, and the item's
 * PurchasePrice is the sum of those prices. GetQuery joins items to itemscomposition and back to
 * items for the component prices. Refresh runs the query through ReportDataProvider, groups the
 * rows by parent item key in GetValuesFromDataTable and raises ReportRefreshed. Parent rows use
 * the columns of ItemsDataSheetGroup, and the nested component grid is bound through the
 * ItemsDataSheet property by a GridDetailDescriptor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports
{
    /// <summary>
    /// One component line under a parent item. Price holds the line's total cost, not a unit price.
    /// </summary>
    public class ItemsDataSheetData
    {
        [DisplayNameLocalized(31311)]
        [ColumnWidth(150)]
        [EntityLinkCellTemplate(typeof(ItemBE))]
        public string CompositionKeyId { get; set; }

        [DisplayNameLocalized(30010)]
        public string Description { get; set; }

        [DisplayNameLocalized(31595)]
        [QuantityCellTemplate(DecimalPlaces = 2)]
        public decimal Quantity { get; set; }

        [DisplayNameLocalized(39732)]
        [AmountCellTemplate()]
        public decimal Price { get; set; }
    }

    /// <summary>
    /// Parent item columns. In this report, PurchasePrice holds the summed component cost set by
    /// GetValuesFromDataTable.
    /// </summary>
    public class Items
    {
        [DisplayNameLocalized(14181)]
        [ColumnWidth(150)]
        [EntityLinkCellTemplate(typeof(ItemBE))]
        public string KeyId { get; set; }

        [DisplayNameLocalized(14444)]
        public string Description { get; set; }


        [DisplayNameLocalized(39732)]
        [AmountCellTemplate()]
        public decimal PurchasePrice { get; set; }
    }

    public class ItemsDataSheetGroup : Items
    {
        /// <summary>
        /// The property name must match the path given to the GridDetailDescriptor in the report's
        /// constructor.
        /// </summary>
        public List<ItemsDataSheetData> ItemsDataSheet { get; set; }
    }

    [ReportDataType(typeof(ItemsDataSheetData))]
    [ClassTranslation(46929)]
    public class SheetCostPriceReport : ReportBase
    {

        private readonly ObservableCollection<Column> _columns;

        private ObservableCollection<DetailDescriptor> _bindingDetailDescriptor;

        private List<ItemsDataSheetGroup> _values = new List<ItemsDataSheetGroup>();

        public SheetCostPriceReport()
        {
           
            _columns = Extensions.GetColumns(typeof(ItemsDataSheetGroup));

            _bindingDetailDescriptor = new ObservableCollection<DetailDescriptor>()
            {
                new GridDetailDescriptor("ItemsDataSheet", Extensions.GetColumns(typeof(ItemsDataSheetData)), Language.Translate(46930))
                {
                    ModelType = typeof(ItemsDataSheetData),
                    UseGeneratorStyleWithWidth = true,
                }
            };
        }

        /// <summary>
        /// Any exception is logged and swallowed. In that case ReportRefreshed is not raised and
        /// _values keeps its previous contents.
        /// </summary>
        public override void Refresh()
        {
            try
            {
                var refreshedData = ReportDataProvider.GetInstance().ExecuteQuery(this.GetQuery(), this.ParameterGroups);
                if (refreshedData != null)
                    this._values = (List<ItemsDataSheetGroup>)this.GetValuesFromDataTable(refreshedData);

                this.ReportRefreshed?.Invoke(this, System.EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }

        public override string Name => Language.Translate(46929); // "Ficha de Custos";

        public override IList Values => this._values;

        public override Type ValuesType => typeof(ItemsDataSheetGroup);

        public override ReportQuery GetQuery()
        {
            // The Items alias keeps the parent description apart from the component's Description
            // column. The inner joins drop items without composition lines and components whose
            // key is not in items.
            return new ReportQuery()
            {
                Sql = @"
                   SELECT 
                        items.KeyId,
                        items.Description AS 'Items',
                        itemscomposition.CompositionKeyId,
                        itemscomposition.Description,
                        itemscomposition.Quantity,
                        items2.PurchasePrice
                   FROM 
                        items
                   INNER JOIN 
                        itemscomposition ON items.KeyId = itemscomposition.ItemKeyId
                   INNER JOIN 
                        items AS items2 ON itemscomposition.CompositionKeyId = items2.KeyId"
            };
        }

        /// <summary>
        /// Groups rows by parent KeyId, adding one component line per row. For example, components
        /// 2 × 3.50 and 1 × 4.00 give prices 7.00 and 4.00 and a PurchasePrice of 11.00. A null
        /// quantity or purchase price counts as 0, which makes that line's price 0. data must not
        /// be null.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable data)
        {
            var _process = new Dictionary<string, ItemsDataSheetGroup>();

            foreach (DataRow dr in data.Rows)
            {
                string itemKeyId = dr["KeyId"].ToString();

                // If the item is not in the dictionary, create a new ItemsDataSheetGroup
                if (!_process.TryGetValue(itemKeyId, out var itemsDataSheetGroup))
                {
                    // The first row of an item supplies its description; later rows for that item
                    // only add component lines.
                    itemsDataSheetGroup = _process[itemKeyId] = new ItemsDataSheetGroup()
                    {
                        KeyId = itemKeyId,
                        Description = dr["Items"].ToString(),
                        PurchasePrice = 0,
                        ItemsDataSheet = new List<ItemsDataSheetData>()
                    };
                }
                var quantity = dr.Field<decimal?>("Quantity") ?? 0;
                var purchasePrice = dr.Field<decimal?>("PurchasePrice") ?? 0;
                var itemsDataSheetData = new ItemsDataSheetData()
                {
                    CompositionKeyId = dr.Field<string>("CompositionKeyId"),
                    Description = dr.Field<string>("Description"),
                    Quantity = quantity,
                    Price = quantity * purchasePrice
                };
                itemsDataSheetGroup.PurchasePrice += itemsDataSheetData.Price;
                itemsDataSheetGroup.ItemsDataSheet.Add(itemsDataSheetData);
            }

            return _process.Values.ToList();
        }
        public override void SetValues(IList values)
        {
            _values = (List<ItemsDataSheetGroup>)values;
        }
        /// <summary>
        /// Fixed identifier for this report.
        /// </summary>
        public override string ReportGuid => "1A7A962B-27B5-4F9D-99CE-A38C2AC0225B";
        public override ObservableCollection<Column> Columns => _columns;
        public override ObservableCollection<DetailDescriptor> BindingDetailDescriptor { get => _bindingDetailDescriptor; set { _bindingDetailDescriptor = value; RaisePropertyChanged("BindingDetailDescriptor"); } }
        
    }
}
