namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Data.Providers;
    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Plugins;
    using RalnoRa.Utils;

    public class SalesDocument : ItemTransactionDocument
    {

        public MBReference MBReference { get; set; }

        /// <summary>
        /// Replaces the document's Multibanco reference (one that expired or was cancelled) with a
        /// new one for the same amount (the due value when it has none), as the document save makes
        /// them: from the reference service when it makes references (expiring a month from now),
        /// otherwise numbered here. The new reference is saved.
        /// </summary>
        public void GenerateMBReference()
        {
            IMBReferenceService service = GlobalVars.MBReferenceService;
            if (service == null || !service.IsValid)
                throw new InvalidOperationException("No valid MB reference service is configured.");

            if (!int.TryParse(service.SubEntity, out int subEntity))
                subEntity = 0;

            var reference = new MBReference(int.Parse(service.Entity), subEntity, MBReference != null ? MBReference.Amount : DueValue)
            {
                RelationType = MBDocReferenceRelationType.Document,
                RelatedGuid = Guid
            };

            if (service.ServiceGeneratesReferences)
            {
                service.FillReferenceData(reference, DateTime.Now.AddMonths(1));
                reference.GenerateHashCode();
            }
            else
            {
                MBReferenceGenerator.FillGeneratedReference(ref reference, service.SubEntity, false, out bool exists);
            }

            if (reference.Reference == 0)
                throw new InvalidOperationException("The MB reference service gave no reference.");

            new MBReferenceProvider().Save(reference, true);
            MBReference = reference;
        }
    }
}
