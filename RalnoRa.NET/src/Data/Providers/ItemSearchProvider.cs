/*
 * Builds and resolves search index entries for items. Hits whose entries carry an IsBarcode,
 * IsSerialNumber or IsBatch field are turned into barcode, serial-number or batch entities instead
 * of items. The bulk GetIndexData loads all batches, serial numbers and supplier links once, then
 * indexes every item in GlobalVars.GlobalListItemBE. During that pass the Get*Data helpers fold
 * the related keys into semicolon-separated fields, so a search for a batch key, serial identifier
 * or supplier code finds the owning item. batches and serialNumbers are set only for the duration
 * of that bulk call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text;
using RalnoRa.Entities;
using RalnoRa.Framework.Search;
using RalnoRa.Utils;

namespace RalnoRa.Data.Providers
{
    public class ItemSearchProvider : ILuceneSearchEntityProvider
    {
        private ItemSerialNumberProvider serialNumberProvider = new ItemSerialNumberProvider();
        private ItemBatchProvider batchProvider = new ItemBatchProvider(false);
        /// <summary>
        /// Starts empty and is replaced by the bulk load; unlike the two lists below it is not set
        /// back to null afterwards.
        /// </summary>
        private List<ItemSupplier> supplierItems = new List<ItemSupplier>();

        /// <summary>
        /// Set at the start of the bulk GetIndexData and set back to null at its end.
        /// </summary>
        private List<ItemSerialNumber> serialNumbers;
        private List<ItemBatch> batches;

        public Type Id { get { return typeof(ItemBE); } }
        public bool BuildOnStartup { get { return true; } }

        /// <summary>
        /// Marker fields are checked in order: barcode, then serial number, then batch, then plain
        /// item. A barcode hit whose Id is missing from GlobalDictionaryItemBarcodes falls through
        /// to the later checks. A plain item is returned through Clone() on the cached dictionary
        /// entry, and an empty or whitespace Id gives null.
        /// </summary>
        public object ConvertToEntity(EntityIndexData Values)
        {
            if (!String.IsNullOrWhiteSpace(Values.Id))
            {
                if (Values.Fields.Any(x => x.Name == "IsBarcode") && GlobalVars.GlobalDictionaryItemBarcodes.ContainsKey(Values.Id))
                {
                    // This returns the barcode entity from the barcode dictionary.
                    return GlobalVars.GlobalDictionaryItemBarcodes[Values.Id];
                }
                else if (Values.Fields.Any(x => x.Name == "IsSerialNumber"))
                {
                    return serialNumberProvider.Get(Values.Id);
                }
                else if (Values.Fields.Any(x => x.Name == "IsBatch"))
                {
                    return batchProvider.Get(Values.Id);
                }
                else if (GlobalVars.GlobalDictionaryItems.ContainsKey(Values.Id))
                {
                    return GlobalVars.GlobalDictionaryItems[Values.Id].Clone();
                }
                return null;
            }
            else
                return null;
        }

        /// <summary>
        /// Compares the exact runtime type, so objects of a class derived from ItemBE get null; a
        /// null entity throws on GetType.
        /// </summary>
        public string GetEntityId(object entity)
        {
            if (entity.GetType() == typeof(ItemBE))
            {
                return (entity as ItemBE).KeyId.ToString();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Dispatches on the exact runtime type to the matching overload; any other type gives
        /// null, and a null entity throws on GetType.
        /// </summary>
        public EntityIndexData GetIndexData(object entity)
        {
            Type nonNullableEntity = entity.GetType();
            if (nonNullableEntity == typeof(ItemBE))
            {
                return GetIndexData(entity as ItemBE);
            }
            else if (nonNullableEntity == typeof(ItemBarcodeBE))
            {
                return GetIndexData(entity as ItemBarcodeBE);
            }
            else if (nonNullableEntity == typeof(ItemSerialNumber))
            {
                return GetIndexData(entity as ItemSerialNumber);
            }
            else if (nonNullableEntity == typeof(ItemBatch))
            {
                return GetIndexData(entity as ItemBatch);
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Items are keyed by KeyId, the same value that GetEntityId returns.
        /// </summary>
        private EntityIndexData GetIndexData(ItemBE value)
        {
            if (value == null)
                return null;
            EntityIndexData Data = new EntityIndexData(value.KeyId);
            AddIndexData(Data, "KeyId", value.KeyId);
            AddIndexData(Data, "ShortName1", value.ShortName1);
            AddIndexData(Data, "Description", value.Description);
            AddIndexData(Data, "Barcode", value.Barcode);
            AddIndexData(Data, "PLU", value.PLU.ToString());
            AddIndexData(Data, "WarningMessage", value.WarningMessage);
            AddIndexData(Data, "Categories", value.CategoriesHolder);
            AddIndexData(Data, "Barcodes", value.AlternativeBarcodes);
            // These three helpers return "" outside the bulk load, and AddIndexData then drops the
            // field.
            AddIndexData(Data, "Batches", GetBatchesData(value.KeyId));
            AddIndexData(Data, "SerialNumbers", GetSerialNumbersData(value.KeyId));
            AddIndexData(Data, "ItemSupplierInfo", GetItemSupplierData(value.KeyId));


            if (value.ItemGroup != null)
                AddIndexData(Data, "ItemGroupDescription", value.ItemGroup.Description);

            if (value.ExtraInfo != null)
                AddIndexData(Data, "ExtraFieldData", value.ExtraInfo.ToJson());

            return Data;
        }

        /// <summary>
        /// Joins the keys of this item's batches, matched on ItemKeyId ignoring case; e.g. batches
        /// B1 and B2 of item "A10" give "B1;B2;".
        /// </summary>
        private string GetBatchesData(string itemKeyId)
        {
            StringBuilder fieldValue = new StringBuilder();

            if (batches != null)
                foreach (ItemBatch batch in batches.Where(x => x.ItemKeyId.Equals(itemKeyId, StringComparison.InvariantCultureIgnoreCase)))
                {
                    fieldValue.Append(batch.KeyId + ";");
                }
            return fieldValue.ToString();
        }

        /// <summary>
        /// Each serial number contributes up to three non-blank identifiers, each followed by ';'.
        /// For example, "X1" and "X2" with a blank third give "X1;X2;".
        /// </summary>
        private string GetSerialNumbersData(string itemKeyId)
        {
            StringBuilder fieldValue = new StringBuilder();
            if (batches != null)
                foreach (ItemSerialNumber serialNumber in serialNumbers.Where(x => x.ItemKeyId.Equals(itemKeyId, StringComparison.InvariantCultureIgnoreCase)))
                {
                    if (!string.IsNullOrWhiteSpace(serialNumber.Identifier1))
                        fieldValue.Append(serialNumber.Identifier1 + ";");
                    if (!string.IsNullOrWhiteSpace(serialNumber.Identifier2))
                        fieldValue.Append(serialNumber.Identifier2 + ";");
                    if (!string.IsNullOrWhiteSpace(serialNumber.Identifier3))
                        fieldValue.Append(serialNumber.Identifier3 + ";");
                }
            return fieldValue.ToString();
        }

        /// <summary>
        /// Joins the supplier-side item ids linked to this item, matched on ItemId ignoring case,
        /// e.g. "S-7;S-9;".
        /// </summary>
        private string GetItemSupplierData(string itemKeyId)
        {
            StringBuilder fieldValue = new StringBuilder();

            if (batches != null)
                foreach (ItemSupplier supplier in supplierItems.Where(x => x.ItemId.Equals(itemKeyId, StringComparison.InvariantCultureIgnoreCase)))
                {
                    fieldValue.Append(supplier.SupplierItemId + ";");
                }
            return fieldValue.ToString();
        }

        private void AddIndexData(EntityIndexData IndexData, String FieldName, String FieldValue)
        {
            if (!String.IsNullOrEmpty(FieldValue))
            {
                IndexData.Fields.Add(new IndexField(FieldName, FieldValue));
            }
        }
        /// <summary>
        /// The related lists must be loaded before the loop, because the per-item builder reads
        /// them.
        /// </summary>
        public List<EntityIndexData> GetIndexData()
        {
            batches = batchProvider.GetAll();
            serialNumbers = serialNumberProvider.GetAll();
            var supplierItemProvider = new ItemSupplierProvider();
            supplierItems = supplierItemProvider.GetAll();

            List<EntityIndexData> IndexData = new List<EntityIndexData>();
            for (int i = 0; i < GlobalVars.GlobalListItemBE.Count; i++)
            {
                IndexData.Add(GetIndexData(GlobalVars.GlobalListItemBE[i]));
            }
            // After this, single-entity calls add no batch or serial-number fields.
            batches = null;
            serialNumbers = null;
            return IndexData;
        }
    }
}
