/*
 * Holds one stored line of a document, carrying the document's keys (Guid, type, series, number)
 * beside the line's own item, quantity, prices, discounts, taxes and totals.
 * FillFromSalesDocumentDetail builds a row from a sales line and its transaction, reading terminal
 * and bar from IniFile; the three-argument form links a component row to its parent through
 * ParentGuid, and the two-argument form passes the line as its own parent so ParentGuid stays
 * empty. Clone copies a line together with its ChildList tree, optionally giving the copies new
 * Guids.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class DocumentBodyBE
    {
        public string AttributesCode { get; set; }
        public ItemDocAttributeInfo AttributesInfo { get; set; }
        public decimal AverageCostPrice { get; set; }
        public int Bar { get; set; }
        /// <summary>
        /// ChildList starts as an empty list, so a new line has no children and Clone has a list to
        /// walk.
        /// </summary>
        public List<DocumentBodyBE> ChildList { get; set; } = new List<DocumentBodyBE>();
        /// <summary>
        /// A copy of the line; with newGuid the copy gets its own Guid, so it can be saved as a
        /// new row.
        /// </summary>
        public DocumentBodyBE Clone(bool newGuid = false)
        {
            // MemberwiseClone copies every field shallowly, so reference fields such as
            // AttributesInfo, ItemBatch, ListItemSerialNumber and OrderReferences still point at
            // the same objects as the original.
            var clone = (DocumentBodyBE)this.MemberwiseClone();
            // ChildList is rebuilt by cloning each child recursively, so changing the copy's
            // children leaves this line's children alone; passing newGuid down gives every
            // descendant a new Guid too.
            if (this.ChildList != null)
                clone.ChildList = this.ChildList.Select(x => x.Clone(newGuid)).ToList();
            // Without newGuid the copy and all its children keep the original Guid and ParentGuid
            // values, so the copied tree matches the stored rows one for one.
            if (newGuid)
            {
                // The new Guid is made after the children are cloned, so each child's ParentGuid
                // must be repointed to it here; grandchildren were already repointed by their own
                // parent's Clone call.
                clone.Guid = Guid.NewGuid();
                if (clone.ChildList != null)
                    clone.ChildList.ForEach(x => x.ParentGuid = clone.Guid);
            }
            return clone;
        }
        public int CloseUserId { get; set; }
        public DateTime ClosedDate { get; set; }
        public decimal Commission { get; set; }
        public DateTime CreationDate { get; set; }
        public int CreationUserId { get; set; }
        public int CurrencyId { get; set; }
        public decimal CurrencyRate { get; set; }
        public bool Deleted { get; set; }
        public DateTime DeletedDate { get; set; }
        public int DestinationWarehouse { get; set; }
        public string Discount { get; set; }
        public decimal DiscountPercent1 { get; set; }
        public decimal DiscountPercent2 { get; set; }
        public decimal DiscountPercent3 { get; set; }
        public decimal DiscountValue { get; set; }
        public Guid DocumentGuid { get; set; }
        public int DocumentTypeId { get; set; }
        public string EntityKeyId { get; set; }
        /// <summary>
        /// Fills the row to be stored for a document line.
        /// </summary>
        public void FillFromSalesDocumentDetail(SalesDocumentDetail detail, ItemTransactionDocument transaction)
        {
            // Passing the same object as parent and detail marks the row as top-level: the other
            // overload compares them with ReferenceEquals and leaves ParentGuid empty.
            FillFromSalesDocumentDetail(detail, detail, transaction);
        }

        /// <summary>
        /// Fills the row of a component of a composite line: the values come from the component,
        /// and the row hangs under the parent line.
        /// </summary>
        public void FillFromSalesDocumentDetail(SalesDocumentDetail parent, SalesDocumentDetail detail, ItemTransactionDocument transaction)
        {
            // Document-level keys come from the transaction, so every row filled from the same
            // transaction shares DocumentGuid, type, series and number.
            this.DocumentGuid = transaction.Guid;
            this.DocumentTypeId = transaction.Type;
            this.SerieId = transaction.Series;
            this.Number = transaction.Number;
            // Terminal and bar come from the local IniFile settings, not from the transaction, so
            // a row takes the values of the terminal that fills it.
            this.Terminal = IniFile.Terminal;
            this.Bar = IniFile.TerminalConfiguration.Bar;
            this.EntityKeyId = transaction.Entity != null ? transaction.Entity.KeyId : null;
            // Both CreationDate and ClosedDate take transaction.CreateDate; no separate closing
            // time is used.
            this.CreationDate = transaction.CreateDate;
            this.ClosedDate = transaction.CreateDate;
            this.SessionDate = transaction.OsDate;
            // Currency and salesman are optional; when null, CurrencyId, CurrencyRate and
            // CreationUserId keep whatever this object already held, which is 0 on a new instance.
            if (transaction.Currency != null)
            {
                this.CurrencyId = transaction.Currency.Id;
                this.CurrencyRate = transaction.Currency.EuroConvertionRate;
            }
            if (transaction.SalesMan != null)
                this.CreationUserId = transaction.SalesMan.Id;
            this.Deleted = transaction.Deleted;

            // The line values from here on come from detail, not parent; for a component the
            // parent supplies only ParentGuid.
            this.Guid = detail.Guid;
            // For a top-level line parent and detail are the same object, so ParentGuid is
            // Guid.Empty; for a component it is the parent line's Guid, which is how the component
            // hangs under it.
            this.ParentGuid = ReferenceEquals(parent, detail) ? Guid.Empty : parent.Guid;
            this.ItemKeyId = detail.ItemKeyId;
            // Description, type and group are copied only when the item is loaded; otherwise they
            // keep their earlier values.
            if (detail.Item != null)
            {
                this.ItemDescription = detail.Item.Description;
                this.ItemType = detail.Item.ItemType;
                this.ItemGroupId = detail.Item.GroupId;
            }
            this.Quantity = detail.Quantity;
            // NetPrice takes the price without tax and RetailPrice the tax-included price.
            this.NetPrice = detail.Price.NetPrice;
            this.RetailPrice = detail.Price.TaxIncludedPrice;
            this.DiscountPercent1 = detail.DiscountPercent.Percentage1;
            this.DiscountPercent2 = detail.DiscountPercent.Percentage2;
            this.DiscountPercent3 = detail.DiscountPercent.Percentage3;
            // Without a TaxValue all eight tax fields below keep their earlier values.
            if (detail.TaxValue != null)
            {
                this.TaxId = detail.TaxValue.Id;
                this.TaxValue = detail.TaxValue.Tax;
                this.TaxCode = detail.TaxValue.TaxCode;
                this.TaxType = detail.TaxValue.TaxType;
                this.TaxAmount = detail.TaxValue.TaxAmount;
                this.SecondTaxId = detail.TaxValue.SecondaryId;
                this.SecondTaxValue = detail.TaxValue.SecondaryTax;
                this.SecondTaxAmount = detail.TaxValue.SecondaryTaxAmount;
            }
            // Total and TotalAmount both take detail.TotalAmount, so a filled row holds the same
            // figure in both.
            this.Total = detail.TotalAmount;
            this.TotalAmount = detail.TotalAmount;
            this.TotalNetAmount = detail.TotalNetAmount;
            this.TotalTaxAmount = detail.TotalTaxAmount;
            this.TotalIncome = detail.TotalIncome;
            // The stock flow is stored as its integer value.
            this.StockFlow = (int)detail.StockFlow;
            this.OriginWarehouse = detail.OriginWarehouse;
            this.DestinationWarehouse = detail.DestinationWarehouse;
            this.TaxPointDate = detail.TaxPointDate;
            this.AttributesInfo = detail.AttributesInfo;
            // AttributesCode is the key GetKey builds from the attribute list, or an empty string
            // when there is no attribute info.
            this.AttributesCode = detail.AttributesInfo != null ? ItemAttributeElement.GetKey(detail.AttributesInfo.Attributes) : string.Empty;
            // The list is assigned, not copied, so the row and the detail share the same list
            // object.
            this.ListItemSerialNumber = detail.ListItemSerialNumber;
        }
        public Guid Guid { get; set; }
        public decimal HeaderDiscountAmount { get; set; }
        public decimal HoldingTaxValue { get; set; }
        public int Id { get; set; }
        public int IdShop { get; set; }
        public OfferMethod IsOffer { get; set; }
        public ItemBatch ItemBatch { get; set; }
        public string ItemDescription { get; set; }
        public int ItemGroupId { get; set; }
        public string ItemKeyId { get; set; }
        public int ItemType { get; set; }
        public string ItemUnitDescriptionHolder { get; set; }
        public string ItemUnitHolder { get; set; }
        public decimal LastCostPrice { get; set; }
        public int LineNumber { get; set; }
        public List<ItemSerialNumber> ListItemSerialNumber { get; set; }
        public decimal Measure1 { get; set; }
        public decimal Measure2 { get; set; }
        public decimal Measure3 { get; set; }
        public decimal NetPrice { get; set; }
        public int NumDocCX { get; set; }
        public int Number { get; set; }
        public string Observation { get; set; }
        public int OrderNumber { get; set; }
        public List<OrderReference> OrderReferences { get; set; }
        public int OriginWarehouse { get; set; }
        public Guid ParentGuid { get; set; }
        public decimal PaymentDivisionDiscount { get; set; }
        public int PaymentType { get; set; }
        public string ProductDescription { get; set; }
        public decimal Quantity { get; set; }
        public int ReasonsCancellation { get; set; }
        public decimal RetailPrice { get; set; }
        public int SaleZoneAreaObjectId { get; set; }
        public decimal SecondTaxAmount { get; set; }
        public int SecondTaxId { get; set; }
        public decimal SecondTaxValue { get; set; }
        public int SerieId { get; set; }
        public int ServiceTaxUserId { get; set; }
        public decimal ServiceTaxValue { get; set; }
        public int Session { get; set; }
        public DateTime SessionDate { get; set; }
        public int Shift { get; set; }
        public int SortKey { get; set; }
        public int SortLevel { get; set; }
        public int SortNumber { get; set; }
        public int StockBehavior { get; set; }
        public int StockFlow { get; set; }
        public decimal TaxAmount { get; set; }
        public string TaxCode { get; set; }
        public string TaxDocDescriptionHolder { get; set; }
        public int TaxId { get; set; }
        public DateTime TaxPointDate { get; set; }
        public string TaxType { get; set; }
        public decimal TaxValue { get; set; }
        public int Terminal { get; set; }
        public decimal Total { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal TotalDiscounts { get; set; }
        public decimal TotalHoldingTaxes { get; set; }
        public decimal TotalIncome { get; set; }
        public decimal TotalNetAmount { get; set; }
        public decimal TotalTaxAmount { get; set; }
        public decimal TotalTaxes { get; set; }
        public string UnitOfMeasure { get; set; }
        public decimal VolumeCount { get; set; }
    }
}
