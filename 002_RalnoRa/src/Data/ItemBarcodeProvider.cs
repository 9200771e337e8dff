using System;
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
