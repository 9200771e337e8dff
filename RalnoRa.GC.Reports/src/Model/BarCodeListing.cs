/*
 * Turns the in-memory global barcode list into report rows. Refresh walks
 * GlobalVars.GlobalListItemBarcodeBE, copies each barcode's fields into a BarCodeListingData, adds
 * the matching item's description from GlobalVars.GlobalListItemBE and the barcode's attributes,
 * stores the rows in _values and then raises ReportRefreshed. The constructor reads the columns
 * once from the attributes on BarCodeListingData. GetQuery, GetValuesFromDataTable and SetValues
 * only hand the list in or out, so Values holds whatever Refresh or SetValues stored last.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Collections.ObjectModel;
using RalnoRa.Framework;
using RalnoRa.Utils;
using RalnoRa.Entities;
using System.ComponentModel;
using Localization = RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    using Utils = RalnoRa.Utils;
    /// <summary>
    /// One row per item barcode, with its quantity and retail and net prices; it carries the
    /// barcode's attributes through ItemAttributesHolder.
    /// </summary>
    [ClassTranslation(46995)]
    public class BarCodeListingData : ItemAttributesHolder
    {
        /// <summary>
        /// The key that Refresh uses to find the item's description; the cell links to the ItemBE
        /// entity with this key.
        /// </summary>
        [EntityLinkCellTemplate(typeof(ItemBE))]
        [DisplayNameLocalized(35197)]
        [ColumnWidth(100)]
        [ColumnCustomSort(ColumnCustomSort.ColumnCustomSortMode.OnlyColumn)]
        public String ItemKeyId { get; set; }

        /// <summary>
        /// Filled only by the item lookup in Refresh, so it stays null when the key is empty or no
        /// item has this key.
        /// </summary>
        [DisplayNameLocalized(31591)]
        [ColumnWidth(250)]
        public String ItemDescription { get; set; }

        [DisplayNameLocalized(32131)]
        [ColumnWidth(100)]
        public String BarCode { get; set; }

        [DisplayNameLocalized(31575)]
        [ColumnWidth(80)]
        public String BarcodeType { get; set; }

        [DisplayNameLocalized(32132)]
        [ColumnWidth(150)]
        public String Description { get; set; }

        [DisplayNameLocalized(31595)]
        [ColumnWidth(80)]
        [QuantityCellTemplate]
        public Decimal Quantity { get; set; }

        [DisplayNameLocalized(33316)]
        [ColumnWidth(100)]
        [AmountCellTemplate]
        public Decimal RetailPrice { get; set; }

        [DisplayNameLocalized(33317)]
        [ColumnWidth(100)]
        [AmountCellTemplate]
        public Decimal NetPrice { get; set; }
    }

    [ClassTranslation(46995)]
    [ReportDataType(typeof(BarCodeListingData))]
    public class BarCodeListing : ReportBase
    {
        /// <summary>
        /// Nothing is assigned here, so Values returns null until Refresh or SetValues has run.
        /// </summary>
        private List<BarCodeListingData> _values;
        private ObservableCollection<Column> _columns;

        /// <summary>
        /// Only the columns are prepared; no parameter groups are added and no data is loaded until
        /// Refresh.
        /// </summary>
        public BarCodeListing()
        {
            _columns = Utils.Extensions.GetColumns(typeof(BarCodeListingData));
        }
        
        public override string ColumnGenerator
        {
            get
            {
                return "columnGeneratorStyleWithWidth";
            }
        }
        public override string Name
        {
            get
            {
                return Localization.Language.Translate(44134);
            }
        }

        public override IList Values
        {
            get { return _values; }
        }

        public override Type ValuesType
        {
            get { return typeof(BarCodeListingData); }
        }

        /// <summary>
        /// Built from the in-memory global barcode and item lists rather than from SQL, which is
        /// why GetQuery returns null and GetValuesFromDataTable only returns the current list.
        /// </summary>
        public override void Refresh()
        {
            // A new list on each refresh, so rows from an earlier refresh are replaced rather than
            // added to.
            _values = new List<BarCodeListingData>();
            foreach (var barCodeList in GlobalVars.GlobalListItemBarcodeBE)
            {
                var dataRow = new BarCodeListingData()
                {
                    ItemKeyId = barCodeList.ItemKeyId,
                    BarCode = barCodeList.Barcode,
                    BarcodeType = barCodeList.BarcodeTypeDescription,
                    Description = barCodeList.Description,
                    Quantity = barCodeList.Quantity,
                    RetailPrice = barCodeList.RetailPrice,
                    NetPrice = barCodeList.NetPrice
                };     
                
                // Only items with a non-empty key are looked up; when no item matches, the
                // description stays null.
                if (dataRow.ItemKeyId != String.Empty)
                    dataRow.ItemDescription =  (GlobalVars.GlobalListItemBE.Find(x => x.KeyId == dataRow.ItemKeyId))?.Description;
                
                 // The attributes come from the barcode entry itself, not from the item, so the
                 // columns from ItemAttributesHolder show values for each barcode.
                 dataRow.Attributes = barCodeList.Attributes;

                _values.Add(dataRow);
            }
            if (ReportRefreshed != null)
                ReportRefreshed(this, EventArgs.Empty);
        }

        public override ReportQuery GetQuery()
        {
            return null;
        }
        /// <summary>
        /// The table argument is ignored; the rows come only from the last Refresh or SetValues.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable data)
        {
            return _values;
        }
        public override ObservableCollection<Column> Columns
        {
            get
            {
                return _columns;
            }
        }
        /// <summary>
        /// The cast throws InvalidCastException when the list passed in is not a
        /// List&lt;BarCodeListingData&gt;.
        /// </summary>
        public override void SetValues(IList values)
        {
            _values = (List<BarCodeListingData>)values;
        }
        public override String ReportGuid => "414F4272-05B4-47EC-819C-2405DDAA292E";
    }
}
