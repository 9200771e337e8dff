using System.Linq;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Business.B2B
{
    /// <summary>
    /// Builds a local document of TargetDocumentType from a partner's document: the partner
    /// becomes the entity, and each partner line is matched to a local item (SetItem), keeping the
    /// partner's quantity, price and discounts.
    /// </summary>
    public abstract class B2BDocumentProcessor
    {
        protected readonly DbUniversal _context;
        protected SalesDocumentManager _documentManager;

        protected B2BDocumentProcessor(DbUniversal context)
        {
            _context = context;
        }

        /// <summary>
        /// The kind of local document the partner's document becomes.
        /// </summary>
        protected abstract EDocumentType TargetDocumentType { get; }

        /// <summary>
        /// The local document built by the last Process.
        /// </summary>
        public ItemTransactionDocument CurrentDocument
        {
            get { return _documentManager?.CurrentDocument; }
        }

        /// <summary>
        /// Starts a local document for the partner entity and takes the partner document's lines
        /// into it. The response lists the lines whose item could not be matched; the document is
        /// not saved.
        /// </summary>
        public FunctionResponse Process(ItemTransactionDocument partnerDocument, Entity partner)
        {
            var response = new FunctionResponse(true);

            _sourceDocument = partnerDocument;
            _documentManager = new SalesDocumentManager(_context, TargetDocumentType);
            if (!_documentManager.Init())
            {
                response.AppendError("No document type of kind " + TargetDocumentType + " is configured.");
                return response;
            }

            if (partner != null)
            {
                _documentManager.SetEntity(partner, true);
            }

            if (partnerDocument != null)
            {
                _documentManager.CurrentDocument.ExtraDocReference = partnerDocument.DocumentIdentifier;
            }

            response.Merge(ManageDetails());
            _documentManager.Calculate();
            return response;
        }

        /// <summary>
        /// The partner's document being processed.
        /// </summary>
        protected ItemTransactionDocument _sourceDocument;

        /// <summary>
        /// Makes a local line for every partner line and matches it to a local item; a line whose
        /// item is not found is left out and reported. Quantity, price without tax and discounts
        /// stay those of the partner.
        /// </summary>
        protected virtual FunctionResponse ManageDetails()
        {
            var response = new FunctionResponse(true);
            if (_sourceDocument == null || _sourceDocument.Details == null)
            {
                return response;
            }

            var detailManager = _documentManager.DetailManager;
            var document = _documentManager.CurrentDocument;

            foreach (SalesDocumentDetail partnerDetail in _sourceDocument.Details)
            {
                if (partnerDetail.Item == null)
                {
                    response.AppendError("Item " + partnerDetail.ItemKeyId + " was not found.");
                    continue;
                }

                detailManager.Init(false, false);
                SalesDocumentDetail detail = detailManager.CurrentDetail;
                // The line carries the partner's item until SetItem gives it the local one.
                detail.Item = partnerDetail.Item;
                detail.ItemKeyId = partnerDetail.Item.KeyId;

                if (!SetItem(detail))
                {
                    response.AppendError("Item " + partnerDetail.Item.KeyId + " was not found.");
                    continue;
                }

                detail.DiscountPercent = partnerDetail.DiscountPercent;
                decimal rate = detail.TaxValue != null ? detail.TaxValue.Tax : 0;
                decimal netPrice = partnerDetail.Price.NetPrice;
                detailManager.SetUnitPrice(document.HasTaxIncludedPrices ? netPrice * (1 + rate / 100m) : netPrice);
                detailManager.SetQuantity(partnerDetail.Quantity, false, false);
                detailManager.Commit(false, false);
            }

            return response;
        }

        /// <summary>
        /// Gives the line a local item for the partner's item it carries; false when none fits.
        /// </summary>
        protected abstract bool SetItem(SalesDocumentDetail detail);
    }
}
