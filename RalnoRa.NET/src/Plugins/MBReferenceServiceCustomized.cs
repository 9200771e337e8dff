using System;
using System.Collections.Generic;
using RalnoRa.Entities;

namespace RalnoRa.Plugins
{
    /// <summary>
    /// Stand-in for the customised Multibanco references service, a payment gateway plug-in whose entity and
    /// sub-entity are set on its own screen. Neither the gateway nor its settings are part of this program: it is
    /// not configured (IsValid false), fills no reference and reports no payment (every reference stays unpaid).
    /// </summary>
    public class MBReferenceServiceCustomized : IMBReferenceService
    {
        public string ServiceId => "Customized";

        public string Description => "Customized";

        public string Entity => string.Empty;

        public string SubEntity => string.Empty;

        public bool IsValid => false;

        public bool NeedsConfiguration => true;

        public bool ServiceGeneratesReferences => false;

        public bool CanSyncByDate => false;

        public void ShowConfiguration(object parent)
        {
        }

        public void FillReferenceData(MBReference reference, DateTime expirationDate)
        {
        }

        public List<MBReference> GetPayments()
        {
            return new List<MBReference>();
        }

        public List<MBReference> GetPayments(DateTime start, DateTime end)
        {
            return new List<MBReference>();
        }

        public List<MBReference> GetPayments(DateTime start, DateTime end, string reference, decimal amount)
        {
            return new List<MBReference>();
        }

        public void AcknowledgeReference(MBReference reference)
        {
        }
    }
}
