namespace RalnoRa.GC.Reports.Model
{
    using Framework;
    using RalnoRa.Utils;
    using Entities;

    /// <summary>
    /// One row of the balance sheet. The balance and balance-type members are computed in the
    /// report after reading, not selected by the query.
    /// </summary>
    [ClassTranslation(31512)]
    public class CustomerBalanceSheetData
    {
        /// <summary>
        /// Gets or sets the entity key id.
        /// </summary>
        [DisplayNameLocalized(35189)]
        [EntityType(typeof(Entity), "CustomerKeyId", true)]
        [EntityLinkCellTemplateAttribute(typeof(Entity))]
        [ColumnCustomSort(ColumnCustomSort.ColumnCustomSortMode.Alphanumeric)]
        public string KeyId { get; set; }

        /// <summary>
        /// Gets or sets the entity description.
        /// </summary>
        [DisplayNameLocalized(35190)]
        [ColumnWidth(400)]
        [SensitiveDataCellTemplateAttribute(typeof(Entity), "Name", "KeyId")]
        public string EntityDescription { get; set; }

        /// <summary>
        /// Gets or sets the entity Vat.
        /// </summary>
        [DisplayNameLocalized(20002)]
        public string Vat { get; set; }

        /// <summary>
        /// Gets or sets the month credit.
        /// </summary>
        [DisplayNameLocalized(35191)]
        [AmountCellTemplateAttribute]
        public decimal MonthCredit { get; set; }

        /// <summary>
        /// Gets or sets the month debit.
        /// </summary>
        [DisplayNameLocalized(35192)]
        [AmountCellTemplateAttribute]
        public decimal MonthDebit { get; set; }

        /// <summary>
        /// Gets or sets the year credit.
        /// </summary>
        [DisplayNameLocalized(35193)]
        [AmountCellTemplateAttribute]
        public decimal YearCredit { get; set; }

        /// <summary>
        /// Gets or sets the year debit
        /// </summary>
        [DisplayNameLocalized(35194)]
        [AmountCellTemplateAttribute]
        public decimal YearDebit { get; set; }

        /// <summary>
        /// Gets or sets the balance.
        /// </summary>
        [DisplayNameLocalized(35195)]
        [AmountCellTemplateAttribute]
        public decimal Balance { get; set; }

        /// <summary>
        /// Gets or sets the type of balance.
        /// </summary>
        [DisplayNameLocalized(35196)]
        public string BalanceType { get; set; }

        /// <summary>
        /// Gets or sets the total credit.
        /// </summary>
        [DisplayNameLocalized(37993)]
        [AmountCellTemplateAttribute]
        public decimal TotalCredit { get; set; }

        /// <summary>
        /// Gets or sets the total debit.
        /// </summary>
        [DisplayNameLocalized(37994)]
        [AmountCellTemplateAttribute]
        public decimal TotalDebit { get; set; }

        /// <summary>
        /// Gets or sets the total balance.
        /// </summary>
        [DisplayNameLocalized(37995)]
        [AmountCellTemplateAttribute]
        public decimal TotalBalance { get; set; }

        /// <summary>
        /// Gets or sets the type of the total balance.
        /// </summary>
        [DisplayNameLocalized(37996)]
        public string TotalBalanceType { get; set; }
    }
}
