/*
 * Compares a stock document's quantities with the currently available stock and lists the lines
 * where they differ, with the deviation and its value at the line's unit price. All rows are
 * computed once in the constructor from the document details. There is no query:
 * GetValuesFromDataTable ignores its input and returns the stored list. GetGenericReport pairs the
 * document, as header, with these rows, and SetValues replaces the list.
 */
using RalnoRa.Business;
using RalnoRa.Entities;
using RalnoRa.GC.Reports.Model;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using System.Collections.Generic;
using System;
using System.Collections;
using System.Data;
using RalnoRa.Utils.Printing;

namespace RalnoRa.GC.Reports
{   
    [ClassTranslation(40474)]
    public class StockDeviationData : ItemAttributesHolder
    {
        [DisplayNameLocalized(31907)]
        public int Line { get; set; }

        [DisplayNameLocalized(35124)]
        [ColumnWidth(150)]
        [EntityLinkCellTemplate(typeof(ItemBE))]
        public string ItemKeyId { get; set; }

        [DisplayNameLocalized(36909)]
        public string ItemDescription { get; set; }

        [DisplayNameLocalized(33914)]
        [QuantityCellTemplate(Entities.EDocumentType.Stock)]
        public decimal AvailableQuantity { get; set; }

        [DisplayNameLocalized(10302)]
        [QuantityCellTemplate(Entities.EDocumentType.Stock)]
        public decimal DocumentQuantity { get; set; }

        /// <summary>
        /// Positive when the document holds more than is available. For example, document 10 and
        /// available 7 give 3, and with an AverageCostPrice of 2.50, TotalDeviationAmount is 7.50.
        /// </summary>
        [DisplayNameLocalized(20060)]
        [QuantityCellTemplate(Entities.EDocumentType.Stock)]
        public decimal Deviation => DocumentQuantity - AvailableQuantity;

        [DisplayNameLocalized(35677)]
        [AmountCellTemplate()]
        public decimal AverageCostPrice { get; set; }

        [DisplayNameLocalized(40521)]
        [AmountCellTemplate()]
        public decimal TotalDeviationAmount => Deviation * AverageCostPrice;
    }

    [ClassTranslation(40474)]
    [ReportDataType(typeof(StockDeviationData))]
    public class StockDeviationReport : ReportBase
    {

        private List<StockDeviationData> _values;

        private StockDocument document;

        /// <summary>
        /// index counts every detail, including skipped ones, so Line is the detail's 1-based
        /// position in the document. Removed details and details without stock flow are skipped,
        /// and a missing CurrentStock is filled through detailManager before it is read.
        /// </summary>
        public StockDeviationReport(SalesDocumentDetailManager detailManager, StockDocument stockDocument)
        {
            this.document = stockDocument;

            this.LockRefreshing = true;
            this._values = new List<StockDeviationData>();
            int index = 0;
            foreach (var detail in stockDocument.Details)
            {
                index++;

                if (detail.State == DetailStateType.Removed || detail.StockFlow == StockFlow.None) continue;

                if (detail.CurrentStock == null)
                {
                    detailManager.UpdateDetailStock(detail);
                }

                // Only lines whose quantity differs from the available quantity become rows.
                if (detail.Quantity != detail.CurrentStock.AvailableQuantity)
                {
                    // AverageCostPrice is taken from the detail's UnitPrice.
                    var model = new StockDeviationData()
                    {
                        Line = index,
                        ItemKeyId = detail.ItemKeyId,
                        ItemDescription = detail.Item?.Description,
                        DocumentQuantity = detail.Quantity,
                        AvailableQuantity = detail.CurrentStock.AvailableQuantity,
                        AverageCostPrice = detail.UnitPrice,
                    };

                    // Attributes are copied only when the detail has any.
                    if (detail.HasAttributes())
                        model.Attributes = detail.ItemAttributes;

                    this._values.Add(model);
                }
            }
        }

        public override bool HasGenericReport => true;

        public override GenericReport GetGenericReport()
        {
            return new GenericReport<StockDocument, StockDeviationData>()
            {
                Header = document,
                Details = _values
            };
            
        }

        public override string Name => Language.Translate(40474);

        public override IList Values => this._values;

        public override Type ValuesType => typeof(StockDeviationData);

        #region ReportBase

        /// <summary>
        /// No query.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            return null;
        }

        public override IList GetValuesFromDataTable(DataTable data)
        {
            return this._values;
        }

        public override void SetValues(IList values)
        {
            // Callers must pass a List<StockDeviationData>; any other IList makes the cast throw.
            this._values = (List<StockDeviationData>)values;
        }

        #endregion

    }
}
