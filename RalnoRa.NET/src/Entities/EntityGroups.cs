/*
 * Holds one entity group record: a numeric code, a description and default commercial terms
 * (payment mode and type, price line, credit alert, limit type and amount, limit days, maximum
 * discount). Each property is a plain accessor over its backing field. The attributes tell list
 * and quick-search views which columns to show, with localized captions, widths and cell
 * templates. UniqueKeyId marks Id as the record key.
 */
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    [UniqueKeyId("Id")]
    [ClassTranslation(36727)]
    public class EntityGroups
    {
        private int _id;
        private string _description;
        private int _defaultPaymentMode;
        private int _defaultPaymentType;
        private int _priceLine;
        private decimal _alertCredit;
        private CreditLimitTypes _limitCreditType;
        private decimal _limitCredit;
        private int _limitDays;
        private decimal _discount;

        /// <summary>
        /// Leaves every field at its default: 0 for numbers, null for Description, and the zero
        /// value of CreditLimitTypes.
        /// </summary>
        public EntityGroups()
        {
        }

        /// <summary>
        /// Código identificador.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches), ColumnCustomSort(ColumnCustomSort.ColumnCustomSortMode.StringNumber), DisplayNameLocalized(36728), ColumnWidth(75)]
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// Descrição do Grupo de Cliente.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches), DisplayNameLocalized(36729), ColumnWidth(200)]
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        /// <summary>
        /// Modo de Pagamento.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.InLists), PaymentModesCellTemplate, DisplayNameLocalized(36730)]
        public int DefaultPaymentMode
        {
            // Kept as a plain int code rather than an object, and shown in lists through
            // PaymentModesCellTemplate.
            get { return _defaultPaymentMode; }
            set { _defaultPaymentMode = value; }
        }


        /// <summary>
        /// Tipo de Pagamento.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.InLists), PaymentTypesCellTemplate, DisplayNameLocalized(36731)]
        public int DefaultPaymentType
        {
            get { return _defaultPaymentType; }
            // Also a bare int code, rendered by PaymentTypesCellTemplate; nothing here checks that
            // the code exists.
            set { _defaultPaymentType = value; }
        }

        /// <summary>
        /// Preço Padrão.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.InLists), EnumCellTemplate(typeof(PriceLines), false, true), DisplayNameLocalized(36733)]
        public int PriceLine
        {
            // Stored as int although the column uses EnumCellTemplate over PriceLines, so the
            // value shows by name only when it equals a PriceLines member's numeric value.
            get { return _priceLine; }
            set { _priceLine = value; }
        }

        /// <summary>
        /// Crédito Máximo.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.InLists), AmountCellTemplate, DisplayNameLocalized(36734)]
        public decimal AlertCredit
        {
            // Shown through AmountCellTemplate; any decimal is accepted, with no range or sign
            // check in this class.
            get { return _alertCredit; }
            set { _alertCredit = value; }
        }

        /// <summary>
        /// Limite de Crédito.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.InLists), EnumCellTemplate(typeof(CreditLimitTypes), false, false), DisplayNameLocalized(36732)]
        public CreditLimitTypes LimitCreditType
        {
            get { return _limitCreditType; }
            // Unlike PriceLine, this is typed as the enum itself, so only CreditLimitTypes values
            // can be assigned without a cast.
            set { _limitCreditType = value; }
        }

        /// <summary>
        /// Crédito Acumulado.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.InLists), AmountCellTemplate, DisplayNameLocalized(36735)]
        public decimal LimitCredit
        {
            get { return _limitCredit; }
            // Another amount column with no validation; nothing here ties it to AlertCredit or
            // LimitCreditType.
            set { _limitCredit = value; }
        }

        /// <summary>
        /// Nº de Dias Para o Limite de Crédito.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.InLists), DisplayNameLocalized(36736)]
        public int LimitDays
        {
            get { return _limitDays; }
            // Plain int with no cell template, so lists show the raw number; zero or negative
            // values are not rejected.
            set { _limitDays = value; }
        }

        /// <summary>
        /// Desconto Máximo.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.InLists), PercentageCellTemplate, DisplayNameLocalized(36737)]
        public decimal Discount
        {
            get { return _discount; }
            // Rendered by PercentageCellTemplate; the class stores the decimal as given and
            // enforces no range.
            set { _discount = value; }
        }
    }
}
