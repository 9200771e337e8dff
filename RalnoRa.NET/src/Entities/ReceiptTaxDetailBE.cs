/*
 * Holds one tax breakdown used in a receipt body's tax-detail list: a tax and a second tax with
 * their values and amounts, income, tax and net totals, due and total values, currency, link
 * GUIDs, and four text holders. The constructor hashes the all-default state. HasChanges
 * recomputes an inline hash over every field and text holder to see whether anything moved from
 * that state. Clone copies field values shallowly, the baseline included.
 */
namespace RalnoRa.Entities
{
    using System;

    /// <summary>
    /// BackOffice Receipt Tax Detail.
    /// </summary>
    public class ReceiptTaxDetailBE
    {
        #region Fields

        /// <summary>
        /// Baseline from the constructor; every field is at its default then, so it is the hash of
        /// a blank detail.
        /// </summary>
        private int _initialHashCode;

        private int _id;

        private int _idBody;

        private int _taxId;

        private decimal _taxValue;

        private int _currencyId;

        private decimal _currencyRate;

        private decimal _totalIncome;

        private decimal _totalTaxes;

        private decimal _netAmount;

        private decimal _dueValue;

        private decimal _total;

        private int _secondTaxId;

        private decimal _secondTaxValue;

        /// <summary>
        /// Stored as given; nothing here computes it from TaxValue or TotalIncome.
        /// </summary>
        private decimal _taxAmount;

        private decimal _secondTaxAmount;

        private Guid _documentGuid;

        private Guid _bodyGuid;

        private Guid _guid;
        #endregion

        #region Construtor

        public ReceiptTaxDetailBE()
        {
            // Runs before any property is set, so values assigned afterwards by an object
            // initializer already differ from the baseline they are compared against.
            _initialHashCode = ComputeStateHash();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Um	Integer	4	Identificador único da linha tipo de Recibos Detalhe.
        /// </summary>
        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        /// <summary>
        /// Id Body	Integer	10	Identificador único da linha tipo de Recibos.
        /// </summary>
        public int IdBody
        {
            get
            {
                return _idBody;
            }
            set
            {
                _idBody = value;
            }
        }

        /// <summary>
        /// Tipo imposto	Text	2	“IR” - Imposto sobre Rendimentos; “IV” - Imposto sobre Valor Acrescentado. 
        /// </summary>
        public int TaxId
        {
            get
            {
                return _taxId;
            }
            set
            {
                _taxId = value;
            }
        }

        /// <summary>
        /// Valor Imposto	Numeric	16+4	Valor do Imposto
        /// </summary>
        public decimal TaxValue
        {
            get
            {
                return _taxValue;
            }
            set
            {
                _taxValue = value;
            }
        }

        /// <summary>
        /// Currency Id	Numeric	8	Valor de 1 para Moeda de Base.
        /// </summary>
        public int CurrencyId
        {
            get
            {
                return _currencyId;
            }
            set
            {
                _currencyId = value;
            }
        }

        /// <summary>
        /// Currency Rate	Numeric	10 + 4	Valor de 1 para Moeda de Base.
        /// </summary>
        public decimal CurrencyRate
        {
            get
            {
                return _currencyRate;
            }
            set
            {
                _currencyRate = value;
            }
        }

        /// <summary>
        /// Total Rendimento	Numeric	16 + 4	Total do rendimento das linhas de Recibo.
        /// </summary>
        public decimal TotalIncome
        {
            get
            {
                return _totalIncome;
            }
            set
            {
                _totalIncome = value;
            }
        }

        /// <summary>
        /// Total Imposto	Numeric	16 + 4	Total dos impostos das linhas de Recibo.
        /// </summary>
        public decimal TotalTaxes
        {
            get
            {
                return _totalTaxes;
            }
            set
            {
                _totalTaxes = value;
            }
        }

        /// <summary>
        /// Valor Ilíquido	Numeric	16 + 4	Valor Ilíquido do documento.
        /// </summary>
        public decimal NetAmount
        {
            get
            {
                return _netAmount;
            }
            set
            {
                _netAmount = value;
            }
        }

        /// <summary>
        /// Valor Por Saldar	Double	16 + 4 	Valor por saldar. 
        /// </summary>
        public decimal DueValue
        {
            get
            {
                return _dueValue;
            }
            set
            {
                _dueValue = value;
            }
        }

        /// <summary>
        /// Valor Total	Numeric	16 + 4	Valor Total do documento. 
        /// </summary>
        public decimal Total
        {
            get
            {
                return _total;
            }
            set
            {
                _total = value;
            }
        }

        /// <summary>
        /// Holding TaxId
        /// </summary>
        public int SecondTaxId
        {
            get
            {
                return _secondTaxId;
            }
            set
            {
                _secondTaxId = value;
            }
        }

        /// <summary>
        /// Holding Tax Value
        /// </summary>
        public decimal SecondTaxValue
        {
            get
            {
                return _secondTaxValue;
            }
            set
            {
                _secondTaxValue = value;
            }
        }

        /// <summary>
        /// The four text holders are auto-properties outside the field list but are still hashed,
        /// so setting any of them feeds into HasChanges.
        /// </summary>
        public string TaxTypeHolder
        {
            get;
            set;
        }

        public string TaxCodeHolder
        {
            get;
            set;
        }

        public string TaxExemptionReasonHolder
        {
            get;
            set;
        }

        public string TaxExemptionReasonKeyIdHolder
        {
            get;
            set;
        }

        /// <summary>
        /// Tax Amount.
        /// </summary>
        public decimal TaxAmount
        {
            get
            {
                return _taxAmount;
            }

            set
            {
                _taxAmount = value;
            }
        }

        /// <summary>
        /// Second Tax Amount.
        /// </summary>
        public decimal SecondTaxAmount
        {
            get
            {
                return _secondTaxAmount;
            }

            set
            {
                _secondTaxAmount = value;
            }
        }

        public Guid DocumentGuid
        {
            get
            {
                return _documentGuid;
            }

            set
            {
                _documentGuid = value;
            }
        }

        public Guid BodyGuid
        {
            get
            {
                return _bodyGuid;
            }

            set
            {
                _bodyGuid = value;
            }
        }

        public Guid Guid
        {
            get
            {
                return _guid;
            }

            set
            {
                _guid = value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// MemberwiseClone copies every field, the text-holder references and _initialHashCode. The
        /// clone compares against the same blank-state baseline, so a clone of an edited detail
        /// reports changes at once.
        /// </summary>
        public ReceiptTaxDetailBE Clone()
        {
            return (ReceiptTaxDetailBE)this.MemberwiseClone();
        }

        /// <summary>
        /// True when the recomputed hash differs from the blank-state baseline. Setting every value
        /// back to its default makes it false again, because the hash is built from those values
        /// alone.
        /// </summary>
        public bool HasChanges()
        {
            if (_initialHashCode != ComputeStateHash())
                return true;
            else
                return false;
        }

        private int ComputeStateHash()
        {
            // unchecked lets the multiply-add wrap around on overflow instead of throwing, which
            // matters when the project is compiled with overflow checking on.
            unchecked
            {
                // Starts at 17 and folds each value in as hash * 31 + value hash, so order
                // matters: with _id 5, 17 * 31 + 5 gives 532, and an _idBody of 0 then gives 532 *
                // 31 = 16492.
                int hash = 17;
                hash = hash * 31 + _id.GetHashCode();
                hash = hash * 31 + _idBody.GetHashCode();
                hash = hash * 31 + _taxId.GetHashCode();
                // Decimal hashes follow decimal equality, so changing 1.0 to 1.00 leaves the hash
                // unchanged and is not reported as a change.
                hash = hash * 31 + _taxValue.GetHashCode();
                hash = hash * 31 + _currencyId.GetHashCode();
                hash = hash * 31 + _currencyRate.GetHashCode();
                hash = hash * 31 + _totalIncome.GetHashCode();
                hash = hash * 31 + _totalTaxes.GetHashCode();
                hash = hash * 31 + _netAmount.GetHashCode();
                hash = hash * 31 + _dueValue.GetHashCode();
                hash = hash * 31 + _total.GetHashCode();
                hash = hash * 31 + _secondTaxId.GetHashCode();
                hash = hash * 31 + _secondTaxValue.GetHashCode();
                hash = hash * 31 + _taxAmount.GetHashCode();
                hash = hash * 31 + _secondTaxAmount.GetHashCode();
                // A new instance has Guid.Empty in all three GUIDs, and their hashes are part of
                // the blank baseline.
                hash = hash * 31 + _documentGuid.GetHashCode();
                hash = hash * 31 + _bodyGuid.GetHashCode();
                hash = hash * 31 + _guid.GetHashCode();
                // A null text holder contributes 0 instead of calling GetHashCode on null, which
                // would throw NullReferenceException.
                hash = hash * 31 + (TaxTypeHolder == null ? 0 : TaxTypeHolder.GetHashCode());
                hash = hash * 31 + (TaxCodeHolder == null ? 0 : TaxCodeHolder.GetHashCode());
                hash = hash * 31 + (TaxExemptionReasonHolder == null ? 0 : TaxExemptionReasonHolder.GetHashCode());
                hash = hash * 31 + (TaxExemptionReasonKeyIdHolder == null ? 0 : TaxExemptionReasonKeyIdHolder.GetHashCode());
                // After wrap-around the combined value may be negative; only its equality with the
                // baseline matters.
                return hash;
            }
        }
        #endregion
    }
}
