/*
 * One line of a sales document: item, quantity, price, discounts, tax, totals, stock movement, and
 * the batches, serial numbers and attributes attached to it. FillFromBody rebuilds a line from a
 * stored DocumentBodyBE row and looks the item up in the globally loaded item list.
 * SalesDocumentDetailExtensions.FillFromBodies then replaces the attributes, batches, serial
 * numbers and issues with data read from the detail tables. NetPrice and TaxIncludedPrice read
 * through Price, so they need a line that has been filled or given a Price.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class SalesDocumentDetail : DocumentDetail
    {

        public ItemDocAttributeInfo AttributesInfo { get; set; }
        public List<ItemBatch> Batches { get; set; }
        public List<SalesDocumentDetail> ChildDetails { get; set; }
        public List<SalesDocumentDetail> Components { get; set; }
        public ItemStock CurrentStock { get; set; }
        public int DestinationWarehouse { get; set; }
        public List<DocumentReferenceBE> DetailReferences { get; set; }
        public DiscountPercentage DiscountPercent { get; set; }
        public Guid DocumentGuid { get; set; }
        /// <summary>
        /// Fills the line from its stored row; the item comes from the loaded items.
        /// </summary>
        public void FillFromBody(ItemTransactionDocument document, DocumentBodyBE body)
        {
            // When a document is given, the line takes that document's Guid; otherwise it takes
            // the row's own DocumentGuid. The body must not be null in either case.
            this.DocumentGuid = document != null ? document.Guid : body.DocumentGuid;
            this.Guid = body.Guid;
            this.ItemKeyId = body.ItemKeyId;
            // Item stays unset when the row has no item key, when the global list is not loaded,
            // or when no loaded item has that KeyId (FirstOrDefault gives null). ItemKeyId is
            // copied in every case.
            if (body.ItemKeyId != null && GlobalVars.GlobalListItemBE != null)
                this.Item = GlobalVars.GlobalListItemBE.FirstOrDefault(x => x.KeyId == body.ItemKeyId);
            this.Quantity = body.Quantity;
            // Price, DiscountPercent and TaxValue are new objects on every fill, so objects held
            // from an earlier fill are not changed by a refill.
            this.Price = new Price { NetPrice = body.NetPrice, TaxIncludedPrice = body.RetailPrice };
            this.DiscountPercent = new DiscountPercentage
            {
                Percentage1 = body.DiscountPercent1,
                Percentage2 = body.DiscountPercent2,
                Percentage3 = body.DiscountPercent3
            };
            // Carries both the main tax and a second tax (id, rate, amount) from the row.
            this.TaxValue = new TaxValue
            {
                Id = body.TaxId,
                Tax = body.TaxValue,
                TaxCode = body.TaxCode,
                TaxType = body.TaxType,
                TaxAmount = body.TaxAmount,
                SecondaryId = body.SecondTaxId,
                SecondaryTax = body.SecondTaxValue,
                SecondaryTaxAmount = body.SecondTaxAmount
            };
            this.TotalAmount = body.TotalAmount;
            this.TotalNetAmount = body.TotalNetAmount;
            this.TotalTaxAmount = body.TotalTaxAmount;
            this.TotalIncome = body.TotalIncome;
            // The stored number is cast straight to the enum; a number with no named member is
            // kept as it is and raises no error.
            this.StockFlow = (StockFlow)body.StockFlow;
            this.OriginWarehouse = body.OriginWarehouse;
            this.DestinationWarehouse = body.DestinationWarehouse;
            this.TaxPointDate = body.TaxPointDate;
            // These two come from the row here; FillFromBodies may replace them with what it reads
            // from the detail tables.
            this.AttributesInfo = body.AttributesInfo;
            this.ListItemSerialNumber = body.ListItemSerialNumber;
        }
        public Guid Guid { get; set; }
        /// <summary>
        /// The salesman and the user who closed the document, copied from the header.
        /// </summary>
        public int SalesManId { get; set; }
        public int CloseUserId { get; set; }
        public bool HasAttributes()
        {
            // True only when there is at least one attribute; a null AttributesInfo or a null list
            // counts as none.
            return this.AttributesInfo != null && this.AttributesInfo.Attributes != null && this.AttributesInfo.Attributes.Count > 0;
        }
        public bool HasComponents { get; set; }
        public decimal HoldingTaxPercentage { get; set; }
        public bool IsNewSupplierItemKeyId { get; set; }
        public List<ItemAttributeElement> ItemAttributes { get; set; }
        public ItemGroupBE ItemGroup { get; set; }
        public List<ItemSerialNumber> ListItemSerialNumber { get; set; }
        public Price Price { get; set; }
        /// <summary>
        /// Adds a status flag to the line.
        /// </summary>
        public void SetStatus(ObjectStatus status)
        {
            // ORs the flag in, so flags already set stay set and none is ever cleared: for
            // example, flags 1 then 4 give 5.
            this.Status |= status;
        }

        public ObjectStatus Status { get; set; }
        /// <summary>
        /// Where the line stands while the document is built (AutoSaveProperty); none when loaded.
        /// </summary>
        public DetailStateType? State { get; set; }
        public StockFlow StockFlow { get; set; }
        public string SupplierItemKeyId { get; set; }
        public DateTime TaxPointDate { get; set; }
        public TaxValue TaxValue { get; set; }
        public List<TaxValue> TaxValues { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal TotalIncome { get; set; }
        public decimal TotalNetAmount { get; set; }
        public decimal TotalTaxAmount { get; set; }
        public decimal UnitPrice { get; set; }
        public string ComponentBelongs { get; set; }
        public decimal AverageCostPrice { get; set; }
        public decimal LastCostPrice { get; set; }
        public bool IsReturn { get; set; }
        public StockBehaviour StockBehavior { get; set; }

        public decimal NetPrice()
        {
            // Throws NullReferenceException when Price is null, as on a line never filled nor
            // given a Price; TaxIncludedPrice below does the same.
            return this.Price.NetPrice;
        }

        public decimal TaxIncludedPrice()
        {
            return this.Price.TaxIncludedPrice;
        }

        /// <summary>
        /// Gives the object one custom value "ExtraTableReferences.TABLE.Id" (0 when not set yet)
        /// for each extra table that documents may reference.
        /// </summary>
        public void AppendExtraTableReferences()
        {
            if (GlobalVars.GlobalDictionaryExtraTablesByType == null)
                return;
            // Takes tables from every type in the global dictionary and keeps those with
            // AllowInDocuments. The null check above makes the call do nothing before extra tables
            // are loaded.
            foreach (var table in GlobalVars.GlobalDictionaryExtraTablesByType.Values.SelectMany(x => x.Values).Where(x => x.AllowInDocuments))
            {
                // A table named Rooms gives the key "ExtraTableReferences.Rooms.Id". Existing keys
                // are left alone, so a value already set is not reset to 0 when the method runs
                // again.
                var key = "ExtraTableReferences." + table.Name + ".Id";
                if (!this.CustomValues.ContainsKey(key))
                    this[key] = 0;
            }
        }
    }
}
