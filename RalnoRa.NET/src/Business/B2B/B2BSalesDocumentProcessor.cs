/*
 * Converts an incoming B2B sales document into a purchase document. After the base class manages
 * the details, supplier info is refreshed on each detail. Each line's item is looked up by key,
 * then by barcode, or auto-created when allowed, and is then set with the validate, updateStock
 * and force flags.
 */
using System.Collections.Concurrent;
using RalnoRa;
using RalnoRa.Business;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;
using static RalnoRa.Business.ItemDetailAdditionFlags;

namespace RalnoRa.Business.B2B
{
    public class B2BSalesDocumentProcessor : B2BDocumentProcessor
    {
        protected override EDocumentType TargetDocumentType { get { return EDocumentType.Purchase; } }

        public B2BSalesDocumentProcessor() : this(Db.CurrentDatabase) { }
        public B2BSalesDocumentProcessor(DbUniversal context) : base(context) { }

        protected override FunctionResponse ManageDetails()
        {
            FunctionResponse returnValue = base.ManageDetails();
            // This runs after the base pass so every detail gets supplier info, and the base
            // result is returned unchanged.
            foreach (var detail in _documentManager.CurrentDocument.Details)
            {
                _documentManager.UpdateDetailSupplierInfo(detail);
            }
            return returnValue;
        }

        protected override bool SetItem(SalesDocumentDetail detail)
        {
            var detailManager = _documentManager.DetailManager;
            var flags = validate | updateStock | force;
            string keyFormat = null;
            // keyFormat is filled by reference here and later passed to
            // ItemAttributeElement.FromKey.
            var item = detailManager.HandleItemKeyId(detail.Item.KeyId, ref keyFormat, false);
            if (item == null && !string.IsNullOrWhiteSpace(detail.Item.Barcode)) item = detailManager.HandleItemKeyId(detail.Item.Barcode, ref keyFormat, true);
            // The new item copies the key, description and barcode, and the detail is marked
            // NewItem.
            if (item == null && _documentManager.AllowItemAutoCreation)
            {
                item = _documentManager.NewDefaultItem();
                item.KeyId = detail.Item.KeyId;
                item.Description = detail.Item.Description;
                item.Barcode = detail.Item.Barcode;
                detail.SetStatus(ObjectStatus.NewItem);
            }
            // With no item the line fails; otherwise the result comes from the detail manager.
            if (item == null) return false;
            else return detailManager.SetItem(item, ItemAttributeElement.FromKey(keyFormat), flags).Success;
        }
    }
}
