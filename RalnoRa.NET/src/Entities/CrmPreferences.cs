/*
 * Holds six CRM view visibility flags: a new instance shows the customer view and contacts and
 * hides the other four views.
 */
namespace RalnoRa.Entities
{
    public class CrmPreferences
    {
        public bool ShowCustomerView { get; set; }
        public bool ShowCustomerContacts { get; set; }
        public bool ShowDirectionsView { get; set; }
        public bool ShowCheckingAccountReportView { get; set; }
        public bool ShowDocumentDetailsView { get; set; }
        public bool ShowDocumentsView { get; set; }
        /// <summary>
        /// These defaults apply only at construction; every flag has a public setter.
        /// </summary>
        public CrmPreferences()
        {
            ShowCustomerView = true;
            ShowCustomerContacts = true;
            ShowDirectionsView = false;
            ShowCheckingAccountReportView = false;
            ShowDocumentDetailsView = false;
            ShowDocumentsView = false;
        }
    }
}
