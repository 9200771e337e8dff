/*
 * Wraps one MBReference, with the sales documents and receipt linked to it, as a single report
 * row. Each value is exposed as a localized column with a set width, and the raw objects are
 * hidden with Browsable(false). Column values are worked out on every read from MBReference,
 * Documents and Receipt; only SincValidation is stored on the row itself. The entity code and name
 * columns both go through GetEntity, which uses the reference's relation type to pick the document
 * whose entity is shown.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Reports
{
    public class MBReferenceData
    {
        /// <summary>
        /// Undefined is the first member, so it is the enum's default value and what
        /// DocumentGenerationType holds until it is set.
        /// </summary>
        public enum MbDocumentGenerationType
        {
            Undefined,
            Receipt,
            Fr,
        }

        [Browsable(false)]
        public MBReference MBReference { get; set; }

        [Browsable(false)]
        public List<SalesDocument> Documents { get; set; }

        [Browsable(false)]
        public Document Receipt { get; set; }

        /// <summary>
        /// Null when Documents is null or empty, otherwise the first document; the link template on
        /// DocShortName reads its key, series and number through this property.
        /// </summary>
        [Browsable(false)]
        public ItemTransactionDocument FirstDoc
        {
            get
            {
                if (Documents == null || Documents.Count <= 0) return null;
                return Documents[0];
            }
        }

        [Browsable(false)]
        public MbDocumentGenerationType DocumentGenerationType { get; set; }

        #region Public properties

        [DisplayNameLocalized(Culture.EnumTranslation.Translation_43178_Reference_Type), ColumnWidth(80)]
        public string ReferenceType
        {
            get
            {
                // Returns the Other label both when no reference is set and when the relation type
                // is neither Document nor Account.
                if (MBReference != null)
                {
                    if (MBReference.RelationType == MBDocReferenceRelationType.Document)
                        return Language.Translate((int)Culture.EnumTranslation.Translation_43179_Document);
                    if (MBReference.RelationType == MBDocReferenceRelationType.Account)
                        return Language.Translate((int)Culture.EnumTranslation.Translation_43180_Account);
                }
                return Language.Translate((int)Culture.EnumTranslation.Translation_43182_Other);
            }
        }

        /// <summary>
        /// Gets the doc short name
        /// </summary>
        [DisplayNameLocalized(Culture.EnumTranslation.Translation_35268_Doc_shortname), ColumnWidth(80)]
        [EntityLinkCellTemplate("FirstDoc.DocumentKeyId", DocTypeField.DocumentTypeId, "FirstDoc.Series",
            "FirstDoc.Number")]
        public string DocShortName
        {
            get
            {
                // A document identifier is shown only for a Document relation with exactly one
                // linked document. Two or more documents, an Account relation, a missing reference
                // or a null list all give an empty string.
                if (MBReference != null && Documents != null)
                {
                    switch (MBReference.RelationType)
                    {
                        case MBDocReferenceRelationType.Document:
                            return Documents.Count == 1 ? FirstDoc.DocumentIdentifier : "";
                        case MBDocReferenceRelationType.Account:
                            return string.Empty;
                    }
                }

                return "";
            }
        }

        [DisplayNameLocalized(Culture.EnumTranslation.Translation_35155_Code), ColumnWidth(100)]
        [EntityLinkCellTemplate(typeof(Entity), "EntityKeyId")]
        public string EntityKeyId
        {
            get { return GetEntity(false); }
        }

        [DisplayNameLocalized(Culture.EnumTranslation.Translation_35156_Name), ColumnWidth(200)]
        [SensitiveDataCellTemplate(typeof(Entity), "Name", "EntityKeyId")]
        public string EntityName
        {
            get { return GetEntity(true); }
        }

        [DisplayNameLocalized(Culture.EnumTranslation.Translation_43183_Entity), ColumnWidth(50)]
        public int Entity
        {
            // Reads MBReference without a null check, as do the columns below, so the reference
            // must be set before these columns are read.
            get { return MBReference.Entity; }
        }

        [DisplayNameLocalized(Culture.EnumTranslation.Translation_43184_Reference), ColumnWidth(80)]
        public string Reference
        {
            // Left-pads to nine digits, so a reference of 12345 becomes "000012345"; a value that
            // is already nine or more characters long is returned unchanged.
            get { return MBReference.Reference.ToString().PadLeft(9, '0'); }
        }

        [DisplayNameLocalized(Culture.EnumTranslation.Translation_43185_Amount), ColumnWidth(80)]
        [AmountCellTemplate(AmountType.Amount)]
        public decimal Amount
        {
            get { return MBReference.Amount; }
        }

        [DisplayNameLocalized(Culture.EnumTranslation.Translation_43186_Paid), ColumnWidth(50)]
        public bool Paid
        {
            get { return MBReference.Paid; }
        }

        [DisplayNameLocalized(Culture.EnumTranslation.Translation_43187_Paid_Date), ColumnWidth(80)]
        public DateTime? PaidDate
        {
            // The paid date is shown only when the reference is marked paid; otherwise the column
            // is empty, whatever PaidDate holds.
            get { return MBReference.Paid ? (DateTime?)MBReference.PaidDate : null; }
        }

        /// <summary>
        /// Set by the caller; unlike the other columns, it is not derived from MBReference.
        /// </summary>
        [DisplayNameLocalized(Culture.EnumTranslation.Translation_43188_Sinconizing_Validation), ColumnWidth(120)]
        public string SincValidation { get; set; }

        [DisplayNameLocalized(Culture.EnumTranslation.Translation_43189_Reference_Validation), ColumnWidth(120)]
        public string RefValidation
        {
            get { return MBReference.ValidationError; }
        }

        [DisplayNameLocalized(Culture.EnumTranslation.Translation_43190_Solved), ColumnWidth(50)]
        public bool? Solved
        {
            get
            {
                // Three-state result: a reference flagged not to process counts as solved, a paid
                // one is true when valid and null when invalid, and an unpaid one is false.
                // NotToProcess is checked first, so it wins even for a paid, invalid reference.
                if (MBReference.NotToProcess)
                    return true;

                if (MBReference.Paid)
                {
                    return MBReference.IsValid ? (bool?)true : null;
                }
                return false;
            }
        }

        [DisplayNameLocalized(Culture.EnumTranslation.Translation_43191_Validation_Motive), ColumnWidth(120)]
        public string ValidationMotive
        {
            get { return MBReference.ValidationMotive; }
        }

        [DisplayNameLocalized(Culture.EnumTranslation.Translation_43192_Validation_Date), ColumnWidth(80)]
        public DateTime? ValidationDate
        {
            // The date counts only when a validation motive exists, so an empty motive hides any
            // stored ValidationDate.
            get { return string.IsNullOrEmpty(MBReference.ValidationMotive) ? (DateTime?)null : MBReference.ValidationDate; }
        }

        [DisplayNameLocalized(Culture.EnumTranslation.Translation_43193_Validation_User), ColumnWidth(120)]
        [EntityLinkCellTemplate(typeof(UserBE), "MBReference.ValidationUserId")]
        public string ValidationUser
        {
            get
            {
                if (string.IsNullOrEmpty(MBReference.ValidationMotive))
                    return null;

                // Looks up the validating user by id in the global employee list; an id with no
                // match yields null rather than an error.
                var user = GlobalVars.GlobalListEmployee.FirstOrDefault(x => x.Id == MBReference.ValidationUserId);

                return user?.Name;
            }
        }

        [DisplayNameLocalized(Culture.EnumTranslation.Translation_14119_Receipt), ColumnWidth(80)]
        [EntityLinkCellTemplate("Receipt.Type", DocTypeField.DocumentType, "Receipt.Series",
            "Receipt.Number")]
        public string ReceiptShortName
        {
            get
            {
                // No receipt gives an empty string; otherwise the identifier is built from the
                // receipt's type, series and number, the same fields the link template uses.
                return Receipt == null
                    ? ""
                    : new DocumentIdentifier(Receipt.Type, Receipt.Series, Receipt.Number).StringIdentifier;
            }
        }



        #endregion

        #region Private auxiliar functions

        private string GetEntity(bool getName)
        {
            // Returns the entity's name when getName is true and its KeyId otherwise, so
            // EntityKeyId and EntityName come from the same document.
            switch (MBReference.RelationType)
            {
                case MBDocReferenceRelationType.Document:
                    // For a Document relation the entity is shown only when there is exactly one
                    // document and it has an entity; two or more documents give an empty result.
                    if (Documents != null
                        && Documents.Count == 1
                        && Documents[0].Entity != null)
                    {
                        return getName ? Documents[0].Entity.Name : Documents[0].Entity.KeyId;
                    }
                    break;

                case MBDocReferenceRelationType.Account:
                    // For an Account relation, the first document in list order that has an entity
                    // supplies the value, and documents without one are skipped.
                    if (Documents != null && Documents.Count > 0)
                    {
                        foreach (var itemTransactionDocument in Documents)
                        {
                            if (itemTransactionDocument.Entity != null)
                            {
                                return getName ? (itemTransactionDocument.Entity).Name : (itemTransactionDocument.Entity).KeyId;
                            }
                        }
                    }
                    break;
            }

            // Other relation types, and cases where no document qualifies, end up with an empty
            // string.
            return "";
        }

        #endregion
    }
}
