using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Entities.CommonStructures;
using RalnoRa.Framework;
using RalnoRa.Plugins.Manager;
using RalnoRa.Utils;

namespace RalnoRa.Business
{
    /// <summary>
    /// States of a document line while the document is built (SalesDocumentDetail.State).
    /// </summary>
    public static class AutoSaveProperty
    {
        public const DetailStateType ADDED = DetailStateType.New;
        public const DetailStateType MODIFIED = DetailStateType.Changed;
        public const DetailStateType SAVED = DetailStateType.Saved;
    }

    /// <summary>
    /// How an item is added to a line: validate checks the item and its stock, updateStock loads
    /// the line's stock, force skips the checks that would refuse the item.
    /// </summary>
    [Flags]
    public enum ItemDetailAdditionFlags
    {
        none = 0,
        validate = 1 << 0,
        updateStock = 1 << 1,
        force = 1 << 2
    }

    /// <summary>
    /// Builds one line of the document of a SalesDocumentManager: item, quantity, price, tax,
    /// discounts and warehouse, then commits it to the document.
    /// </summary>
    public class SalesDocumentDetailManager : DocumentDetailManager
    {
        #region Private Members

        private readonly SalesDocumentManager _documentManager;
        private readonly DbUniversal _context;
        private SalesDocumentDetail _detail;
        private bool _isNew;
        private bool _raiseEvents;
        private bool _advancedDiscountsApplied;

        #endregion

        public SalesDocumentDetailManager(SalesDocumentManager documentManager, DbUniversal context)
        {
            _documentManager = documentManager;
            _context = context;
        }

        public SalesDocumentDetail CurrentDetail
        {
            get { return _detail; }
        }

        private ItemTransactionDocument Document
        {
            get { return _documentManager.CurrentDocument; }
        }

        #region Init / Commit

        /// <summary>
        /// Starts a new line of the document; isReturn marks a returned quantity, raiseEvents
        /// hands each change to the detail plug-ins.
        /// </summary>
        public void Init(bool isReturn, bool raiseEvents)
        {
            _isNew = true;
            _raiseEvents = raiseEvents;

            var document = Document;
            _detail = new SalesDocumentDetail
            {
                Guid = Guid.NewGuid(),
                DocumentGuid = document != null ? document.Guid : Guid.Empty,
                Quantity = 0,
                Price = new Price(),
                DiscountPercent = new DiscountPercentage(),
                TaxValue = new TaxValue(),
                TaxValues = new List<TaxValue>(),
                IsReturn = isReturn,
                State = AutoSaveProperty.ADDED,
                OriginWarehouse = _documentManager.DefaultWarehouseId,
                TaxPointDate = _documentManager.DefaultTaxPointDate,
                StockFlow = document != null && document.TypeEntity != null ? (StockFlow)document.TypeEntity.StockFlow : StockFlow.none
            };
            _detail.AppendExtraTableReferences();
        }

        /// <summary>
        /// Works on a line that is already in the document.
        /// </summary>
        public void Init(SalesDocumentDetail detail, bool isReturn, bool raiseEvents)
        {
            _detail = detail;
            _isNew = Document == null || !Document.Details.Contains(detail);
            _raiseEvents = raiseEvents;
            if (isReturn)
            {
                _detail.IsReturn = true;
            }
        }

        /// <summary>
        /// Puts the line into the document (a new one at the end). A line without item or with a
        /// zero quantity is refused when validate is set. calculateDocument recalculates the
        /// document totals at once.
        /// </summary>
        public bool Commit(bool calculateDocument, bool validate)
        {
            if (_detail == null || Document == null)
            {
                return false;
            }

            if (validate && (_detail.Item == null || _detail.Quantity == 0))
            {
                return false;
            }

            Calculate();

            if (_isNew)
            {
                _detail.State = AutoSaveProperty.ADDED;
                Document.Details.Add(_detail);
                _isNew = false;
            }
            else if (_detail.State != AutoSaveProperty.ADDED)
            {
                _detail.State = AutoSaveProperty.MODIFIED;
            }

            _documentManager.UpdateDetailSupplierInfo(_detail);

            if (calculateDocument)
            {
                _documentManager.Calculate();
            }

            return true;
        }

        #endregion

        #region Setters

        /// <summary>
        /// Sets the item (with the chosen attribute values) and its group, price, tax and costs,
        /// as the document kind and the customer's price line give them. With validate a
        /// discontinued item is refused unless force is given; updateStock loads the stock.
        /// </summary>
        public FunctionResponse SetItem(ItemBE item, List<ItemAttributeElement> attributes = null, ItemDetailAdditionFlags flags = ItemDetailAdditionFlags.none)
        {
            var response = new FunctionResponse(true);

            if (_detail == null)
            {
                response.AppendError("No line is being edited.");
                return response;
            }

            if (item == null)
            {
                response.AppendError("The item does not exist.");
                return response;
            }

            bool force = (flags & ItemDetailAdditionFlags.force) != 0;
            if ((flags & ItemDetailAdditionFlags.validate) != 0 && !force && item.Discontinued && !_documentManager.IsStock)
            {
                response.AppendError("The item " + item.KeyId + " is discontinued.");
                return response;
            }

            _detail.Item = item;
            _detail.ItemKeyId = item.KeyId;
            _detail.ItemGroup = GlobalVars.GlobalListItemGroups?.FirstOrDefault(x => x.Id == item.GroupId);
            _detail.AverageCostPrice = item.AverageCostPrice;
            _detail.LastCostPrice = item.PurchaseNetPrice;
            _detail.AttributesInfo = attributes != null && attributes.Count > 0
                ? new ItemDocAttributeInfo { Attributes = attributes }
                : null;
            _detail.CurrentStock = null;

            SetTaxFromItem();
            SetPriceFromItem();

            if ((flags & ItemDetailAdditionFlags.updateStock) != 0 && item.StockControl)
            {
                UpdateDetailStock(_detail);
            }

            OnValueChanged("Item");
            return response;
        }

        /// <summary>
        /// The item of a typed code: by its key, or by a barcode (ItemsBarcodes, then the item's
        /// own barcode). A barcode of an attribute combination gives that combination's key in
        /// keyFormat. Null when nothing matches.
        /// </summary>
        public ItemBE HandleItemKeyId(string code, ref string keyFormat, bool isBarcode)
        {
            if (string.IsNullOrWhiteSpace(code))
            {
                return null;
            }

            code = code.Trim();

            if (!isBarcode)
            {
                return FindItem(code);
            }

            DataRow row = _context.GetDataRow("SELECT ItemKeyId, ItemAttributeCode FROM ItemsBarcodes WHERE Barcode = @p_barcode LIMIT 1;",
                _context.CreateParameter("@p_barcode", code));
            if (row != null && !row.IsNull("ItemKeyId"))
            {
                ItemBE item = FindItem(row["ItemKeyId"].ToString());
                if (item != null)
                {
                    string attributeCode = row.IsNull("ItemAttributeCode") ? string.Empty : row["ItemAttributeCode"].ToString();
                    if (!string.IsNullOrEmpty(attributeCode))
                    {
                        keyFormat = attributeCode;
                    }
                    return item;
                }
            }

            return GlobalVars.GlobalListItemBE?.FirstOrDefault(x => string.Equals(x.Barcode, code, StringComparison.InvariantCultureIgnoreCase));
        }

        private ItemBE FindItem(string keyId)
        {
            ItemBE item = null;
            if (GlobalVars.GlobalDictionaryItems != null && GlobalVars.GlobalDictionaryItems.TryGetValue(keyId, out item))
            {
                return item;
            }

            item = GlobalVars.GlobalListItemBE?.FirstOrDefault(x => string.Equals(x.KeyId, keyId, StringComparison.InvariantCultureIgnoreCase));
            return item ?? new ItemProvider(_context).Get(keyId);
        }

        /// <summary>
        /// With validate, an outgoing line of a stock-controlled item may not take more than the
        /// available stock unless the item or its warehouse allows negative stock; updateStock
        /// loads the stock first.
        /// </summary>
        public bool SetQuantity(decimal quantity, bool validate, bool updateStock)
        {
            if (_detail == null)
            {
                return false;
            }

            if ((updateStock || validate) && _detail.Item != null && _detail.Item.StockControl)
            {
                UpdateDetailStock(_detail);
            }

            if (validate && !CanTakeQuantity(quantity))
            {
                return false;
            }

            _detail.Quantity = quantity;
            Calculate();

            OnValueChanged("Quantity");
            return true;
        }

        private bool CanTakeQuantity(decimal quantity)
        {
            ItemBE item = _detail.Item;
            if (item == null || !item.StockControl || _detail.StockFlow != StockFlow.outgoing || _detail.CurrentStock == null)
            {
                return true;
            }

            // Permission 1 always allows negative stock, 2 never; otherwise the warehouse decides.
            bool allowNegative;
            if (item.NegativeStockPermission == 1)
            {
                allowNegative = true;
            }
            else if (item.NegativeStockPermission == 2)
            {
                allowNegative = false;
            }
            else
            {
                WarehouseBE warehouse = GlobalVars.GlobalListWarehouses?.FirstOrDefault(x => x.Id == _detail.OriginWarehouse);
                allowNegative = warehouse != null && warehouse.AllowNegativeStock;
            }

            return allowNegative || quantity <= _detail.CurrentStock.AvailableQuantity;
        }

        /// <summary>
        /// A unit price in the document's price mode (with or without tax).
        /// </summary>
        public bool SetUnitPrice(decimal price)
        {
            if (_detail == null)
            {
                return false;
            }

            SetPrice(price, Document != null && Document.HasTaxIncludedPrices);
            Calculate();
            OnValueChanged("Price");
            return true;
        }

        public bool SetWarehouse(int warehouseId)
        {
            if (_detail == null)
            {
                return false;
            }

            _detail.OriginWarehouse = warehouseId;
            _detail.CurrentStock = null;
            OnValueChanged("OriginWarehouse");
            return true;
        }

        public bool SetDiscountPercentage1(decimal discount)
        {
            if (_detail == null)
            {
                return false;
            }

            DiscountPercentage percent = _detail.DiscountPercent;
            percent.Percentage1 = discount;
            percent.TotalPercentage = GetTotalPercentage(percent);
            _detail.DiscountPercent = percent;

            Calculate();
            OnValueChanged("DiscountPercent");
            return true;
        }

        /// <summary>
        /// After a change of customer the advanced discounts given to the lines no longer hold:
        /// with lines present they are recalculated without them.
        /// </summary>
        public void ResetAdvancedDiscountDetailSettings(bool recalculateDetails)
        {
            _advancedDiscountsApplied = false;

            if (recalculateDetails && Document != null)
            {
                foreach (SalesDocumentDetail detail in Document.Details)
                {
                    Calculate(detail);
                }
            }
        }

        public bool AdvancedDiscountsApplied
        {
            get { return _advancedDiscountsApplied; }
            set { _advancedDiscountsApplied = value; }
        }

        #endregion

        #region Price and tax

        /// <summary>
        /// Sales take the retail price of the customer's price line (or the terminal's, or line
        /// 1); purchases the purchase price; stock documents the average cost.
        /// </summary>
        public void SetPriceFromItem()
        {
            if (_detail == null || _detail.Item == null)
            {
                return;
            }

            ItemBE item = _detail.Item;
            var document = Document;

            if (_documentManager.IsSale)
            {
                int priceLine = GetPriceLine();
                decimal retail, net;
                switch (priceLine)
                {
                    case 2: retail = item.RetailPrice2; net = item.NetPrice2; break;
                    case 3: retail = item.RetailPrice3; net = item.NetPrice3; break;
                    case 4: retail = item.RetailPrice4; net = item.NetPrice4; break;
                    case 5: retail = item.RetailPrice5; net = item.NetPrice5; break;
                    default: retail = item.RetailPrice1; net = item.NetPrice1; break;
                }

                if (net == 0 && retail != 0)
                {
                    SetPrice(retail, true);
                }
                else
                {
                    _detail.Price = new Price { NetPrice = net, TaxIncludedPrice = retail != 0 ? retail : AddTax(net) };
                }
                _detail.UnitPrice = document != null && document.HasTaxIncludedPrices ? _detail.Price.TaxIncludedPrice : _detail.Price.NetPrice;
            }
            else if (_documentManager.IsPurchase)
            {
                SetPrice(item.PurchaseNetPrice, false);
                _detail.UnitPrice = item.PurchaseNetPrice;
            }
            else
            {
                SetPrice(item.AverageCostPrice, false);
                _detail.UnitPrice = item.AverageCostPrice;
            }
        }

        private int GetPriceLine()
        {
            var document = Document;
            Entity entity = document != null ? document.Entity : null;

            if (entity != null && entity.PriceLine >= 1 && entity.PriceLine <= 5)
            {
                return entity.PriceLine;
            }

            if (entity != null && entity.DefaultRetailPrice >= 1 && entity.DefaultRetailPrice <= 5)
            {
                return entity.DefaultRetailPrice;
            }

            DocDefaultsConfig docDefault = document != null ? _documentManager.CurrentTerminal?.GetDocDefaultsConfig(document.Type) : null;
            if (docDefault != null && docDefault.PriceLine >= 1 && docDefault.PriceLine <= 5)
            {
                return docDefault.PriceLine;
            }

            return 1;
        }

        /// <summary>
        /// The line's tax is the item's first tax.
        /// </summary>
        public void SetTaxFromItem()
        {
            if (_detail == null || _detail.Item == null)
            {
                return;
            }

            XConfigTaxesBE tax = GlobalVars.GlobalListTaxes?.FirstOrDefault(x => x.Id == _detail.Item.Tax1);
            if (tax == null)
            {
                _detail.TaxValue = new TaxValue { Id = _detail.Item.Tax1 };
                return;
            }

            _detail.TaxValue = new TaxValue
            {
                Id = tax.Id,
                Tax = tax.Tax,
                TaxCode = tax.TaxCode,
                TaxType = tax.TaxType,
                Description = tax.Description,
                DocumentDescription = tax.DocumentDescription,
                ExemptionKeyId = tax.ExemptionKeyId
            };

            // The price without tax stays; the price with tax follows the new rate.
            if (_detail.Price.NetPrice != 0)
            {
                SetPrice(_detail.Price.NetPrice, false);
            }
        }

        private void SetPrice(decimal price, bool taxIncluded)
        {
            decimal rate = _detail.TaxValue != null ? _detail.TaxValue.Tax : 0;
            if (taxIncluded)
            {
                _detail.Price = new Price { TaxIncludedPrice = price, NetPrice = rate == 0 ? price : price / (1 + rate / 100m) };
            }
            else
            {
                _detail.Price = new Price { NetPrice = price, TaxIncludedPrice = price * (1 + rate / 100m) };
            }
        }

        private decimal AddTax(decimal net)
        {
            decimal rate = _detail.TaxValue != null ? _detail.TaxValue.Tax : 0;
            return net * (1 + rate / 100m);
        }

        #endregion

        #region Calculate

        /// <summary>
        /// Totals of the current line.
        /// </summary>
        public void Calculate()
        {
            if (_detail != null)
            {
                Calculate(_detail);
            }
        }

        private void Calculate(SalesDocumentDetail detail)
        {
            var document = Document;
            decimal headerDiscount = 0;
            bool taxIncluded = false;
            if (document != null)
            {
                headerDiscount = document.HeaderDiscountPercentage.TotalPercentage != 0
                    ? document.HeaderDiscountPercentage.TotalPercentage
                    : document.HeaderDiscountPercentage.Percentage1;
                taxIncluded = document.HasTaxIncludedPrices;
            }
            CalculateDetail(detail, headerDiscount, taxIncluded);
        }

        /// <summary>
        /// Line totals: quantity times price, less the line discounts one after the other and the
        /// header discount, then the tax on what is left. With tax-included prices the total is
        /// worked out from the price with tax, so it matches what the customer sees.
        /// </summary>
        public void CalculateDetail(SalesDocumentDetail detail, decimal headerDiscountPercentage, bool taxIncludedPrices)
        {
            decimal rate = detail.TaxValue != null ? detail.TaxValue.Tax : 0;
            var discounts = detail.DiscountPercent;

            decimal net, tax, total;
            if (taxIncludedPrices)
            {
                decimal gross = Math.Round(detail.Quantity * detail.Price.TaxIncludedPrice, 2, MidpointRounding.AwayFromZero);
                total = ApplyPercentage(ApplyDiscounts(gross, discounts), headerDiscountPercentage);
                net = Math.Round(total / (1 + rate / 100m), 2, MidpointRounding.AwayFromZero);
                tax = total - net;
            }
            else
            {
                decimal gross = Math.Round(detail.Quantity * detail.Price.NetPrice, 2, MidpointRounding.AwayFromZero);
                net = ApplyPercentage(ApplyDiscounts(gross, discounts), headerDiscountPercentage);
                tax = Math.Round(net * rate / 100m, 2, MidpointRounding.AwayFromZero);
                total = net + tax;
            }

            detail.TotalNetAmount = net;
            detail.TotalTaxAmount = tax;
            detail.TotalAmount = total;
            // The line's revenue without tax, as accounting posts it to the sales account.
            detail.TotalIncome = net;

            if (detail.TaxValue != null)
            {
                detail.TaxValue.TaxAmount = tax;
                detail.TaxValue.TaxIncidenceAmount = net;
                detail.TaxValue.TaxTotalAmount = total;
            }
        }

        /// <summary>
        /// The three line discounts one after the other: 100 with 10% and 5% gives 85.50.
        /// </summary>
        public static decimal ApplyDiscounts(decimal amount, DiscountPercentage discounts)
        {
            amount = ApplyPercentage(amount, discounts.Percentage1);
            amount = ApplyPercentage(amount, discounts.Percentage2);
            amount = ApplyPercentage(amount, discounts.Percentage3);
            return amount;
        }

        private static decimal ApplyPercentage(decimal amount, decimal percentage)
        {
            if (percentage == 0)
            {
                return amount;
            }
            return Math.Round(amount * (1 - percentage / 100m), 2, MidpointRounding.AwayFromZero);
        }

        private static decimal GetTotalPercentage(DiscountPercentage percent)
        {
            decimal remaining = (1 - percent.Percentage1 / 100m) * (1 - percent.Percentage2 / 100m) * (1 - percent.Percentage3 / 100m);
            return Math.Round((1 - remaining) * 100m, 4);
        }

        #endregion

        #region Stock

        /// <summary>
        /// Loads the stock of the line's item in its warehouse (with its attributes); an item with
        /// no stock row gets an empty one.
        /// </summary>
        public void UpdateDetailStock(SalesDocumentDetail detail)
        {
            if (detail == null || string.IsNullOrEmpty(detail.ItemKeyId))
            {
                return;
            }

            var provider = new ItemStockProvider(_context);
            ItemStock stock = detail.HasAttributes()
                ? provider.Get(detail.ItemKeyId, detail.OriginWarehouse, detail.AttributesInfo.Attributes)
                : provider.Get(detail.ItemKeyId, detail.OriginWarehouse);

            detail.CurrentStock = stock ?? new ItemStock
            {
                ItemKeyId = detail.ItemKeyId,
                WarehouseId = detail.OriginWarehouse,
                IsNew = true
            };
        }

        #endregion

        private void OnValueChanged(string propertyName)
        {
            if (_raiseEvents)
            {
                DocumentExtensionManager.DetailValueChanged(_documentManager, _detail, propertyName);
            }
        }
    }
}
