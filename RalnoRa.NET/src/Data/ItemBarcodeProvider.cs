using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// The extra barcodes of items (table ItemsBarcodes), unique per item and barcode.
    /// </summary>
    public class ItemBarcodeProvider
    {
        private readonly DbUniversal _currentDb;

        public ItemBarcodeProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public ItemBarcodeProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// Every item barcode, by item and barcode: the symbology's name in BarcodeTypeDescription,
        /// the attribute code as Attributes. NetPrice is not stored, so it stays 0.
        /// </summary>
        public List<ItemBarcodeBE> GetAll()
        {
            var barcodes = new List<ItemBarcodeBE>();
            DataTable table = _currentDb.GetDataTable("SELECT ItemKeyId, Barcode, BarcodeType, Description, Quantity, RetailPrice, ItemAttributeCode FROM ItemsBarcodes ORDER BY ItemKeyId, Barcode;");
            foreach (DataRow row in table.Rows)
            {
                int barcodeType = row.IsNull("BarcodeType") ? 0 : Convert.ToInt32(row["BarcodeType"]);
                barcodes.Add(new ItemBarcodeBE
                {
                    ItemKeyId = row["ItemKeyId"].ToString(),
                    Barcode = row["Barcode"].ToString(),
                    BarcodeType = barcodeType,
                    BarcodeTypeDescription = ((BarcodeType)barcodeType).ToString(),
                    Description = row.IsNull("Description") ? null : row["Description"].ToString(),
                    Quantity = row.IsNull("Quantity") ? 0 : Convert.ToInt32(row["Quantity"]),
                    RetailPrice = row.IsNull("RetailPrice") ? 0 : Convert.ToDecimal(row["RetailPrice"]),
                    Attributes = ItemAttributeElement.FromKey(row["ItemAttributeCode"].ToString())
                });
            }
            return barcodes;
        }

        /// <summary>
        /// Inserts the barcode (isNew) or updates the row of the same item and barcode. The table
        /// keeps the tax-included price only, so NetPrice is not stored. Returns false after
        /// logging any error.
        /// </summary>
        public bool Save(ItemBarcodeBE entity, bool isNew)
        {
            DbParameter[] parameters =
            {
                _currentDb.CreateParameter("@p_itemKeyId", entity.ItemKeyId),
                _currentDb.CreateParameter("@p_barcode", entity.Barcode),
                _currentDb.CreateParameter("@p_barcodeType", entity.BarcodeType),
                _currentDb.CreateParameter("@p_description", (object)entity.Description ?? DBNull.Value),
                _currentDb.CreateParameter("@p_quantity", entity.Quantity),
                _currentDb.CreateParameter("@p_retailPrice", entity.RetailPrice)
            };

            string sql = isNew
                ? @"INSERT INTO ItemsBarcodes (ItemKeyId, Barcode, BarcodeType, Description, Quantity, RetailPrice)
                    VALUES (@p_itemKeyId, @p_barcode, @p_barcodeType, @p_description, @p_quantity, @p_retailPrice);"
                : @"UPDATE ItemsBarcodes SET BarcodeType = @p_barcodeType, Description = @p_description, Quantity = @p_quantity, RetailPrice = @p_retailPrice
                    WHERE ItemKeyId = @p_itemKeyId AND Barcode = @p_barcode;";

            try
            {
                _currentDb.ExecuteCommand(sql, parameters);
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return false;
            }
        }
    }
}
