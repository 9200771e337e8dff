/*
 * Describes one entity's response to a consent batch: the batch and entity ids, the answers value,
 * the channel it came through, its date and an archive document id. EntityTypeHolder infers the
 * entity kind from the shape of EntityId, and TypeHolder turns the channel into localized text.
 * The attributes decide which properties appear as grid columns and how those columns are labelled
 * and sized.
 */
using System;
using RalnoRa.Utils;
using Localization = RalnoRa.Utils.Localization;

namespace RalnoRa.Entities
{
    public class GDPREntityConsentmentResponse
    {
        [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
        public string BatchId { get; set; }

        /// <summary>
        /// System.ComponentModel.Browsable(false) keeps this out of generated columns and property
        /// views.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string SmsBatchId { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
        public string EntityId { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
        public int Answers { get; set; }

        [DisplayNameLocalized(42728)]
        [EnumCellTemplate(typeof(GDPRConsentPaths), false, false)]
        [ColumnWidth(120)]
        public GDPRConsentPaths Type { get; set; }

        [DisplayNameLocalized(43105)]
        [ColumnWidth(100)]
        public DateTime ResponseDate { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
        public Guid DigitalArchiveId { get; set; }

        [System.ComponentModel.Browsable(false)]
        public Type EntityTypeHolder
        {
            get
            {
                // Null or blank ids map to no type.
                if (string.IsNullOrWhiteSpace(EntityId))
                {
                    return null;
                }

                // Checked first, so a plain number such as "42" maps to UserBE before the other
                // formats are tried.
                if (int.TryParse(EntityId, out int intValue))
                {
                    return typeof(UserBE);
                }

                // Exactly one dot is required: "12.3" fails the integer parse and maps to
                // EntityContactsBE, while "1.2.3" splits into three parts and falls through to the
                // GUID test.
                if (EntityId.Contains(".") && EntityId.Split('.').Length == 2)
                {
                    return typeof(EntityContactsBE);
                }

                if (Guid.TryParse(EntityId, out Guid guidValue))
                {
                    return typeof(Entity);
                }

                // Anything that is not an integer, a two-part dotted id or a GUID yields null.
                return null;
            }
            set
            {

            }
        }

        [System.ComponentModel.Browsable(false)]
        public string TypeHolder
        {
            get
            {
                switch (Type)
                {
                    case GDPRConsentPaths.SMS:
                        return Localization.Language.Translate(44827);
                    case GDPRConsentPaths.OnDemandSite:
                        return Localization.Language.Translate(44828);
                    case GDPRConsentPaths.DigitalSignature:
                        return Localization.Language.Translate(44829);
                    case GDPRConsentPaths.DigitalArchiveDocument:
                        return Localization.Language.Translate(44830);
                    // Any other GDPRConsentPaths value shows as empty text.
                    default:
                        return string.Empty;
                }
            }
        }
    }
}
