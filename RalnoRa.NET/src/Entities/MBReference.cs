/*
 * Represents a payment reference made of an entity number, a reference number and an amount. It is
 * linked either to one document through RelatedGuid or to several through DocumentGuids, and it
 * tracks a paid state and a manual validation. Every constructor funnels into the full one, which
 * takes a new Guid unless one is given, sets the paid state through SetPaid, defaults the relation
 * to Document and picks a currency symbol. GenerateHashCode stores a SHA1 of the linkage plus the
 * amount in HashCode, while GenerateOldHashCode returns the same fingerprint without the amount.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using System.Globalization;

namespace RalnoRa.Entities
{    
    public class MBReference : ExtendableObject
    {
        #region Constructors
        /// <summary>
        /// Gives a zero entity, reference and amount, created now and unpaid.
        /// </summary>
        public MBReference() : this(Guid.NewGuid(), 0, 0, 0, DateTime.Now)
        {

        }

        public MBReference(int entity, int reference, decimal amount)
            : this(Guid.NewGuid(), entity, reference, amount, DateTime.Now)
        {

        }

        /// <summary>
        /// The creation date is still DateTime.Now; paidDate only goes through SetPaid, which
        /// decides whether it counts as paid.
        /// </summary>
        public MBReference(int entity, int reference, decimal amount, DateTime paidDate)
            : this(Guid.NewGuid(), entity, reference, amount, DateTime.Now, paidDate)
        {
        }

        /// <summary>
        /// A null paidDate leaves the reference unpaid, with PaidDate set to DateTime.MinValue.
        /// </summary>
        public MBReference(Guid guid, int entity, int reference, decimal amount, DateTime createDate, DateTime? paidDate = null)
        {
            Guid = guid;
            Entity = entity;
            Reference = reference;
            Amount = amount;
            CreateDate = createDate;

            SetPaid(paidDate);

            // The relation is always reset to Document here, so a grouped reference must change
            // RelationType before a hash is generated.
            RelationType = MBDocReferenceRelationType.Document;
            CurrencySymbol = GetCurrencySymbol();
        }
        #endregion

        #region Props

        [BrowsableFlags(BrowsableFlagTypes.DefaultNotVisibleInObject)]
        [DisplayNameLocalized(32098)]
        public Guid Guid { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.DefaultNotVisibleInObject)]
        [DisplayNameLocalized(43163)]
        public Guid RelatedGuid { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.DefaultNotVisible)]
        [DisplayNameLocalized(46026)]
        public MBDocReferenceRelationType RelationType { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.DefaultNotVisible)]
        [DisplayNameLocalized(46026)]
        public Guid ReceiptGuid { get; set; }

        [Browsable(false)]       
        public int Serie { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.DefaultNotVisible)]
        [DisplayNameLocalized(43183)]
        public int Entity { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.DefaultNotVisible)]
        [DisplayNameLocalized(43184)]
        public int Reference { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.DefaultNotVisible)]
        [DisplayNameLocalized(43185)]
        public decimal Amount { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.DefaultNotVisible)]
        [DisplayNameLocalized(34380)]
        public DateTime CreateDate { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.DefaultNotVisible)]
        [DisplayNameLocalized(46029)]
        public string CurrencySymbol { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.DefaultNotVisible)]
        [DisplayNameLocalized(43186)]
        public bool Paid { get; private set; } 

        [BrowsableFlags(BrowsableFlagTypes.DefaultNotVisible)]
        [DisplayNameLocalized(43187)]
        public DateTime PaidDate { get; set; } 

        [BrowsableFlags(BrowsableFlagTypes.DefaultNotVisible)]
        [DisplayNameLocalized(42329)]
        public string ValidationError { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.DefaultNotVisible)]
        [DisplayNameLocalized(40029)]
        public bool IsValid
        {
            get
            {
                return string.IsNullOrEmpty(ValidationError);
            }
        }

        [BrowsableFlags(BrowsableFlagTypes.DefaultNotVisible)]
        [DisplayNameLocalized(38356)]
        public bool NotToProcess { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.DefaultNotVisible)]
        [DisplayNameLocalized(43191)]
        public string ValidationMotive { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.DefaultNotVisible)]
        [DisplayNameLocalized(43192)]
        public DateTime ValidationDate { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.DefaultNotVisible)]
        [DisplayNameLocalized(43193)]
        public int ValidationUserId { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.DefaultNotVisible)]
        [DisplayNameLocalized(46030)]
        public string HashCode { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.DefaultNotVisibleInObject)]
        public List<Guid> DocumentGuids { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Returns, without storing, the SHA1 of the relation text. For Document that text is
        /// RelatedGuid followed by the enum name. For GroupedDocument it is the enum name followed
        /// by the document Guids in list order. Any other relation uses all three parts.
        /// </summary>
        public string GenerateOldHashCode()
        {
            string hash;
            switch (RelationType)
            {
                case MBDocReferenceRelationType.Document:
                    hash = (RelatedGuid.ToString() + (RelationType.ToString()));
                    break;
                case MBDocReferenceRelationType.GroupedDocument:
                    hash = (RelationType.ToString() + (GetDocumentsText()));
                    break;
                default:
                    hash = (RelatedGuid.ToString() + (RelationType.ToString() + (GetDocumentsText())));
                    break;                
            }
            return RalnoRa.Utils.Hash.GetHash(hash, RalnoRa.Utils.Hash.HashType.SHA1, System.Text.Encoding.UTF8);
        }
        public void GenerateHashCode()
        {
            string hash;
            switch (RelationType)
            {
                case MBDocReferenceRelationType.Document:
                    hash = (RelatedGuid.ToString() + (RelationType.ToString()));
                    break;
                case MBDocReferenceRelationType.GroupedDocument:
                    hash = (RelationType.ToString() + (GetDocumentsText()));
                    break;
                default:
                    hash = (RelatedGuid.ToString() + (RelationType.ToString() + (GetDocumentsText())));
                    break;
            }
            // The amount gets at least one integer digit and exactly two decimals in the current
            // culture, so 12.5 gives "12.50" or "12,50". Amounts that differ only past the second
            // decimal give the same hash.
            hash = hash + string.Format("{0:#0.00}", Amount);

            HashCode = RalnoRa.Utils.Hash.GetHash(hash, RalnoRa.Utils.Hash.HashType.SHA1, System.Text.Encoding.UTF8);
        }

        /// <summary>
        /// Joins each Guid's default text with no separator. A null or empty list gives an empty
        /// string.
        /// </summary>
        private string GetDocumentsText()
        {
            string documentsText = string.Empty;

            if(DocumentGuids != null)
            {
                for (int i = 0; i < DocumentGuids.Count; i++)
                {
                    documentsText += DocumentGuids[i].ToString();
                }
            }          

            return documentsText;
        }

        /// <summary>
        /// Angola and Portugal get fixed symbols. Any other country falls back to the current
        /// thread culture's symbol at construction time.
        /// </summary>
        private string GetCurrencySymbol()
        {
            string currencySymbol;

            switch (XDLicence.ClientCountryCode)
            {
                case (int)CountryCode.Angola:
                    currencySymbol = "Kz";
                    break;
                case (int)CountryCode.Portugal:
                    currencySymbol = "€";
                    break;
                default:
                    currencySymbol = NumberFormatInfo.CurrentInfo.CurrencySymbol;
                    break;
            }

            return currencySymbol;
        }

        /// <summary>
        /// A date counts as paid only when it is present, strictly earlier than the current local
        /// time and not DateTime.MinValue. For example, yesterday marks the reference paid, while
        /// an hour ahead, null or MinValue clears Paid and resets PaidDate to MinValue.
        /// </summary>
        public void SetPaid(DateTime? paidDate)
        {
            if (paidDate.HasValue && paidDate < DateTime.Now && paidDate != DateTime.MinValue)
            {
                Paid = true;
                PaidDate = paidDate.Value;
            }
            else
            {
                Paid = false;
                PaidDate = DateTime.MinValue;
            }            
        }
        #endregion
    }
}
