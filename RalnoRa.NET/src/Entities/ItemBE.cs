/*
 * An item's master data as one flat object: identity, prices, taxes, stock and composite settings,
 * nutrition values, printing and display flags. Its few methods keep related values in step: the
 * two eco-tax checks split EcoTax items by EcoTaxValue, the availability setters keep
 * TemporarySaleUnavailable with UnavailableUntil and keep RestrictedAvailability as a bit per
 * document type, and Clone gives an editable copy. It extends ExtendableObject, whose custom
 * values Clone copies into a new dictionary so the copy's values can change apart from the
 * original's.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class ItemBE : ExtendableObject
    {
        public string AlternativeBarcodes { get; set; }
        public int AlternativeTaxId { get; set; }
        public bool AskingPrice { get; set; }
        /// <summary>
        /// Starts as a new object, so a freshly built item never has a null AttributeInfo; Clone
        /// shares this object with the copy.
        /// </summary>
        public ItemAttributeInfo AttributeInfo { get; set; } = new ItemAttributeInfo();
        public int AvailableOnline { get; set; }
        public decimal AverageCostPrice { get; set; }
        public string Barcode { get; set; }
        public int BarcodeAttributeMaskId { get; set; }
        public int BarcodeType { get; set; }
        public BatchType BatchType { get; set; }
        public VerifySalePrice BlockSalesBelowCostPrice { get; set; }
        public decimal Calories { get; set; }
        public decimal Capacity { get; set; }
        public int CapacityUnit { get; set; }
        public decimal CarbonHydrates { get; set; }
        /// <summary>
        /// Keyed by int; unlike AttributeInfo and ExtraInfo, this starts null until something
        /// assigns it.
        /// </summary>
        public Dictionary<int, ItemCategories> Categories { get; set; }
        public string CategoriesHolder { get; set; }
        public int CestCode { get; set; }
        public int Cfop { get; set; }
        public bool ClosedComposite { get; set; }
        public int CofinsInCode { get; set; }
        public decimal CofinsInTax { get; set; }
        public int CofinsOutCode { get; set; }
        public decimal CofinsOutTax { get; set; }
        public decimal Commission { get; set; }
        /// <summary>
        /// Starts null; Clone shares the same list with the copy.
        /// </summary>
        public List<CompositeDetail> CompositeDetails { get; set; }
        public CompositeDetailsPriceType CompositeDetailsPriceType { get; set; }
        public int CompositeNeededComponents { get; set; }
        public CompositePriceType CompositePriceType { get; set; }
        public int CompositeProductionDuration { get; set; }
        public decimal CompositeProductionQuantity { get; set; }
        public CompositeType CompositeType { get; set; }
        public DateTime CreationDate { get; set; }
        public decimal CurrentStock { get; set; }
        public string DefaultSupplierKeyId { get; set; }
        public string Description { get; set; }
        public bool Discontinued { get; set; }
        public int DocumentsPrintingOrder { get; set; }
        public decimal EcoTaxValue { get; set; }
        public bool ExcludeDetailOnDocs { get; set; }
        public int ExpireTime { get; set; }
        public PeriodicityUnity ExpireTimeUnit { get; set; }
        public string ExtraDescription { get; set; }
        /// <summary>
        /// Starts as a new object, like AttributeInfo, and Clone shares it with the copy.
        /// </summary>
        public ItemsExtraFieldsBE ExtraInfo { get; set; } = new ItemsExtraFieldsBE();
        public string ExtraTableType { get; set; }
        public decimal Fats { get; set; }
        public decimal FcpTax { get; set; }
        public int FirstIntervalPriceLine { get; set; }
        public int FirstIntervalTime { get; set; }
        public bool FixedCostPrice { get; set; }
        public decimal FixedWeight { get; set; }
        public bool FollowItem { get; set; }
        public string Formula { get; set; }
        public int GroupId { get; set; }
        public bool GroupOnAccount { get; set; }
        public bool GroupOnKitchen { get; set; }
        public bool GroupOnOrders { get; set; }
        public Guid Guid { get; set; }
        public int IcmsCode { get; set; }
        public decimal IcmsTax { get; set; }
        public int Id { get; set; }
        public string Image { get; set; }
        public int IpiCode { get; set; }
        public decimal IpiTax { get; set; }
        /// <summary>
        /// Printer1 to Printer20 are twenty flags, one per numbered printer, declared in string
        /// order (1, 10 to 19, 2, 20, 3 to 9).
        /// </summary>
        public bool IsFavorite { get; set; }
        /// <summary>
        /// An eco-tax item whose value is only shown on the document, not charged as a line.
        /// </summary>
        public bool IsInformativeEcoTax()
        {
            // The two eco-tax checks differ only in EcoTaxValue, so an EcoTax item is exactly one
            // of them: a value of 0 makes it informative, any other value, negative included,
            // undeductable; any other ItemType is neither.
            return this.ItemType == (int)RalnoRa.Utils.ItemType.EcoTax && this.EcoTaxValue == 0;
        }
        /// <summary>
        /// An eco-tax item charged with its own value, which takes no discount.
        /// </summary>
        public bool IsUndeductableEcoTax()
        {
            return this.ItemType == (int)RalnoRa.Utils.ItemType.EcoTax && this.EcoTaxValue != 0;
        }
        public List<ItemContractDetail> ItemContractDetails { get; set; }
        public ItemGroupBE ItemGroup { get; set; }
        /// <summary>
        /// Stored as an int and compared with RalnoRa.Utils.ItemType values through a cast, as the
        /// eco-tax checks do.
        /// </summary>
        public int ItemType { get; set; }
        public decimal KerbWeight { get; set; }
        public string KeyId { get; set; }
        public bool LocalPrinting { get; set; }
        public decimal MarginRef1 { get; set; }
        public decimal MarginRef2 { get; set; }
        public decimal MarginRef3 { get; set; }
        public decimal MarginRef4 { get; set; }
        public decimal MarginRef5 { get; set; }
        public decimal MaxDiscount { get; set; }
        public int MaxQuantityFractionated { get; set; }
        public decimal MaxValue { get; set; }
        public decimal Measure1 { get; set; }
        public decimal Measure2 { get; set; }
        public decimal Measure3 { get; set; }
        public int MinimumStockWarning { get; set; }
        public int NcmCode { get; set; }
        public int NcmRegion { get; set; }
        public int NegativeStockPermission { get; set; }
        /// <summary>
        /// NetPrice1 to NetPrice5, like RetailPrice, MarginRef, ShortName and Tax, come in five
        /// numbered lines, the same count ItemAttributePrices keeps per attribute combination with
        /// priceLine 1 to 5.
        /// </summary>
        public decimal NetPrice1 { get; set; }
        public decimal NetPrice2 { get; set; }
        public decimal NetPrice3 { get; set; }
        public decimal NetPrice4 { get; set; }
        public decimal NetPrice5 { get; set; }
        public bool NotMinConsumption { get; set; }
        public int OnDigitalMenu { get; set; }
        public int OrdersPrintingOrder { get; set; }
        public int PLU { get; set; }
        public Guid PictureId { get; set; }
        public int PisInCode { get; set; }
        public decimal PisInTax { get; set; }
        public int PisOutCode { get; set; }
        public decimal PisOutTax { get; set; }
        public decimal PreparationTime { get; set; }
        public bool Printer1 { get; set; }
        public bool Printer10 { get; set; }
        public bool Printer11 { get; set; }
        public bool Printer12 { get; set; }
        public bool Printer13 { get; set; }
        public bool Printer14 { get; set; }
        public bool Printer15 { get; set; }
        public bool Printer16 { get; set; }
        public bool Printer17 { get; set; }
        public bool Printer18 { get; set; }
        public bool Printer19 { get; set; }
        public bool Printer2 { get; set; }
        public bool Printer20 { get; set; }
        public bool Printer3 { get; set; }
        public bool Printer4 { get; set; }
        public bool Printer5 { get; set; }
        public bool Printer6 { get; set; }
        public bool Printer7 { get; set; }
        public bool Printer8 { get; set; }
        public bool Printer9 { get; set; }
        public int ProductionPrinter { get; set; }
        public int ProductionWarehouse { get; set; }
        public decimal Proteins { get; set; }
        public decimal PurchaseNetPrice { get; set; }
        public decimal PurchasePrice { get; set; }
        public ItemQuantityCalcMode QuantityCalcMode { get; set; }
        public bool QuantityFromBalance { get; set; }
        public int Remote1 { get; set; }
        public int Remote2 { get; set; }
        public int Remote3 { get; set; }
        public int Remote4 { get; set; }
        public int Remote5 { get; set; }
        public string ReplacementItem { get; set; }
        public bool ReplacementReportsIncluded { get; set; }
        public bool RequiresQuantity { get; set; }
        /// <summary>
        /// Item codes the program keeps for its own lines (e.g. online-order charges such as 9019),
        /// which orders may name without an item of that code existing.
        /// </summary>
        public static class Reserved
        {
            /// <summary>
            /// HashSet with its default comparer, so membership is an exact ordinal match: " 9019"
            /// or "09019" are not in the set.
            /// </summary>
            public static readonly HashSet<string> ReservedItems = new HashSet<string> { "9019" };
        }
        /// <summary>
        /// Bit mask written by SetUnavailabilityTo, one bit per EDocumentType value; 0 means no
        /// document type is restricted.
        /// </summary>
        public int RestrictedAvailability { get; set; }
        public decimal RetailPrice1 { get; set; }
        public decimal RetailPrice2 { get; set; }
        public decimal RetailPrice3 { get; set; }
        public decimal RetailPrice4 { get; set; }
        public decimal RetailPrice5 { get; set; }
        public decimal SaleComission { get; set; }
        public Guid SchedulerResource { get; set; }
        public int SecondIntervalPriceLine { get; set; }
        public int SecondIntervalTime { get; set; }
        public SerialNumberType SerialNumberType { get; set; }
        public bool ServiceTxAuto { get; set; }
        /// <summary>
        /// Marks the item as unavailable for sale for now; UnavailableUntil holds until when.
        /// </summary>
        public void SetTemporarySaleUnavailability(bool unavailable)
        {
            // Clearing resets UnavailableUntil to DateTime.MinValue; setting leaves
            // UnavailableUntil as it was, so the caller sets the date separately.
            this.TemporarySaleUnavailable = unavailable;
            if (!unavailable)
                this.UnavailableUntil = DateTime.MinValue;
        }

        /// <summary>
        /// Setting this directly does not touch UnavailableUntil;
        /// SetTemporarySaleUnavailability(false) also clears the date.
        /// </summary>
        public bool TemporarySaleUnavailable { get; set; }
        /// <summary>
        /// RestrictedAvailability holds one bit per document kind (EDocumentType) in which the
        /// item may not be used.
        /// </summary>
        public void SetUnavailabilityTo(EDocumentType documentType, bool unavailable)
        {
            // Example: an enum value of 3 gives flag 8; OR sets that bit, AND with its complement
            // clears only it, leaving other document types as they were. C# takes an int shift
            // count modulo 32, so only enum values 0 to 31 get distinct bits.
            int flag = 1 << (int)documentType;
            if (unavailable)
                this.RestrictedAvailability |= flag;
            else
                this.RestrictedAvailability &= ~flag;
        }
        public string ShortName1 { get; set; }
        public string ShortName2 { get; set; }
        public string ShortName3 { get; set; }
        public string ShortName4 { get; set; }
        public string ShortName5 { get; set; }
        public bool ShowComplements { get; set; }
        public bool StockControl { get; set; }
        public int StockType { get; set; }
        public Guid SyncGuid { get; set; }
        public DateTime SyncStamp { get; set; }
        public int Tax1 { get; set; }
        public int Tax2 { get; set; }
        public int Tax3 { get; set; }
        public int Tax4 { get; set; }
        public int Tax5 { get; set; }
        public bool TaxInclude { get; set; }
        public bool TaxOverProfit { get; set; }
        public decimal TaxRate { get; set; }
        public Guid ThumbId { get; set; }
        public DateTime UnavailableUntil { get; set; }
        public int UnitOfSale { get; set; }
        public string UnitOfSaleShortName { get; set; }
        public string Video { get; set; }
        public int VisibleOnAutoPLU { get; set; }
        public int VisibleOnDelivery { get; set; }
        public bool VisibleOnFamiN { get; set; }
        public int VisibleOnFamiX { get; set; }
        public int VisibleOnMobile { get; set; }
        public string WarningMessage { get; set; }
        public decimal WarningStock { get; set; }
        public string DefaultSupplierName { get; set; }

        /// <summary>
        /// A copy to change without touching this one (the cached item): the values are copied
        /// and the custom values get their own dictionary; lists and other objects are shared.
        /// </summary>
        public ItemBE Clone()
        {
            var clone = (ItemBE)MemberwiseClone();
            // The copy's dictionary compares keys case-insensitively; the constructor throws
            // ArgumentException if the source holds two keys that differ only in case.
            clone.CustomValues = new Dictionary<string, object>(CustomValues, StringComparer.InvariantCultureIgnoreCase);
            return clone;
        }
    }
}
