using System;
using System.Collections.Generic;
using System.Linq;
using RalnoRa.Business;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Entities.CommonStructures;
using RalnoRa.Framework;
using RalnoRa.Plugins;
using RalnoRa.Utils;

namespace RalnoRa.ViewModel
{
    /// <summary>
    /// Brings the orders of the current online shop (OnlineShop.Current) in as sales documents of
    /// the type and series of the integration settings, and acknowledges each order saved.
    /// </summary>
    public class OnlineShopViewModel
    {
        private readonly OnlineShopIntegrationSettings _settings = new OnlineShopIntegrationSettings();
        private readonly ConfigProvider _configProvider = new ConfigProvider();

        public OnlineShopViewModel()
        {
            _configProvider.Get(_settings);
        }

        /// <summary>
        /// The automatic sync, without questions (SilentMode): the items first when AutoSyncItems
        /// is set and the shop takes them; then a shop that syncs by date gives the orders made
        /// since the last sync (SyncStamp), any other its pending orders. An order that cannot be
        /// saved is logged and left unacknowledged, so the shop gives it again; the stamp moves to
        /// the start of this sync only when every order was saved.
        /// </summary>
        public void StartAutoSync()
        {
            IOnlineShopClient shop = OnlineShop.Current;
            if (shop == null)
                return;

            _settings.SilentMode = true;
            DateTime syncStart = DateTime.Now;

            // The items go with the settings as they stand, so the shop can send only what changed
            // since the last sync (OnlyResendUpdated, SyncStamp).
            if (_settings.AutoSyncItems && shop.CanSyncItems && GlobalVars.GlobalListItemBE != null)
            {
                shop.SyncItems(GlobalVars.GlobalListItemBE.ToList(), _settings);
            }

            List<OnlineShopOrder> orders = shop.CanSyncByDate ? shop.GetOrders(_settings.SyncStamp, syncStart) : shop.GetOrders();

            bool allSaved = true;
            foreach (OnlineShopOrder order in orders ?? new List<OnlineShopOrder>())
            {
                Guid documentGuid;
                if (CreateDocument(order, out documentGuid))
                {
                    shop.AcknowledgeOrder(order, documentGuid);
                }
                else
                {
                    allSaved = false;
                }
            }

            if (allSaved)
            {
                _settings.SyncStamp = syncStart;
                _configProvider.Save(_settings);
            }
        }

        /// <summary>
        /// One order as a sales document: the customer by its VAT number (created first when the
        /// settings allow it, else the final consumer), the settings' salesman and warehouse, the
        /// order's reference, notes and discount, and its lines with the shop's quantity, price
        /// and discount. An item the program does not know fails the order; an order already saved
        /// as a document of that type gives that document.
        /// </summary>
        private bool CreateDocument(OnlineShopOrder order, out Guid documentGuid)
        {
            documentGuid = Guid.Empty;
            DbUniversal context = Db.CurrentDatabase.Clone();
            var manager = new SalesDocumentManager(context, EDocumentType.Sales);
            try
            {
                if (!manager.Init()
                    || (_settings.DocumentTypeId != 0 && !manager.SetType(_settings.DocumentTypeId))
                    || (_settings.SerieId != 0 && !manager.SetSeries(_settings.SerieId)))
                {
                    Log.Write("Online shop order " + order.OrderId + ": the document type or series of the settings cannot be used.");
                    return false;
                }

                // An order brought in before (a sync whose stamp did not move) is only acknowledged.
                object existing = context.ExecuteScalarCommand(
                    "SELECT Guid FROM DocumentsHeaders WHERE ExtraDocReference = @p_orderId AND DocumentTypeId = @p_typeId AND (Deleted IS NULL OR Deleted = 0) LIMIT 1;",
                    context.CreateParameter("@p_orderId", order.OrderId),
                    context.CreateParameter("@p_typeId", manager.CurrentDocument.Type));
                if (existing != null && existing != DBNull.Value && Guid.TryParse(existing.ToString(), out documentGuid))
                    return true;

                Entity customer = GetCustomer(order, context);
                if (customer != null)
                    manager.SetEntity(customer, true);
                if (_settings.DefaultSalesmanId != 0)
                    manager.SetSalesmanId(_settings.DefaultSalesmanId);

                ItemTransactionDocument document = manager.CurrentDocument;
                document.ExtraDocReference = order.OrderId;
                if (!string.IsNullOrEmpty(order.Observations))
                    document.Observation = order.Observations;
                if (order.DiscountPercent != 0)
                    document.HeaderDiscountPercentage = new DiscountPercentage { Percentage1 = order.DiscountPercent, TotalPercentage = order.DiscountPercent };

                bool taxIncluded = order.IsTaxIncluded ?? document.HasTaxIncludedPrices;
                SalesDocumentDetailManager detailManager = manager.DetailManager;
                foreach (OnlineShopOrderDetail line in order.Details ?? new List<OnlineShopOrderDetail>())
                {
                    string keyFormat = null;
                    ItemBE item = detailManager.HandleItemKeyId(line.ItemID, ref keyFormat, false);
                    detailManager.Init(false, false);
                    if (item == null || !detailManager.SetItem(item, line.ItemAttributes).Success)
                    {
                        Log.Write("Online shop order " + order.OrderId + ": item " + line.ItemID + " was not found.");
                        return false;
                    }

                    if (_settings.DefaultWarehouse != 0)
                        detailManager.SetWarehouse(_settings.DefaultWarehouse);

                    // The shop's price is turned into the document's price mode with the shop's rate.
                    decimal price = line.UnitPrice;
                    if (taxIncluded && !document.HasTaxIncludedPrices)
                        price = price / (1 + line.TaxRate / 100m);
                    else if (!taxIncluded && document.HasTaxIncludedPrices)
                        price = price * (1 + line.TaxRate / 100m);
                    detailManager.SetUnitPrice(price);
                    if (line.DiscountPercent != 0)
                        detailManager.SetDiscountPercentage1(line.DiscountPercent);
                    detailManager.SetQuantity(line.Quantity, false, false);
                    detailManager.Commit(false, false);
                }

                manager.Calculate();
                if (!manager.Validate() || !manager.Save())
                {
                    Log.Write("Online shop order " + order.OrderId + " was not saved: " + string.Join("; ", manager.ValidationErrors));
                    return false;
                }

                documentGuid = document.Guid;
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return false;
            }
            finally
            {
                manager.Dispose();
            }
        }

        /// <summary>
        /// The customer with the order's VAT number; with none, a new customer from the order when
        /// AutoCreateCustomer is set (the next numeric key), else null (the final consumer stays).
        /// </summary>
        private Entity GetCustomer(OnlineShopOrder order, DbUniversal context)
        {
            if (string.IsNullOrWhiteSpace(order.CustomerVat))
                return null;

            string vat = order.CustomerVat.Trim();
            Entity customer = GlobalVars.GlobalDictionaryEntities?.Values.FirstOrDefault(x => x.IsCustomer && x.Vat == vat)
                ?? new EntityProvider(context).GetAll().FirstOrDefault(x => x.IsCustomer && x.Vat == vat);
            if (customer != null || !_settings.AutoCreateCustomer)
                return customer;

            long number;
            long nextKey = new EntityProvider(context).GetAll()
                .Select(x => long.TryParse(x.KeyId, out number) ? number : 0)
                .DefaultIfEmpty(0).Max() + 1;
            customer = new Entity
            {
                KeyId = nextKey.ToString(),
                Name = order.CustomerName,
                Vat = vat,
                Address = order.CustomerAddress,
                PostalCode = order.CustomerPostalCode,
                City = order.CustomerLocality,
                Email1 = order.Email,
                Phone1 = order.Telephone,
                IsCustomer = true,
                PriceLine = _settings.PriceLine,
                IsNew = true
            };
            new EntityProvider(context).Save(customer, true);
            if (GlobalVars.GlobalDictionaryEntities != null)
                GlobalVars.GlobalDictionaryEntities[customer.KeyId] = customer;
            return customer;
        }
    }
}
