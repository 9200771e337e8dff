/*
 * Holds the inputs for generating one item transaction document (type, series, dates, customer
 * entity key, payment, addresses, item lines) and wraps them in a bindable helper for display. The
 * helper stores the settings, resolves the Entity once at construction from the global entity
 * dictionary, and exposes an import flag, a status, a validation text and the resulting Document,
 * which other code fills in later.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;

namespace RalnoRa.Business
{
    public class BulkDocumentGenerationSettings
    {
        public int DocumentTypeId { get; set; }
        public int SerieId { get; set; }
        public DateTime CreationDate { get; set; }
        public string EntityKeyId { get; set; }
        public int SalesmanId { get; set; }
        public int WarehouseId { get; set; }
        public DateTime ShipmentDate { get; set; }
        public DateTime TaxPointDate { get; set; }
        public int PaymentModeId { get; set; }
        public int PaymentTypeId { get; set; }
        public List<ItemDetailImport> ItemDetails { get; set; }
        public bool IgnoreEntityDiscount { get; set; } = false;
        public string ExtraReference { get; set; }
        public int AddressId { get; set; }
        public int UnloadAddressId { get; set; }
    }

    public class BulkDocumentGenerationSettingsHelper : BindableBase
    {
        public BulkDocumentGenerationSettingsHelper(BulkDocumentGenerationSettings settings)
        {
            this.Settings = settings;

            // When the key is absent from the global entity dictionary, Entity stays null, so code
            // reading it must handle a missing entity.
            if (GlobalVars.GlobalDictionaryEntities.ContainsKey(this.Settings.EntityKeyId) == true)
            {
                this.Entity = GlobalVars.GlobalDictionaryEntities[this.Settings.EntityKeyId];
            }
        }

        [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
        public bool ImportDocument { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
        public BulkDocumentGenerationSettingsStatus Status { get; set; }

        /// <summary>
        /// Only the WhitErrors status makes this false; every other status value reports valid.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
        public bool IsValid => this.Status != BulkDocumentGenerationSettingsStatus.WhitErrors;

        public string Validate { get; set; }

        public Entity Entity { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
        [System.ComponentModel.Browsable(false)]
        public ItemTransactionDocument Document { get; set; }

        public BulkDocumentGenerationSettings Settings { get; set; }
    }
}
