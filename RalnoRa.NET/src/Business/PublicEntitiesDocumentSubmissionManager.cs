using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;

namespace RalnoRa.Business
{
    /// <summary>
    /// Stand-in: sends invoices of public entities to their e-invoicing portal. The portal, its
    /// address and its protocol are not part of this program, so no document is submitted: each
    /// call answers that the submission failed, and the issued-documents list keeps the document
    /// as not submitted. The settings are the program's own (PublicEntitiesInvoicingConfig).
    /// </summary>
    public class PublicEntitiesDocumentSubmissionManager
    {
        private static PublicEntitiesInvoicingConfig _config;

        public static PublicEntitiesInvoicingConfig Config
        {
            get
            {
                if (_config == null)
                {
                    var config = new PublicEntitiesInvoicingConfig();
                    new ConfigProvider().Get(config);
                    _config = config;
                }
                return _config;
            }
        }

        public FunctionResponse SubmitDocument(SalesDocument document, string pdfFile)
        {
            var response = new FunctionResponse(false);
            response.AppendError(document.DocumentIdentifier + " - no public entities submission service in this build");
            return response;
        }
    }
}
