using RalnoRa.Entities;
using RalnoRa.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using RalnoRa.Data.Providers;
using RalnoRa.License;

namespace RalnoRa.Data {
    /// <summary>
    /// Items (table Items): reading one item, saving and deleting, and the composite and contract
    /// details that belong to an item.
    /// </summary>
    public partial class ItemProvider {
        /// <summary>
        /// Item columns written by Save; Id is given by the database and the current stock is kept
        /// by the stock movements.
        /// </summary>
        private static readonly string[] SaveColumns =
        {
            "AlternativeTaxId", "AskingPrice", "AvailableOnline", "AverageCostPrice", "Barcode", "BarcodeType",
            "Calories", "Capacity", "CapacityUnit", "CarbonHydrates", "Cfop", "CofinsInCode", "CofinsInTax",
            "CofinsOutCode", "CofinsOutTax", "CompositeDetailsPriceType", "CompositePriceType",
            "CompositeProductionDuration", "CompositeProductionQuantity", "CompositeType", "CreationDate",
            "Description", "Discontinued", "DocumentsPrintingOrder", "EcoTaxValue", "ExtraDescription",
            "ExtraTableType", "Fats", "FcpTax", "FirstIntervalPriceLine", "FirstIntervalTime", "FixedCostPrice",
            "FixedWeight", "FollowItem", "Formula", "GroupId", "Guid", "GroupOnAccount", "GroupOnKitchen", "GroupOnOrders",
            "IcmsCode", "IcmsTax", "Image", "IpiCode", "IpiTax", "ItemType", "KerbWeight", "KeyId", "LocalPrinting",
            "MarginRef1", "MarginRef2", "MarginRef3", "MarginRef4", "MarginRef5", "MaxDiscount", "Measure1",
            "Measure2", "Measure3", "NetPrice1", "NetPrice2", "NetPrice3", "NetPrice4", "NetPrice5",
            "NotMinConsumption", "OrdersPrintingOrder", "PLU", "PictureId", "PisInCode", "PisInTax", "PisOutCode",
            "PisOutTax", "PreparationTime", "Printer1", "Printer10", "Printer11", "Printer12", "Printer13",
            "Printer14", "Printer15", "Printer16", "Printer17", "Printer18", "Printer19", "Printer2", "Printer20",
            "Printer3", "Printer4", "Printer5", "Printer6", "Printer7", "Printer8", "Printer9", "ProductionPrinter",
            "ProductionWarehouse", "Proteins", "PurchaseNetPrice", "PurchasePrice", "QuantityCalcMode",
            "QuantityFromBalance", "Remote1", "Remote2", "Remote3", "Remote4", "Remote5", "ReplacementItem",
            "RequiresQuantity", "RetailPrice1", "RetailPrice2", "RetailPrice3", "RetailPrice4", "RetailPrice5",
            "SaleComission", "SecondIntervalPriceLine", "SecondIntervalTime", "ServiceTxAuto", "ShortName1",
            "ShortName2", "ShortName3", "ShortName4", "ShortName5", "ShowComplements", "StockControl", "SyncGuid", "Tax1", "Tax2",
            "Tax3", "Tax4", "Tax5", "TaxOverProfit", "ThumbId", "UnavailableUntil", "UnitOfSale", "Video",
            "VisibleOnAutoPLU", "VisibleOnDelivery", "VisibleOnFamiN", "VisibleOnFamiX", "VisibleOnMobile",
            "WarningStock"
        };

        private readonly DbUniversal _currentDb;

        public ItemProvider() {
            _currentDb = Db.CurrentDatabase;
        }

        public ItemProvider(DbUniversal context) {
            _currentDb = context;
        }

        /// <summary>
        /// The item query with an optional condition (without WHERE) and what follows it, e.g. an
        /// ORDER BY.
        /// </summary>
        private string GetSelectQuery(string condition, string suffix) {
            return "SELECT items.* FROM items" + (string.IsNullOrEmpty(condition) ? string.Empty : " WHERE " + condition) + " " + (suffix ?? string.Empty);
        }

        /// <summary>
        /// The item with this key, with its categories, attributes and custom fields; null when
        /// there is none.
        /// </summary>
        public ItemBE Get(string keyId) {
            var row = _currentDb.GetDataRow(GetSelectQuery("items.KeyId = @p_keyId", ";"), _currentDb.CreateParameter("@p_keyId", keyId));
            if (row == null)
                return null;
            var categories = new ItemCategoriesProvider(_currentDb).GetItemCategories();
            return GetFromDataRow(row, categories, XDLicence.IsModuleActive(LicenseModules.StockControl), true, true);
        }

        public bool Save(ItemBE item, bool isNew) {
            // the item keeps one Guid and one SyncGuid (the readers take them from the row; settings such as the
            // model item and the cloud sync name it by them)
            if (item.Guid == Guid.Empty)
                item.Guid = Guid.NewGuid();
            if (item.SyncGuid == Guid.Empty)
                item.SyncGuid = Guid.NewGuid();
            // a new row leaves out the unset (null) fields, so the not-null text columns take their defaults
            var columns = SaveColumns.Where(c => _currentDb.ColumnExists("Items", c) && (!isNew || c == "KeyId"
                || typeof(ItemBE).GetProperty(c, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)?.GetValue(item) != null)).ToList();
            DataRowMapper.Save(_currentDb, "Items", item, columns, new[] { "KeyId" }, isNew);
            if (isNew) {
                var id = _currentDb.ExecuteScalarCommand("SELECT Id FROM Items WHERE KeyId = @p_keyId;", _currentDb.CreateParameter("@p_keyId", item.KeyId));
                if (id != null && id != DBNull.Value)
                    item.Id = Convert.ToInt32(id);
            }
            return true;
        }

        public bool Delete(ItemBE item) {
            return _currentDb.ExecuteCommand("DELETE FROM Items WHERE KeyId = @p_keyId;", _currentDb.CreateParameter("@p_keyId", item.KeyId)) > 0;
        }

        /// <summary>
        /// Sets the item's purchase prices (net and with tax).
        /// </summary>
        public void UpdateItemPurchasePrice(string keyId, RalnoRa.Entities.CommonStructures.Price price) {
            _currentDb.ExecuteCommand("UPDATE Items SET PurchaseNetPrice = @p_netPrice, PurchasePrice = @p_price WHERE KeyId = @p_keyId;",
                _currentDb.CreateParameter("@p_netPrice", price.NetPrice),
                _currentDb.CreateParameter("@p_price", price.TaxIncludedPrice),
                _currentDb.CreateParameter("@p_keyId", keyId));
        }

        private List<CompositeDetail> LoadItemCompositeDetails(string keyId) {
            return LoadItemCompositeDetails(_currentDb, keyId);
        }

        /// <summary>
        /// The components of a composite item in their order.
        /// </summary>
        private static List<CompositeDetail> LoadItemCompositeDetails(DbUniversal db, string keyId) {
            var table = db.GetDataTable("SELECT * FROM CompositeDetail WHERE ItemKeyId = @p_keyId ORDER BY Ordering;", db.CreateParameter("@p_keyId", keyId));
            return DataRowMapper.FillAll<CompositeDetail>(table);
        }

        private List<ItemContractDetail> LoadItemContractDetails(string keyId) {
            return LoadItemContractDetails(_currentDb, keyId);
        }

        /// <summary>
        /// What a contract item covers; databases without the contract tables give none.
        /// </summary>
        private static List<ItemContractDetail> LoadItemContractDetails(DbUniversal db, string keyId) {
            if (!db.TableExists("ItemContractDetail"))
                return new List<ItemContractDetail>();
            var table = db.GetDataTable("SELECT * FROM ItemContractDetail WHERE ItemKeyId = @p_keyId;", db.CreateParameter("@p_keyId", keyId));
            return DataRowMapper.FillAll<ItemContractDetail>(table);
        }
    }
}
