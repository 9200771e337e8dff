/*
 * Builds one ItemBE entity from a DataRow of item data: each column is checked for DBNull and
 * converted into the matching property, and a few columns get an explicit value when null. Besides
 * the row itself, the method pulls in related data: the category map passed in by the caller,
 * batch, serial number and attribute definitions held in GlobalVars, and, depending on the item
 * type and the flags, composite or contract details, extendable fields and attribute mappings and
 * prices loaded through other providers built on _currentDb. The stockControl argument can switch
 * off the row's own stock control setting, and the two load flags decide whether the extra loads
 * run at all.
 */
using RalnoRa.Entities;
using RalnoRa.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RalnoRa.Data.Providers;

namespace RalnoRa.Data {
    public partial class ItemProvider : IEntityProvider<ItemBE>, IEntityProvider<ItemBE, string> {
        /// <summary>
        /// Maps a single row into a new ItemBE, or returns null for a null row. Every column named
        /// below must exist in the row's table, because DataRow.IsNull and the indexer throw
        /// ArgumentException for an unknown column name. itemCategories is keyed by item KeyId and
        /// must not be null, since it is read without a check. The database type of _currentDb is
        /// used to read boolean columns, and _currentDb is handed to each helper provider. The
        /// result's properties are set column by column, and the later steps depend on values that
        /// earlier lines already set.
        /// </summary>
        private ItemBE GetFromDataRow(DataRow dr,
            Dictionary<string, Dictionary<int, ItemCategories>> itemCategories, bool stockControl,
            bool loadAttributeInfo, bool loadExtendableFields) {
            // A null row yields a null item rather than an exception, so callers mapping a whole
            // table must handle null entries.
            if (dr == null) return null;

            var result = new ItemBE();

            // Numeric columns are converted through their string form, so a stored 42 becomes "42"
            // and then 42. A non-numeric or out-of-range text makes Convert.ToInt32 throw
            // FormatException or OverflowException, which aborts the whole mapping.
            if (!dr.IsNull("Id"))
                result.Id = Convert.ToInt32(dr["Id"].ToString());

            // The Guid starts as a fresh random value and is replaced only when the column holds
            // parseable text. A null column or text such as "abc" leaves the random Guid in place,
            // so such an item gets a different Guid each time it is loaded.
            result.Guid = Guid.NewGuid();
            if (!dr.IsNull("Guid") && Guid.TryParse(dr["Guid"].ToString(), out var uuid))
                result.Guid = uuid;

            // KeyId is read without a null check. DBNull.ToString() returns an empty string, so a
            // null key becomes "", and that empty string is then used for the category lookup and
            // the per-item loads further down.
            result.KeyId = dr["KeyId"].ToString();

            if (!dr.IsNull("GroupId"))
                result.GroupId = Convert.ToInt32(dr["GroupId"].ToString());

            if (!dr.IsNull("Description"))
                result.Description = dr["Description"].ToString();

            if (!dr.IsNull("ShortName1"))
                result.ShortName1 = dr["ShortName1"].ToString();

            if (!dr.IsNull("ShortName2"))
                result.ShortName2 = dr["ShortName2"].ToString();

            if (!dr.IsNull("ShortName3"))
                result.ShortName3 = dr["ShortName3"].ToString();

            if (!dr.IsNull("ShortName4"))
                result.ShortName4 = dr["ShortName4"].ToString();

            if (!dr.IsNull("ShortName5"))
                result.ShortName5 = dr["ShortName5"].ToString();

            if (!dr.IsNull("Barcode"))
                result.Barcode = dr["Barcode"].ToString();

            // Decimal columns go through StringUtils.StringToDecimal on the text form, unlike
            // Max_Value and CompositeProductionQuantity further down, which use Convert.ToDecimal.
            if (!dr.IsNull("RetailPrice1"))
                result.RetailPrice1 = StringUtils.StringToDecimal(dr["RetailPrice1"].ToString());

            if (!dr.IsNull("RetailPrice2"))
                result.RetailPrice2 = StringUtils.StringToDecimal(dr["RetailPrice2"].ToString());

            if (!dr.IsNull("RetailPrice3"))
                result.RetailPrice3 = StringUtils.StringToDecimal(dr["RetailPrice3"].ToString());

            if (!dr.IsNull("RetailPrice4"))
                result.RetailPrice4 = StringUtils.StringToDecimal(dr["RetailPrice4"].ToString());

            if (!dr.IsNull("RetailPrice5"))
                result.RetailPrice5 = StringUtils.StringToDecimal(dr["RetailPrice5"].ToString());

            if (!dr.IsNull("PurchasePrice"))
                result.PurchasePrice = StringUtils.StringToDecimal(dr["PurchasePrice"].ToString());

            // The five tax columns hold integers. A null column leaves the property at whatever
            // value ItemBE gives it on construction.
            if (!dr.IsNull("Tax1"))
                result.Tax1 = Convert.ToInt32(dr["Tax1"].ToString());

            if (!dr.IsNull("Tax2"))
                result.Tax2 = Convert.ToInt32(dr["Tax2"].ToString());

            if (!dr.IsNull("Tax3"))
                result.Tax3 = Convert.ToInt32(dr["Tax3"].ToString());

            if (!dr.IsNull("Tax4"))
                result.Tax4 = Convert.ToInt32(dr["Tax4"].ToString());

            if (!dr.IsNull("Tax5"))
                result.Tax5 = Convert.ToInt32(dr["Tax5"].ToString());

            if (!dr.IsNull("ItemType"))
                result.ItemType = Convert.ToInt32(dr["ItemType"].ToString());

            if (!dr.IsNull("UnitOfSale"))
                result.UnitOfSale = Convert.ToInt32(dr["UnitOfSale"].ToString());

            if (!dr.IsNull("CurrentStock"))
                result.CurrentStock = StringUtils.StringToDecimal(dr["CurrentStock"].ToString());

            // Unlike most columns, a null average cost is set explicitly to zero instead of
            // relying on the entity's initial value.
            if (!dr.IsNull("AverageCostPrice"))
                result.AverageCostPrice = StringUtils.StringToDecimal(dr["AverageCostPrice"].ToString());
            else
                result.AverageCostPrice = decimal.Zero;

            if (!dr.IsNull("WarningStock"))
                result.WarningStock = StringUtils.StringToDecimal(dr["WarningStock"].ToString());

            if (!dr.IsNull("ReplacementItem"))
                result.ReplacementItem = dr["ReplacementItem"].ToString();

            if (!dr.IsNull("ProductionWarehouse"))
                result.ProductionWarehouse = Convert.ToInt32(dr["ProductionWarehouse"].ToString());

            if (!dr.IsNull("SaleComission"))
                result.SaleComission = StringUtils.StringToDecimal(dr["SaleComission"].ToString());

            if (!dr.IsNull("MaxDiscount"))
                result.MaxDiscount = StringUtils.StringToDecimal(dr["MaxDiscount"].ToString());

            if (!dr.IsNull("OrdersPrintingOrder"))
                result.OrdersPrintingOrder = Convert.ToInt32(dr["OrdersPrintingOrder"].ToString());

            if (!dr.IsNull("DocumentsPrintingOrder"))
                result.DocumentsPrintingOrder = Convert.ToInt32(dr["DocumentsPrintingOrder"].ToString());

            // Boolean columns are not cast directly. The raw value is passed to DbUtil.GetBoolean
            // together with the current database type, and the same pattern repeats for every flag
            // column below.
            if (!dr.IsNull("Printer1"))
                result.Printer1 = DbUtil.GetBoolean(_currentDb.DbType, dr["Printer1"]);

            if (!dr.IsNull("Printer2"))
                result.Printer2 = DbUtil.GetBoolean(_currentDb.DbType, dr["Printer2"]);

            if (!dr.IsNull("Printer3"))
                result.Printer3 = DbUtil.GetBoolean(_currentDb.DbType, dr["Printer3"]);

            if (!dr.IsNull("Printer4"))
                result.Printer4 = DbUtil.GetBoolean(_currentDb.DbType, dr["Printer4"]);

            if (!dr.IsNull("Printer5"))
                result.Printer5 = DbUtil.GetBoolean(_currentDb.DbType, dr["Printer5"]);

            if (!dr.IsNull("Printer6"))
                result.Printer6 = DbUtil.GetBoolean(_currentDb.DbType, dr["Printer6"]);

            if (!dr.IsNull("Printer7"))
                result.Printer7 = DbUtil.GetBoolean(_currentDb.DbType, dr["Printer7"]);

            if (!dr.IsNull("Printer8"))
                result.Printer8 = DbUtil.GetBoolean(_currentDb.DbType, dr["Printer8"]);

            if (!dr.IsNull("Printer9"))
                result.Printer9 = DbUtil.GetBoolean(_currentDb.DbType, dr["Printer9"]);

            if (!dr.IsNull("Printer10"))
                result.Printer10 = DbUtil.GetBoolean(_currentDb.DbType, dr["Printer10"]);

            if (!dr.IsNull("Printer11"))
                result.Printer11 = DbUtil.GetBoolean(_currentDb.DbType, dr["Printer11"]);

            if (!dr.IsNull("Printer12"))
                result.Printer12 = DbUtil.GetBoolean(_currentDb.DbType, dr["Printer12"]);

            if (!dr.IsNull("Printer13"))
                result.Printer13 = DbUtil.GetBoolean(_currentDb.DbType, dr["Printer13"]);

            if (!dr.IsNull("Printer14"))
                result.Printer14 = DbUtil.GetBoolean(_currentDb.DbType, dr["Printer14"]);

            if (!dr.IsNull("Printer15"))
                result.Printer15 = DbUtil.GetBoolean(_currentDb.DbType, dr["Printer15"]);

            if (!dr.IsNull("Printer16"))
                result.Printer16 = DbUtil.GetBoolean(_currentDb.DbType, dr["Printer16"]);

            if (!dr.IsNull("Printer17"))
                result.Printer17 = DbUtil.GetBoolean(_currentDb.DbType, dr["Printer17"]);

            if (!dr.IsNull("Printer18"))
                result.Printer18 = DbUtil.GetBoolean(_currentDb.DbType, dr["Printer18"]);

            if (!dr.IsNull("Printer19"))
                result.Printer19 = DbUtil.GetBoolean(_currentDb.DbType, dr["Printer19"]);

            if (!dr.IsNull("Printer20"))
                result.Printer20 = DbUtil.GetBoolean(_currentDb.DbType, dr["Printer20"]);

            if (!dr.IsNull("Remote1"))
                result.Remote1 = Convert.ToInt32(dr["Remote1"].ToString());

            if (!dr.IsNull("Remote2"))
                result.Remote2 = Convert.ToInt32(dr["Remote2"].ToString());

            if (!dr.IsNull("Remote3"))
                result.Remote3 = Convert.ToInt32(dr["Remote3"].ToString());

            if (!dr.IsNull("Remote4"))
                result.Remote4 = Convert.ToInt32(dr["Remote4"].ToString());

            if (!dr.IsNull("Remote5"))
                result.Remote5 = Convert.ToInt32(dr["Remote5"].ToString());

            // The row flag is ANDed with the stockControl argument, so a caller passing false
            // switches stock control off for every item it maps. For example, a row value of true
            // with an argument of false gives false. A null column leaves the property unset,
            // whatever the argument.
            if (!dr.IsNull("StockControl"))
                result.StockControl = DbUtil.GetBoolean(_currentDb.DbType, dr["StockControl"]) && stockControl;
            // The column name and the property name differ here: ReplacementReports fills
            // ReplacementReportsIncluded.
            if (!dr.IsNull("ReplacementReports"))
                result.ReplacementReportsIncluded = DbUtil.GetBoolean(_currentDb.DbType, dr["ReplacementReports"]);

            if (!dr.IsNull("Calories"))
                result.Calories = StringUtils.StringToDecimal(dr["Calories"].ToString());

            if (!dr.IsNull("Proteins"))
                result.Proteins = StringUtils.StringToDecimal(dr["Proteins"].ToString());

            if (!dr.IsNull("Fats"))
                result.Fats = StringUtils.StringToDecimal(dr["Fats"].ToString());

            if (!dr.IsNull("CarbonHydrates"))
                result.CarbonHydrates = StringUtils.StringToDecimal(dr["CarbonHydrates"].ToString());

            if (!dr.IsNull("Image"))
                result.Image = dr["Image"].ToString();

            if (!dr.IsNull("Video"))
                result.Video = dr["Video"].ToString();

            if (!dr.IsNull("ExtraDescription"))
                result.ExtraDescription = dr["ExtraDescription"].ToString();

            if (!dr.IsNull("RequiresQuantity"))
                result.RequiresQuantity = DbUtil.GetBoolean(_currentDb.DbType, dr["RequiresQuantity"]);

            if (!dr.IsNull("QuantityFromBalance"))
                result.QuantityFromBalance = DbUtil.GetBoolean(_currentDb.DbType, dr["QuantityFromBalance"]);

            if (!dr.IsNull("BarcodeType"))
                result.BarcodeType = Convert.ToInt32(dr["BarcodeType"].ToString());

            // The next three flags receive explicit values when null. Note that GroupOnOrders is
            // set to true when null, while ServiceTxAuto and LocalPrinting are set to false.
            if (!dr.IsNull("ServiceTxAuto"))
                result.ServiceTxAuto = DbUtil.GetBoolean(_currentDb.DbType, dr["ServiceTxAuto"]);
            else
                result.ServiceTxAuto = false;

            if (!dr.IsNull("GroupOnOrders"))
                result.GroupOnOrders = DbUtil.GetBoolean(_currentDb.DbType, dr["GroupOnOrders"]);
            else
                result.GroupOnOrders = true;

            if (!dr.IsNull("LocalPrinting"))
                result.LocalPrinting = DbUtil.GetBoolean(_currentDb.DbType, dr["LocalPrinting"]);
            else
                result.LocalPrinting = false;

            if (!dr.IsNull("GroupOnKitchen"))
                result.GroupOnKitchen = DbUtil.GetBoolean(_currentDb.DbType, dr["GroupOnKitchen"]);

            if (!dr.IsNull("AskingPrice"))
                result.AskingPrice = DbUtil.GetBoolean(_currentDb.DbType, dr["AskingPrice"]);

            if (!dr.IsNull("NotMinConsumption"))
                result.NotMinConsumption = DbUtil.GetBoolean(_currentDb.DbType, dr["NotMinConsumption"]);

            if (!dr.IsNull("PreparationTime"))
                result.PreparationTime = StringUtils.StringToDecimal(dr["PreparationTime"].ToString());

            // When the column is null, the stamp falls back to the current local time at mapping,
            // so the same row can map to different stamps on different loads. The text form is
            // parsed by Convert.ToDateTime using the current culture.
            if (!dr.IsNull("SyncStamp"))
                result.SyncStamp = Convert.ToDateTime(dr["SyncStamp"].ToString());
            else
                result.SyncStamp = DateTime.Now;

            if (!dr.IsNull("GroupOnAccount"))
                result.GroupOnAccount = DbUtil.GetBoolean(_currentDb.DbType, dr["GroupOnAccount"]);

            if (!dr.IsNull("KerbWeight"))
                result.KerbWeight = StringUtils.StringToDecimal(dr["KerbWeight"].ToString());

            if (!dr.IsNull("ShowComplements"))
                result.ShowComplements = DbUtil.GetBoolean(_currentDb.DbType, dr["ShowComplements"]);

            if (!dr.IsNull("SyncStamp"))
                result.SyncStamp = Convert.ToDateTime(dr["SyncStamp"].ToString());

            if (!dr.IsNull("Capacity"))
                result.Capacity = StringUtils.StringToDecimal(dr["Capacity"].ToString());

            if (!dr.IsNull("CapacityUnit"))
                result.CapacityUnit = Convert.ToInt32(dr["CapacityUnit"].ToString());

            if (!dr.IsNull("FollowItem"))
                result.FollowItem = DbUtil.GetBoolean(_currentDb.DbType, dr["FollowItem"]);

            if (!dr.IsNull("NetPrice1"))
                result.NetPrice1 = StringUtils.StringToDecimal(dr["NetPrice1"].ToString());

            if (!dr.IsNull("NetPrice2"))
                result.NetPrice2 = StringUtils.StringToDecimal(dr["NetPrice2"].ToString());

            if (!dr.IsNull("NetPrice3"))
                result.NetPrice3 = StringUtils.StringToDecimal(dr["NetPrice3"].ToString());

            if (!dr.IsNull("NetPrice4"))
                result.NetPrice4 = StringUtils.StringToDecimal(dr["NetPrice4"].ToString());

            if (!dr.IsNull("NetPrice5"))
                result.NetPrice5 = StringUtils.StringToDecimal(dr["NetPrice5"].ToString());

            if (!dr.IsNull("PurchaseNetPrice"))
                result.PurchaseNetPrice = StringUtils.StringToDecimal(dr["PurchaseNetPrice"].ToString());

            // Guid columns are checked twice, once for DBNull and once for an empty string, before
            // new Guid runs. That constructor throws FormatException for text that is not a valid
            // Guid.
            if (!dr.IsNull("PictureId") && !string.IsNullOrEmpty(dr["PictureId"].ToString()))
                result.PictureId = new Guid(dr["PictureId"].ToString());

            if (!dr.IsNull("ThumbId") && !string.IsNullOrEmpty(dr["ThumbId"].ToString()))
                result.ThumbId = new Guid(dr["ThumbId"].ToString());

            if (!dr.IsNull("Discontinued"))
                result.Discontinued = DbUtil.GetBoolean(_currentDb.DbType, dr["Discontinued"]);

            if (!dr.IsNull("Commission"))
                result.Commission = StringUtils.StringToDecimal(dr["Commission"].ToString());

            // SchedulerResource follows the same two-step check, so an empty string leaves the
            // property unset instead of failing.
            if (!dr.IsNull("SchedulerResource") && !string.IsNullOrEmpty(dr["SchedulerResource"].ToString()))
                result.SchedulerResource = new Guid(dr["SchedulerResource"].ToString());

            if (!dr.IsNull("PictureId") && !string.IsNullOrEmpty(dr["PictureId"].ToString()))
                result.PictureId = new Guid(dr["PictureId"].ToString());

            if (!dr.IsNull("ThumbId") && !string.IsNullOrEmpty(dr["ThumbId"].ToString()))
                result.ThumbId = new Guid(dr["ThumbId"].ToString());

            if (!dr.IsNull("Discontinued"))
                result.Discontinued = DbUtil.GetBoolean(_currentDb.DbType, dr["Discontinued"]);

            if (!dr.IsNull("Commission"))
                result.Commission = StringUtils.StringToDecimal(dr["Commission"].ToString());

            if (!dr.IsNull("SchedulerResource") && !string.IsNullOrEmpty(dr["SchedulerResource"].ToString()))
                result.SchedulerResource = new Guid(dr["SchedulerResource"].ToString());

            if (!dr.IsNull("NcmCode"))
                result.NcmCode = Convert.ToInt32(dr["NcmCode"].ToString());

            if (!dr.IsNull("NcmRegion"))
                result.NcmRegion = Convert.ToInt32(dr["NcmRegion"].ToString());

            if (!dr.IsNull("CestCode"))
                result.CestCode = Convert.ToInt32(dr["CestCode"].ToString());

            if (!dr.IsNull("MaxQuantityFractionated"))
                result.MaxQuantityFractionated = Convert.ToInt32(dr["MaxQuantityFractionated"].ToString());

            if (!dr.IsNull("StockType"))
                result.StockType = Convert.ToInt32(dr["StockType"].ToString());

            if (!dr.IsNull("MinimumStockWarning"))
                result.MinimumStockWarning = Convert.ToInt32(dr["MinimumStockWarning"].ToString());

            if (!dr.IsNull("NegativeStockPermission"))
                result.NegativeStockPermission = Convert.ToInt32(dr["NegativeStockPermission"].ToString());

            if (!dr.IsNull("WarningMessage"))
                result.WarningMessage = dr["WarningMessage"].ToString();

            // CreationDate is parsed from its string form with the current culture, the same as
            // SyncStamp.
            if (!dr.IsNull("CreationDate"))
                result.CreationDate = Convert.ToDateTime(dr["CreationDate"].ToString());

            if (!dr.IsNull("MarginRef1"))
                result.MarginRef1 = StringUtils.StringToDecimal(dr["MarginRef1"].ToString());

            if (!dr.IsNull("MarginRef2"))
                result.MarginRef2 = StringUtils.StringToDecimal(dr["MarginRef2"].ToString());

            if (!dr.IsNull("MarginRef3"))
                result.MarginRef3 = StringUtils.StringToDecimal(dr["MarginRef3"].ToString());

            if (!dr.IsNull("MarginRef4"))
                result.MarginRef4 = StringUtils.StringToDecimal(dr["MarginRef4"].ToString());

            if (!dr.IsNull("MarginRef5"))
                result.MarginRef5 = StringUtils.StringToDecimal(dr["MarginRef5"].ToString());

            if (!dr.IsNull("FixedWeight"))
                result.FixedWeight = StringUtils.StringToDecimal(dr["FixedWeight"].ToString());

            if (!dr.IsNull("FirstIntervalTime"))
                result.FirstIntervalTime = Convert.ToInt32(dr["FirstIntervalTime"].ToString());

            if (!dr.IsNull("SecondIntervalTime"))
                result.SecondIntervalTime = Convert.ToInt32(dr["SecondIntervalTime"].ToString());

            if (!dr.IsNull("FirstIntervalPriceLine"))
                result.FirstIntervalPriceLine = Convert.ToInt32(dr["FirstIntervalPriceLine"].ToString());

            if (!dr.IsNull("SecondIntervalPriceLine"))
                result.SecondIntervalPriceLine = Convert.ToInt32(dr["SecondIntervalPriceLine"].ToString());

            // The integer is cast only if ItemQuantityCalcMode defines it. For example, a stored
            // 99 that is not a member leaves QuantityCalcMode at its initial value instead of
            // holding an unnamed enum value.
            if (!dr.IsNull("QuantityCalcMode")) {
                var qcmModeInt = Convert.ToInt32(dr["QuantityCalcMode"].ToString());
                if (Enum.IsDefined(typeof(ItemQuantityCalcMode), qcmModeInt))
                    result.QuantityCalcMode = (ItemQuantityCalcMode)qcmModeInt;
            }

            if (!dr.IsNull("IcmsCode"))
                result.IcmsCode = Convert.ToInt32(dr["IcmsCode"].ToString());

            if (!dr.IsNull("IcmsTax"))
                result.IcmsTax = StringUtils.StringToDecimal(dr["IcmsTax"].ToString());

            if (!dr.IsNull("FcpTax"))
                result.FcpTax = StringUtils.StringToDecimal(dr["FcpTax"].ToString());

            if (!dr.IsNull("PisInCode"))
                result.PisInCode = Convert.ToInt32(dr["PisInCode"].ToString());

            if (!dr.IsNull("PisInTax"))
                result.PisInTax = StringUtils.StringToDecimal(dr["PisInTax"].ToString());

            if (!dr.IsNull("PisOutCode"))
                result.PisOutCode = Convert.ToInt32(dr["PisOutCode"].ToString());

            if (!dr.IsNull("PisOutTax"))
                result.PisOutTax = StringUtils.StringToDecimal(dr["PisOutTax"].ToString());

            if (!dr.IsNull("CofinsInCode"))
                result.CofinsInCode = Convert.ToInt32(dr["CofinsInCode"].ToString());

            if (!dr.IsNull("CofinsInTax"))
                result.CofinsInTax = StringUtils.StringToDecimal(dr["CofinsInTax"].ToString());

            if (!dr.IsNull("CofinsOutCode"))
                result.CofinsOutCode = Convert.ToInt32(dr["CofinsOutCode"].ToString());

            if (!dr.IsNull("CofinsOutTax"))
                result.CofinsOutTax = StringUtils.StringToDecimal(dr["CofinsOutTax"].ToString());

            if (!dr.IsNull("IpiCode"))
                result.IpiCode = Convert.ToInt32(dr["IpiCode"].ToString());

            if (!dr.IsNull("IpiTax"))
                result.IpiTax = StringUtils.StringToDecimal(dr["IpiTax"].ToString());

            if (!dr.IsNull("TaxOverProfit"))
                result.TaxOverProfit = DbUtil.GetBoolean(_currentDb.DbType, dr["TaxOverProfit"]);

            if (!dr.IsNull("Measure1"))
                result.Measure1 = StringUtils.StringToDecimal(dr["Measure1"].ToString());

            if (!dr.IsNull("Measure2"))
                result.Measure2 = StringUtils.StringToDecimal(dr["Measure2"].ToString());

            if (!dr.IsNull("Measure3"))
                result.Measure3 = StringUtils.StringToDecimal(dr["Measure3"].ToString());

            if (!dr.IsNull("Cfop"))
                result.Cfop = Convert.ToInt32(dr["Cfop"].ToString());

            if (!dr.IsNull("EcoTaxValue"))
                result.EcoTaxValue = StringUtils.StringToDecimal(dr["EcoTaxValue"].ToString());

            if (!dr.IsNull("Formula"))
                result.Formula = dr["Formula"].ToString();

            // ExtraInfo is dereferenced without a check, so the code relies on ItemBE creating it.
            // It is tagged with the item's KeyId before the ten name and value pairs are copied
            // in.
            result.ExtraInfo.ItemKeyId = result.KeyId;
            // Names and values are read independently, so a name can be set while its value stays
            // unset, and the reverse.
            if (!dr.IsNull("PropertyName1"))
                result.ExtraInfo.PropertyName1 = dr["PropertyName1"].ToString();
            if (!dr.IsNull("PropertyValue1"))
                result.ExtraInfo.PropertyValue1 = dr["PropertyValue1"].ToString();

            if (!dr.IsNull("PropertyName2"))
                result.ExtraInfo.PropertyName2 = dr["PropertyName2"].ToString();
            if (!dr.IsNull("PropertyValue2"))
                result.ExtraInfo.PropertyValue2 = dr["PropertyValue2"].ToString();

            if (!dr.IsNull("PropertyName3"))
                result.ExtraInfo.PropertyName3 = dr["PropertyName3"].ToString();
            if (!dr.IsNull("PropertyValue3"))
                result.ExtraInfo.PropertyValue3 = dr["PropertyValue3"].ToString();

            if (!dr.IsNull("PropertyName4"))
                result.ExtraInfo.PropertyName4 = dr["PropertyName4"].ToString();
            if (!dr.IsNull("PropertyValue4"))
                result.ExtraInfo.PropertyValue4 = dr["PropertyValue4"].ToString();

            if (!dr.IsNull("PropertyName5"))
                result.ExtraInfo.PropertyName5 = dr["PropertyName5"].ToString();
            if (!dr.IsNull("PropertyValue5"))
                result.ExtraInfo.PropertyValue5 = dr["PropertyValue5"].ToString();

            if (!dr.IsNull("PropertyName6"))
                result.ExtraInfo.PropertyName6 = dr["PropertyName6"].ToString();
            if (!dr.IsNull("PropertyValue6"))
                result.ExtraInfo.PropertyValue6 = dr["PropertyValue6"].ToString();

            if (!dr.IsNull("PropertyName7"))
                result.ExtraInfo.PropertyName7 = dr["PropertyName7"].ToString();
            if (!dr.IsNull("PropertyValue7"))
                result.ExtraInfo.PropertyValue7 = dr["PropertyValue7"].ToString();

            if (!dr.IsNull("PropertyName8"))
                result.ExtraInfo.PropertyName8 = dr["PropertyName8"].ToString();
            if (!dr.IsNull("PropertyValue8"))
                result.ExtraInfo.PropertyValue8 = dr["PropertyValue8"].ToString();

            if (!dr.IsNull("PropertyName9"))
                result.ExtraInfo.PropertyName9 = dr["PropertyName9"].ToString();
            if (!dr.IsNull("PropertyValue9"))
                result.ExtraInfo.PropertyValue9 = dr["PropertyValue9"].ToString();

            if (!dr.IsNull("PropertyName10"))
                result.ExtraInfo.PropertyName10 = dr["PropertyName10"].ToString();
            if (!dr.IsNull("PropertyValue10"))
                result.ExtraInfo.PropertyValue10 = dr["PropertyValue10"].ToString();

            if (!dr.IsNull("VisibleOnFamiX"))
                result.VisibleOnFamiX = Convert.ToInt32(dr["VisibleOnFamiX"].ToString());

            if (!dr.IsNull("VisibleOnAutoPLU"))
                result.VisibleOnAutoPLU = Convert.ToInt32(dr["VisibleOnAUTOPLU"].ToString());

            if (!dr.IsNull("VisibleOnDelivery"))
                result.VisibleOnDelivery = Convert.ToInt32(dr["VisibleOnDelivery"].ToString());

            // This flag uses the DbUtil.GetBoolean overload that takes only the value, without the
            // database type.
            if (!dr.IsNull("VisibleOnFamiN"))
                result.VisibleOnFamiN = DbUtil.GetBoolean(dr["VisibleOnFamiN"]);

            if (!dr.IsNull("VisibleOnMobile"))
                result.VisibleOnMobile = Convert.ToInt32(dr["VisibleOnMobile"].ToString());

            if (!dr.IsNull("AlternativeTaxId"))
                result.AlternativeTaxId = Convert.ToInt32(dr["AlternativeTaxId"].ToString());

            if (!dr.IsNull("ExtraTableType"))
                result.ExtraTableType = dr["ExtraTableType"].ToString();

            if (!dr.IsNull("PLU"))
                result.PLU = Convert.ToInt32(dr["PLU"].ToString());

            if (!dr.IsNull("ProductionPrinter"))
                result.ProductionPrinter = Convert.ToInt32(dr["ProductionPrinter"].ToString());

            if (!dr.IsNull("FixedCostPrice"))
                result.FixedCostPrice = DbUtil.GetBoolean(_currentDb.DbType, dr["FixedCostPrice"]);

            // The price mode is stored only when the entity already carries an AttributeInfo
            // object. The integer is cast without a range check.
            if (!dr.IsNull("ItemAttributePriceMode") && result.AttributeInfo != null)
                result.AttributeInfo.PriceMode = (ItemAttributePriceMode)
                    Convert.ToInt32(dr["ItemAttributePriceMode"].ToString());

            // The batch type is resolved against the shared GlobalVars.GlobalBatchTypes
            // dictionary, which must already be filled. An id missing from it leaves BatchType
            // unset rather than throwing.
            if (!dr.IsNull("BatchTypeId")) {
                var bTypeId = Convert.ToInt32(dr["BatchTypeId"].ToString());
                if (GlobalVars.GlobalBatchTypes.ContainsKey(bTypeId))
                    result.BatchType = GlobalVars.GlobalBatchTypes[bTypeId];
            }

            // The serial number type is resolved the same way, against
            // GlobalVars.GlobalSerialNumberTypes.
            if (!dr.IsNull("SerialNumberTypeId")) {
                var sTypeId = Convert.ToInt32(dr["SerialNumberTypeId"].ToString());
                if (GlobalVars.GlobalSerialNumberTypes.ContainsKey(sTypeId))
                    result.SerialNumberType = GlobalVars.GlobalSerialNumberTypes[sTypeId];
            }

            // Categories come from the map the caller built in advance, not from this row. An item
            // whose KeyId has no entry keeps its initial Categories value.
            Dictionary<int, ItemCategories> itemCat;
            if (itemCategories.TryGetValue(result.KeyId, out itemCat))
                result.Categories = itemCat;

            // These enum casts are unchecked. A C# integer-to-enum cast accepts any value, so an
            // unknown code is stored as it is, unlike the Enum.IsDefined guard used for
            // QuantityCalcMode.
            if (!dr.IsNull("CompositeType"))
                result.CompositeType = (CompositeType)Convert.ToInt32(dr["CompositeType"].ToString());

            if (!dr.IsNull("CompositePriceType"))
                result.CompositePriceType = (CompositePriceType)Convert.ToInt32(dr["CompositePriceType"].ToString());

            if (!dr.IsNull("CompositeDetailsPriceType"))
                result.CompositeDetailsPriceType = (CompositeDetailsPriceType)Convert.ToInt32(dr["CompositeDetailsPriceType"].ToString());

            if (!dr.IsNull("ClosedComposite"))
                result.ClosedComposite = DbUtil.GetBoolean(_currentDb.DbType, dr["ClosedComposite"]);

            if (!dr.IsNull("ExcludeDetailOnDocs"))
                result.ExcludeDetailOnDocs = DbUtil.GetBoolean(_currentDb.DbType, dr["ExcludeDetailOnDocs"]);

            // These three composite columns pass the raw object to Convert instead of its text. If
            // the column is a decimal, Convert.ToInt32 rounds half to even, so 2.5 gives 2 and 3.5
            // gives 4.
            if (!dr.IsNull("CompositeNeededComponents"))
                result.CompositeNeededComponents = Convert.ToInt32(dr["CompositeNeededComponents"]);

            if (!dr.IsNull("CompositeProductionQuantity"))
                result.CompositeProductionQuantity = Convert.ToDecimal(dr["CompositeProductionQuantity"]);

            if (!dr.IsNull("CompositeProductionDuration"))
                result.CompositeProductionDuration = Convert.ToInt32(dr["CompositeProductionDuration"]);

            if (!dr.IsNull("BarcodeAttributeMaskId"))
                result.BarcodeAttributeMaskId = Convert.ToInt32(dr["BarcodeAttributeMaskId"].ToString());
            // This step depends on ItemType having been read earlier from its column. Only
            // composite items trigger LoadItemCompositeDetails, a separate load per item keyed by
            // KeyId.
            if (result.ItemType == (int)ItemType.Composite)
                result.CompositeDetails = LoadItemCompositeDetails(_currentDb, result.KeyId);
            // CONTRACT MODULE
            if (!dr.IsNull("ExpireTimeUnit"))
                result.ExpireTimeUnit = (PeriodicityUnity)Convert.ToInt32(dr["ExpireTimeUnit"].ToString());

            // The expiry time and unit are stored as read. No conversion between units happens
            // here.
            if (!dr.IsNull("ExpireTime"))
                result.ExpireTime = Convert.ToInt32(dr["ExpireTime"].ToString());

            // Max_Value uses Convert.ToDecimal on the text, which parses with the current
            // culture's decimal separator.
            if (!dr.IsNull("Max_Value"))
                result.MaxValue = Convert.ToDecimal(dr["Max_Value"].ToString());
            
            if (!dr.IsNull("TaxInclude"))
                result.TaxInclude = DbUtil.GetBoolean(_currentDb.DbType, dr["TaxInclude"]);

            if (!dr.IsNull("IsFavorite"))
                result.IsFavorite = DbUtil.GetBoolean(_currentDb.DbType, dr["IsFavorite"]);

            // Contract details are loaded only for contract items, through a per-item call with
            // _currentDb and KeyId, in the same way as composite details above.
            if (result.ItemType == (int)ItemType.Contract)
                result.ItemContractDetails = LoadItemContractDetails(_currentDb, result.KeyId);
            // CONTRACT MODULE

            if (loadExtendableFields) {
                // A new ExtendableObjectDataProvider is built for each mapped row when extendable
                // fields are requested.
                var provider = new ExtendableObjectDataProvider<ItemBE>(_currentDb);
                // result is passed by ref, so Fill may replace the reference. Every later step
                // works on whatever object Fill leaves in result.
                provider.Fill(ref result);
            }

            //if we need the attribute informations
            if (loadAttributeInfo && result.AttributeInfo != null) {
                // Attribute mappings are read per item from a new ItemAttributeMappingProvider.
                // The returned list is dereferenced for Count, so it must not be null.
                var mappingProvider = new ItemAttributeMappingProvider(_currentDb);
                var lstMappings = mappingProvider.GetForItem(result.KeyId);
                if (lstMappings.Count > 0) {
                    foreach (var mapping in lstMappings) {
                        // Several mappings can share one AttributeId. The first one creates the
                        // attribute on the item, and later ones find it here and only add their
                        // value. For example, mappings (7,3) and (7,5) give attribute 7 with
                        // values 3 and 5.
                        var attribute = result.AttributeInfo.Attributes.Find(x => x.Id == mapping.AttributeId);
                        // An attribute not yet on the item is built from the global definition,
                        // but only if GlobalVars.GlobalDicItemAttribute knows that id. An unknown
                        // id adds nothing.
                        if (attribute == null && GlobalVars.GlobalDicItemAttribute.ContainsKey(mapping.AttributeId)) {
                            // The global definition is cloned before its Values are cleared, so
                            // the item starts with an empty value list. Only the values named by
                            // this item's mappings are then added.
                            attribute = GlobalVars.GlobalDicItemAttribute[mapping.AttributeId].Clone();
                            attribute.Values.Clear();
                            // Stock control and price asking are per-item settings, so they come
                            // from the mapping row and not from the global definition.
                            attribute.StockControl = mapping.StockControl;
                            attribute.AskPrice = mapping.AskPrice;
                            result.AttributeInfo.Attributes.Add(attribute);
                        }

                        // The value is looked up in the global definition's value list by
                        // AttributeValueId. An id not found there gives null, and that mapping
                        // adds no value.
                        if (GlobalVars.GlobalDicItemAttribute.ContainsKey(mapping.AttributeId)) {
                            var value = GlobalVars.GlobalDicItemAttribute[mapping.AttributeId].Values
                                .FirstOrDefault(x => x.Id == mapping.AttributeValueId);
                            if (value != null) {
                                var cloneValue = value.Clone();
                                // Each added value is a clone that carries the mapping's
                                // ValueOrder, so the same global value can have a different order
                                // on different items.
                                cloneValue.Order = mapping.ValueOrder;
                                attribute.Values.Add(cloneValue);
                            }
                        }
                    }
                }

                // Attribute-specific prices are loaded for every item that has AttributeInfo, even
                // when it has no mappings. A null list is skipped, and each entry is appended
                // without checking for duplicates.
                var pricesProvider = new ItemAttributePricesProvider(_currentDb);
                var lstPrices = pricesProvider.GetForItem(result.KeyId);
                if (lstPrices != null)
                    foreach (var priceInfo in lstPrices)
                        result.AttributeInfo.AttributePriceInfo.Prices.Add(priceInfo);
            }

            // The availability columns are converted from the raw object without going through a
            // string.
            if (!dr.IsNull("RestrictedAvailability"))
                result.RestrictedAvailability = Convert.ToInt32(dr["RestrictedAvailability"]);

            // UnavailableUntil is converted by Convert.ToDateTime on the raw value.
            if (!dr.IsNull("UnavailableUntil"))
                result.UnavailableUntil = Convert.ToDateTime(dr["UnavailableUntil"]);

            if (!dr.IsNull("AvailableOnline"))
                result.AvailableOnline = Convert.ToInt32(dr["AvailableOnline"]);

            if (!dr.IsNull("OnDigitalMenu"))
                result.OnDigitalMenu = Convert.ToInt32(dr["OnDigitalMenu"]);

            // SyncGuid follows the same pattern as Guid: a random value unless the column holds
            // parseable text.
            result.SyncGuid = Guid.NewGuid();
            if (!dr.IsNull("SyncGuid") && Guid.TryParse(dr["SyncGuid"].ToString(), out var syncUuid))
                result.SyncGuid = syncUuid;

            // The default supplier is kept as its key text. It is not resolved to a supplier
            // entity here.
            if (!dr.IsNull("DefaultSupplierKeyId"))
                result.DefaultSupplierKeyId = dr["DefaultSupplierKeyId"].ToString();

            // The stored integer is cast to VerifySalePrice without a range check, just like the
            // composite enums.
            if (!dr.IsNull("BlockSalesBelowCostPrice"))
                result.BlockSalesBelowCostPrice = (VerifySalePrice)Convert.ToInt32(dr["BlockSalesBelowCostPrice"].ToString());

            // The returned item may already hold composite or contract details, extendable fields,
            // attribute mappings and prices, depending on its type and on the two load flags.
            return result;
        }
    }
}
