/*
 * Loads every item row from the current database into a list of ItemBE objects in a single pass of
 * a data reader. Before the loop it loads the item-to-category map once and checks once whether
 * the stock-control licence module is active; both results are then applied to each row. Each
 * guarded column is copied only when it is not NULL, so NULL columns leave the ItemBE default in
 * place. A few fields come from shared lookups instead: GlobalVars batch and serial-number types,
 * and the category map. Composite and contract items trigger extra detail loads while the reader
 * is open. Any exception inside the try block is logged and turns the whole result into null, and
 * the finally block closes the reader if it is still open.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using RalnoRa.Entities;
using RalnoRa.Utils;
using RalnoRa.License;
using RalnoRa.Data.Providers;

namespace RalnoRa.Data
{
	public partial class ItemProvider : IEntityProvider<ItemBE>, IEntityProvider<ItemBE, string>
	{
		/// <summary>
		/// Builds one ItemBE per row of the select returned by GetSelectQuery and gives back the
		/// list in reader order. An empty table gives an empty list, not null. Null is returned
		/// only when an exception reaches the catch block. Every column below is looked up by name
		/// through GetOrdinal, so the select must return each of these names; a missing name makes
		/// GetOrdinal throw IndexOutOfRangeException, and the catch turns that into null.
		/// </summary>
		private List<ItemBE> GetAllWithDataReader()
		{
			// Declared outside the using block so the finally block can still reach the same
			// reader object and close it after an early exception.
			DbDataReader myCursor = null;
			// The categories provider is built on the same _currentDb, so category data comes from
			// the same database as the item rows.
			ItemCategoriesProvider cp = new ItemCategoriesProvider(_currentDb);
			ItemBE be;
			// Called before the try block, so an exception thrown while loading categories is not
			// logged here; it propagates to the caller instead of producing null. The outer key is
			// matched against each item's KeyId at the category lookup below, so the map is read
			// once rather than queried per row.
			Dictionary<string, Dictionary<int, ItemCategories>> itemCategories = cp.GetItemCategories();
			try
			{
				List<ItemBE> myColl = new List<ItemBE>();

				// Evaluated a single time for the whole load; the per-row StockControl flag is
				// ANDed with this value, so a licence without the module forces StockControl to
				// false on every item.
				bool moduleStockControlActive = XDLicence.IsModuleActive(LicenseModules.StockControl);

				// The chained assignment makes myCursor and myReader the same reader: the using
				// block disposes it on normal exit, and myCursor lets the finally block see it on
				// other paths. The caller-supplied clause asks for rows ordered by items.id, so
				// the returned list follows that order.
				using (DbDataReader myReader = myCursor = _currentDb.GetDataReader(GetSelectQuery(null, "order by items.id;")))
				{
					while (myReader.Read())
					{
						// A fresh object per row, so entries in myColl never share field values;
						// be is declared outside the loop only to be reused as a variable.
						be = new ItemBE();
						// Id is read with no IsDBNull guard, unlike most columns, so the query
						// must always return a value here; GroupId below is handled the same way.
						be.Id = myReader.GetInt32(myReader.GetOrdinal("Id"));
						// Each item starts with a random Guid, which is replaced only when the
						// stored column holds parseable text.
						be.Guid = Guid.NewGuid();
						// When Guid is NULL, empty or not a valid Guid (for example "abc"),
						// TryParse returns false. The random value from the line above stays, so
						// such an item gets a different Guid on every load.
						if (!myReader.IsDBNull(myReader.GetOrdinal("Guid")) && Guid.TryParse(myReader.GetString(myReader.GetOrdinal("Guid")), out Guid gid))
						{
							be.Guid = gid;
						}
						// KeyId must be set before ExtraInfo.ItemKeyId, the category lookup and
						// the composite or contract loads further down, because all of them use
						// it. A NULL KeyId leaves the ItemBE default.
						if (!myReader.IsDBNull(myReader.GetOrdinal("KeyId")))
						{
							be.KeyId = myReader.GetString(myReader.GetOrdinal("KeyId"));
						}
						be.GroupId = myReader.GetInt32(myReader.GetOrdinal("GroupId"));
						if (!myReader.IsDBNull(myReader.GetOrdinal("Description")))
						{
							be.Description = myReader.GetString(myReader.GetOrdinal("Description"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("ShortName1")))
						{
							be.ShortName1 = myReader.GetString(myReader.GetOrdinal("ShortName1"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("ShortName2")))
						{
							be.ShortName2 = myReader.GetString(myReader.GetOrdinal("ShortName2"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("ShortName3")))
						{
							be.ShortName3 = myReader.GetString(myReader.GetOrdinal("ShortName3"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("ShortName4")))
						{
							be.ShortName4 = myReader.GetString(myReader.GetOrdinal("ShortName4"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("ShortName5")))
						{
							be.ShortName5 = myReader.GetString(myReader.GetOrdinal("ShortName5"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("Barcode")))
						{
							be.Barcode = myReader.GetString(myReader.GetOrdinal("Barcode"));
						}
						// The five retail price tiers are read independently: a NULL in one tier
						// leaves only that property at its default and does not affect the other
						// tiers.
						if (!myReader.IsDBNull(myReader.GetOrdinal("RetailPrice1")))
						{
							be.RetailPrice1 = myReader.GetDecimal(myReader.GetOrdinal("RetailPrice1"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("RetailPrice2")))
						{
							be.RetailPrice2 = myReader.GetDecimal(myReader.GetOrdinal("RetailPrice2"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("RetailPrice3")))
						{
							be.RetailPrice3 = myReader.GetDecimal(myReader.GetOrdinal("RetailPrice3"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("RetailPrice4")))
						{
							be.RetailPrice4 = myReader.GetDecimal(myReader.GetOrdinal("RetailPrice4"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("RetailPrice5")))
						{
							be.RetailPrice5 = myReader.GetDecimal(myReader.GetOrdinal("RetailPrice5"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("AverageCostPrice")))
						{
							be.AverageCostPrice = myReader.GetDecimal(myReader.GetOrdinal("AverageCostPrice"));
						}
						// Tax1 to Tax5 are stored as integer values, read with GetInt32, and not
						// as decimal rates.
						if (!myReader.IsDBNull(myReader.GetOrdinal("Tax1")))
						{
							be.Tax1 = myReader.GetInt32(myReader.GetOrdinal("Tax1"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("Tax2")))
						{
							be.Tax2 = myReader.GetInt32(myReader.GetOrdinal("Tax2"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("Tax3")))
						{
							be.Tax3 = myReader.GetInt32(myReader.GetOrdinal("Tax3"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("Tax4")))
						{
							be.Tax4 = myReader.GetInt32(myReader.GetOrdinal("Tax4"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("Tax5")))
						{
							be.Tax5 = myReader.GetInt32(myReader.GetOrdinal("Tax5"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("ItemType")))
						{
							be.ItemType = myReader.GetInt32(myReader.GetOrdinal("ItemType"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("UnitOfSale")))
						{
							be.UnitOfSale = myReader.GetInt32(myReader.GetOrdinal("UnitOfSale"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("CurrentStock")))
						{
							be.CurrentStock = myReader.GetDecimal(myReader.GetOrdinal("CurrentStock"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("WarningStock")))
						{
							be.WarningStock = myReader.GetDecimal(myReader.GetOrdinal("WarningStock"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("ReplacementItem")))
						{
							be.ReplacementItem = myReader.GetString(myReader.GetOrdinal("ReplacementItem"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("ProductionWarehouse")))
						{
							be.ProductionWarehouse = myReader.GetInt32(myReader.GetOrdinal("ProductionWarehouse"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("SaleComission")))
						{
							be.SaleComission = myReader.GetDecimal(myReader.GetOrdinal("SaleComission"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("MaxDiscount")))
						{
							be.MaxDiscount = myReader.GetDecimal(myReader.GetOrdinal("MaxDiscount"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("OrdersPrintingOrder")))
						{
							be.OrdersPrintingOrder = myReader.GetInt32(myReader.GetOrdinal("OrdersPrintingOrder"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("DocumentsPrintingOrder")))
						{
							be.DocumentsPrintingOrder = myReader.GetInt32(myReader.GetOrdinal("DocumentsPrintingOrder"));
						}
						// Printer1 to Printer20 are read with the typed GetBoolean, so each column
						// must come back from the provider as a boolean type; an integer column
						// would make the getter throw and end the whole load in the catch.
						if (!myReader.IsDBNull(myReader.GetOrdinal("Printer1")))
						{
							be.Printer1 = myReader.GetBoolean(myReader.GetOrdinal("Printer1"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("Printer2")))
						{
							be.Printer2 = myReader.GetBoolean(myReader.GetOrdinal("Printer2"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("Printer3")))
						{
							be.Printer3 = myReader.GetBoolean(myReader.GetOrdinal("Printer3"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("Printer4")))
						{
							be.Printer4 = myReader.GetBoolean(myReader.GetOrdinal("Printer4"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("Printer5")))
						{
							be.Printer5 = myReader.GetBoolean(myReader.GetOrdinal("Printer5"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("Printer6")))
						{
							be.Printer6 = myReader.GetBoolean(myReader.GetOrdinal("Printer6"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("Printer7")))
						{
							be.Printer7 = myReader.GetBoolean(myReader.GetOrdinal("Printer7"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("Printer8")))
						{
							be.Printer8 = myReader.GetBoolean(myReader.GetOrdinal("Printer8"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("Printer9")))
						{
							be.Printer9 = myReader.GetBoolean(myReader.GetOrdinal("Printer9"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("Printer10")))
						{
							be.Printer10 = myReader.GetBoolean(myReader.GetOrdinal("Printer10"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("Printer11")))
						{
							be.Printer11 = myReader.GetBoolean(myReader.GetOrdinal("Printer11"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("Printer12")))
						{
							be.Printer12 = myReader.GetBoolean(myReader.GetOrdinal("Printer12"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("Printer13")))
						{
							be.Printer13 = myReader.GetBoolean(myReader.GetOrdinal("Printer13"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("Printer14")))
						{
							be.Printer14 = myReader.GetBoolean(myReader.GetOrdinal("Printer14"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("Printer15")))
						{
							be.Printer15 = myReader.GetBoolean(myReader.GetOrdinal("Printer15"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("Printer16")))
						{
							be.Printer16 = myReader.GetBoolean(myReader.GetOrdinal("Printer16"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("Printer17")))
						{
							be.Printer17 = myReader.GetBoolean(myReader.GetOrdinal("Printer17"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("Printer18")))
						{
							be.Printer18 = myReader.GetBoolean(myReader.GetOrdinal("Printer18"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("Printer19")))
						{
							be.Printer19 = myReader.GetBoolean(myReader.GetOrdinal("Printer19"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("Printer20")))
						{
							be.Printer20 = myReader.GetBoolean(myReader.GetOrdinal("Printer20"));
						}
						// Remote1 to Remote5 follow the same guarded integer pattern as the tax
						// fields above.
						if (!myReader.IsDBNull(myReader.GetOrdinal("Remote1")))
						{
							be.Remote1 = myReader.GetInt32(myReader.GetOrdinal("Remote1"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("Remote2")))
						{
							be.Remote2 = myReader.GetInt32(myReader.GetOrdinal("Remote2"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("Remote3")))
						{
							be.Remote3 = myReader.GetInt32(myReader.GetOrdinal("Remote3"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("Remote4")))
						{
							be.Remote4 = myReader.GetInt32(myReader.GetOrdinal("Remote4"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("Remote5")))
						{
							be.Remote5 = myReader.GetInt32(myReader.GetOrdinal("Remote5"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("StockControl")))
						{
							// The bitwise & on two bools is true only when both operands are true.
							// For example, a stored true with moduleStockControlActive false gives
							// false. A NULL column skips this block, so StockControl keeps its
							// default whatever the licence says.
							be.StockControl = (myReader.GetBoolean(myReader.GetOrdinal("StockControl")) & moduleStockControlActive);
						}
						// The column name ReplacementReports differs from the property name
						// ReplacementReportsIncluded; a rename on either side must keep this
						// mapping in step.
						if (!myReader.IsDBNull(myReader.GetOrdinal("ReplacementReports")))
						{
							be.ReplacementReportsIncluded = myReader.GetBoolean(myReader.GetOrdinal("ReplacementReports"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("Calories")))
						{
							be.Calories = myReader.GetDecimal(myReader.GetOrdinal("Calories"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("Proteins")))
						{
							be.Proteins = myReader.GetDecimal(myReader.GetOrdinal("Proteins"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("Fats")))
						{
							be.Fats = myReader.GetDecimal(myReader.GetOrdinal("Fats"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("CarbonHydrates")))
						{
							be.CarbonHydrates = myReader.GetDecimal(myReader.GetOrdinal("CarbonHydrates"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("Image")))
						{
							be.Image = myReader.GetString(myReader.GetOrdinal("Image"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("Video")))
						{
							be.Video = myReader.GetString(myReader.GetOrdinal("Video"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("ExtraDescription")))
						{
							be.ExtraDescription = myReader.GetString(myReader.GetOrdinal("ExtraDescription"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("RequiresQuantity")))
						{
							be.RequiresQuantity = myReader.GetBoolean(myReader.GetOrdinal("RequiresQuantity"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("QuantityFromBalance")))
						{
							be.QuantityFromBalance = myReader.GetBoolean(myReader.GetOrdinal("QuantityFromBalance"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("BarcodeType")))
						{
							be.BarcodeType = myReader.GetInt32(myReader.GetOrdinal("BarcodeType"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("ServiceTxAuto")))
						{
							be.ServiceTxAuto = myReader.GetBoolean(myReader.GetOrdinal("ServiceTxAuto"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("GroupOnOrders")))
						{
							be.GroupOnOrders = myReader.GetBoolean(myReader.GetOrdinal("GroupOnOrders"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("PurchasePrice")))
						{
							be.PurchasePrice = myReader.GetDecimal(myReader.GetOrdinal("PurchasePrice"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("LocalPrinting")))
						{
							be.LocalPrinting = myReader.GetBoolean(myReader.GetOrdinal("LocalPrinting"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("GroupOnKitchen")))
						{
							be.GroupOnKitchen = myReader.GetBoolean(myReader.GetOrdinal("GroupOnKitchen"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("AskingPrice")))
						{
							be.AskingPrice = myReader.GetBoolean(myReader.GetOrdinal("AskingPrice"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("NotMinConsumption")))
						{
							be.NotMinConsumption = myReader.GetBoolean(myReader.GetOrdinal("NotMinConsumption"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("PreparationTime")))
						{
							be.PreparationTime = myReader.GetDecimal(myReader.GetOrdinal("PreparationTime"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("GroupOnAccount")))
						{
							be.GroupOnAccount = myReader.GetBoolean(myReader.GetOrdinal("GroupOnAccount"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("KerbWeight")))
						{
							be.KerbWeight = myReader.GetDecimal(myReader.GetOrdinal("KerbWeight"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("ShowComplements")))
						{
							be.ShowComplements = myReader.GetBoolean(myReader.GetOrdinal("ShowComplements"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("Capacity")))
						{
							be.Capacity = myReader.GetDecimal(myReader.GetOrdinal("Capacity"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("CapacityUnit")))
						{
							be.CapacityUnit = myReader.GetInt32(myReader.GetOrdinal("CapacityUnit"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("FollowItem")))
						{
							be.FollowItem = myReader.GetBoolean(myReader.GetOrdinal("FollowItem"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("NetPrice1")))
						{
							be.NetPrice1 = myReader.GetDecimal(myReader.GetOrdinal("NetPrice1"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("NetPrice2")))
						{
							be.NetPrice2 = myReader.GetDecimal(myReader.GetOrdinal("NetPrice2"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("NetPrice3")))
						{
							be.NetPrice3 = myReader.GetDecimal(myReader.GetOrdinal("NetPrice3"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("NetPrice4")))
						{
							be.NetPrice4 = myReader.GetDecimal(myReader.GetOrdinal("NetPrice4"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("NetPrice5")))
						{
							be.NetPrice5 = myReader.GetDecimal(myReader.GetOrdinal("NetPrice5"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("PurchaseNetPrice")))
						{
							be.PurchaseNetPrice = myReader.GetDecimal(myReader.GetOrdinal("PurchaseNetPrice"));
						}
						// A NULL or empty string leaves PictureId unset. Any other text goes to
						// the Guid constructor, which throws FormatException on malformed input,
						// unlike the TryParse used for Guid. Such an exception reaches the catch
						// block and makes the whole method return null.
						if (!myReader.IsDBNull(myReader.GetOrdinal("PictureId")) && !string.IsNullOrEmpty(myReader.GetString(myReader.GetOrdinal("PictureId"))))
						{
							be.PictureId = new Guid(myReader.GetString(myReader.GetOrdinal("PictureId")));
						}
						// ThumbId uses the same rule as PictureId: empty text is skipped, and
						// malformed text throws and ends the load with null.
						if (!myReader.IsDBNull(myReader.GetOrdinal("ThumbId")) && !string.IsNullOrEmpty(myReader.GetString(myReader.GetOrdinal("ThumbId"))))
						{
							be.ThumbId = new Guid(myReader.GetString(myReader.GetOrdinal("ThumbId")));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("Discontinued")))
						{
							be.Discontinued = myReader.GetBoolean(myReader.GetOrdinal("Discontinued"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("Commission")))
						{
							be.Commission = myReader.GetDecimal(myReader.GetOrdinal("Commission"));
						}
						// SchedulerResource follows the same empty-skip and construct-or-throw
						// rule as PictureId and ThumbId.
						if (!myReader.IsDBNull(myReader.GetOrdinal("SchedulerResource")) && !string.IsNullOrEmpty(myReader.GetString(myReader.GetOrdinal("SchedulerResource"))))
						{
							be.SchedulerResource = new Guid(myReader.GetString(myReader.GetOrdinal("SchedulerResource")));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("NcmCode")))
						{
							be.NcmCode = myReader.GetInt32(myReader.GetOrdinal("NcmCode"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("CestCode")))
						{
							be.CestCode = myReader.GetInt32(myReader.GetOrdinal("CestCode"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("NcmRegion")))
						{
							be.NcmRegion = myReader.GetInt32(myReader.GetOrdinal("NcmRegion"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("MaxQuantityFractionated")))
						{
							be.MaxQuantityFractionated = myReader.GetInt32(myReader.GetOrdinal("MaxQuantityFractionated"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("StockType")))
						{
							be.StockType = myReader.GetInt32(myReader.GetOrdinal("StockType"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("MinimumStockWarning")))
						{
							be.MinimumStockWarning = myReader.GetInt32(myReader.GetOrdinal("MinimumStockWarning"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("NegativeStockPermission")))
						{
							be.NegativeStockPermission = myReader.GetInt32(myReader.GetOrdinal("NegativeStockPermission"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("WarningMessage")))
						{
							be.WarningMessage = myReader.GetString(myReader.GetOrdinal("WarningMessage"));
						}
						// CreationDate is read with the typed GetDateTime, so the column must be a
						// date type for the provider in use.
						if (!myReader.IsDBNull(myReader.GetOrdinal("CreationDate")))
						{
							be.CreationDate = myReader.GetDateTime(myReader.GetOrdinal("CreationDate"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("MarginRef1")))
						{
							be.MarginRef1 = myReader.GetDecimal(myReader.GetOrdinal("MarginRef1"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("MarginRef2")))
						{
							be.MarginRef2 = myReader.GetDecimal(myReader.GetOrdinal("MarginRef2"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("MarginRef3")))
						{
							be.MarginRef3 = myReader.GetDecimal(myReader.GetOrdinal("MarginRef3"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("MarginRef4")))
						{
							be.MarginRef4 = myReader.GetDecimal(myReader.GetOrdinal("MarginRef4"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("MarginRef5")))
						{
							be.MarginRef5 = myReader.GetDecimal(myReader.GetOrdinal("MarginRef5"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("FixedWeight")))
						{
							be.FixedWeight = myReader.GetDecimal(myReader.GetOrdinal("FixedWeight"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("FirstIntervalTime")))
						{
							be.FirstIntervalTime = myReader.GetInt32(myReader.GetOrdinal("FirstIntervalTime"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("SecondIntervalTime")))
						{
							be.SecondIntervalTime = myReader.GetInt32(myReader.GetOrdinal("SecondIntervalTime"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("FirstIntervalPriceLine")))
						{
							be.FirstIntervalPriceLine = myReader.GetInt32(myReader.GetOrdinal("FirstIntervalPriceLine"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("SecondIntervalPriceLine")))
						{
							be.SecondIntervalPriceLine = myReader.GetInt32(myReader.GetOrdinal("SecondIntervalPriceLine"));
						}
						// QuantityCalcMode is the only enum in this method checked with
						// Enum.IsDefined before it is assigned.
						if (!myReader.IsDBNull(myReader.GetOrdinal("QuantityCalcMode")))
						{
							int i = myReader.GetInt32(myReader.GetOrdinal("QuantityCalcMode"));
							// A stored integer with no matching ItemQuantityCalcMode member, for
							// example 99, fails this check. The property then keeps its ItemBE
							// default instead of holding an undefined enum value.
							if (Enum.IsDefined(typeof(ItemQuantityCalcMode), i))
							{
								be.QuantityCalcMode = (ItemQuantityCalcMode) i;
							}
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("IcmsCode")))
						{
							be.IcmsCode = myReader.GetInt32(myReader.GetOrdinal("IcmsCode"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("IcmsTax")))
						{
							be.IcmsTax = myReader.GetDecimal(myReader.GetOrdinal("IcmsTax"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("FcpTax")))
						{
							be.FcpTax = myReader.GetDecimal(myReader.GetOrdinal("FcpTax"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("PisInCode")))
						{
							be.PisInCode = myReader.GetInt32(myReader.GetOrdinal("PisInCode"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("PisInTax")))
						{
							be.PisInTax = myReader.GetDecimal(myReader.GetOrdinal("PisInTax"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("PisOutCode")))
						{
							be.PisOutCode = myReader.GetInt32(myReader.GetOrdinal("PisOutCode"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("PisOutTax")))
						{
							be.PisOutTax = myReader.GetDecimal(myReader.GetOrdinal("PisOutTax"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("CofinsInCode")))
						{
							be.CofinsInCode = myReader.GetInt32(myReader.GetOrdinal("CofinsInCode"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("CofinsInTax")))
						{
							be.CofinsInTax = myReader.GetDecimal(myReader.GetOrdinal("CofinsInTax"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("CofinsOutCode")))
						{
							be.CofinsOutCode = myReader.GetInt32(myReader.GetOrdinal("CofinsOutCode"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("CofinsOutTax")))
						{
							be.CofinsOutTax = myReader.GetDecimal(myReader.GetOrdinal("CofinsOutTax"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("IpiCode")))
						{
							be.IpiCode = myReader.GetInt32(myReader.GetOrdinal("IpiCode"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("IpiTax")))
						{
							be.IpiTax = myReader.GetDecimal(myReader.GetOrdinal("IpiTax"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("TaxOverProfit")))
						{
							be.TaxOverProfit = myReader.GetBoolean(myReader.GetOrdinal("TaxOverProfit"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("Measure1")))
						{
							be.Measure1 = myReader.GetDecimal(myReader.GetOrdinal("Measure1"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("Measure2")))
						{
							be.Measure2 = myReader.GetDecimal(myReader.GetOrdinal("Measure2"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("Measure3")))
						{
							be.Measure3 = myReader.GetDecimal(myReader.GetOrdinal("Measure3"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("Cfop")))
						{
							be.Cfop = myReader.GetInt32(myReader.GetOrdinal("Cfop"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("EcoTaxValue")))
						{
							be.EcoTaxValue = myReader.GetDecimal(myReader.GetOrdinal("EcoTaxValue"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("Formula")))
						{
							be.Formula = myReader.GetString(myReader.GetOrdinal("Formula"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("SyncStamp")))
						{
							be.SyncStamp = myReader.GetDateTime(myReader.GetOrdinal("SyncStamp"));
						}
						// A new ItemsExtraFieldsBE is created only when the entity does not
						// already carry one, so an instance supplied by ItemBE itself is filled in
						// place.
						if (be.ExtraInfo == null)
						{
							be.ExtraInfo = new ItemsExtraFieldsBE();
						}
						// This copies the KeyId read earlier in the row, so it must stay below the
						// KeyId block. When KeyId was NULL, ItemKeyId gets that same default.
						be.ExtraInfo.ItemKeyId = be.KeyId;
						// PropertyName1 to PropertyName10 and PropertyValue1 to PropertyValue10
						// are ten independent name/value pairs. A name can be set while its value
						// stays unset, or the other way round, because each column is checked on
						// its own.
						if (!myReader.IsDBNull(myReader.GetOrdinal("PropertyName1")))
						{
							be.ExtraInfo.PropertyName1 = myReader.GetString(myReader.GetOrdinal("PropertyName1"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("PropertyValue1")))
						{
							be.ExtraInfo.PropertyValue1 = myReader.GetString(myReader.GetOrdinal("PropertyValue1"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("PropertyName2")))
						{
							be.ExtraInfo.PropertyName2 = myReader.GetString(myReader.GetOrdinal("PropertyName2"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("PropertyValue2")))
						{
							be.ExtraInfo.PropertyValue2 = myReader.GetString(myReader.GetOrdinal("PropertyValue2"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("PropertyName3")))
						{
							be.ExtraInfo.PropertyName3 = myReader.GetString(myReader.GetOrdinal("PropertyName3"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("PropertyValue3")))
						{
							be.ExtraInfo.PropertyValue3 = myReader.GetString(myReader.GetOrdinal("PropertyValue3"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("PropertyName4")))
						{
							be.ExtraInfo.PropertyName4 = myReader.GetString(myReader.GetOrdinal("PropertyName4"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("PropertyValue4")))
						{
							be.ExtraInfo.PropertyValue4 = myReader.GetString(myReader.GetOrdinal("PropertyValue4"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("PropertyName5")))
						{
							be.ExtraInfo.PropertyName5 = myReader.GetString(myReader.GetOrdinal("PropertyName5"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("PropertyValue5")))
						{
							be.ExtraInfo.PropertyValue5 = myReader.GetString(myReader.GetOrdinal("PropertyValue5"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("PropertyName6")))
						{
							be.ExtraInfo.PropertyName6 = myReader.GetString(myReader.GetOrdinal("PropertyName6"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("PropertyValue6")))
						{
							be.ExtraInfo.PropertyValue6 = myReader.GetString(myReader.GetOrdinal("PropertyValue6"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("PropertyName7")))
						{
							be.ExtraInfo.PropertyName7 = myReader.GetString(myReader.GetOrdinal("PropertyName7"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("PropertyValue7")))
						{
							be.ExtraInfo.PropertyValue7 = myReader.GetString(myReader.GetOrdinal("PropertyValue7"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("PropertyName8")))
						{
							be.ExtraInfo.PropertyName8 = myReader.GetString(myReader.GetOrdinal("PropertyName8"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("PropertyValue8")))
						{
							be.ExtraInfo.PropertyValue8 = myReader.GetString(myReader.GetOrdinal("PropertyValue8"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("PropertyName9")))
						{
							be.ExtraInfo.PropertyName9 = myReader.GetString(myReader.GetOrdinal("PropertyName9"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("PropertyValue9")))
						{
							be.ExtraInfo.PropertyValue9 = myReader.GetString(myReader.GetOrdinal("PropertyValue9"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("PropertyName10")))
						{
							be.ExtraInfo.PropertyName10 = myReader.GetString(myReader.GetOrdinal("PropertyName10"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("PropertyValue10")))
						{
							be.ExtraInfo.PropertyValue10 = myReader.GetString(myReader.GetOrdinal("PropertyValue10"));
						}
						// The VisibleOn columns are integers except VisibleOnFamiN, which is read
						// as a boolean. The column VisibleOnAUTOPLU maps to the property
						// VisibleOnAutoPLU.
						if (!myReader.IsDBNull(myReader.GetOrdinal("VisibleOnFamiX")))
						{
							be.VisibleOnFamiX = myReader.GetInt32(myReader.GetOrdinal("VisibleOnFamiX"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("VisibleOnAUTOPLU")))
						{
							be.VisibleOnAutoPLU = myReader.GetInt32(myReader.GetOrdinal("VisibleOnAUTOPLU"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("VisibleOnDelivery")))
						{
							be.VisibleOnDelivery = myReader.GetInt32(myReader.GetOrdinal("VisibleOnDelivery"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("VisibleOnFamiN")))
						{
							be.VisibleOnFamiN = myReader.GetBoolean(myReader.GetOrdinal("VisibleOnFamiN"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("VisibleOnMobile")))
						{
							be.VisibleOnMobile = myReader.GetInt32(myReader.GetOrdinal("VisibleOnMobile"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("AlternativeTaxId")))
						{
							be.AlternativeTaxId = myReader.GetInt32(myReader.GetOrdinal("AlternativeTaxId"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("ExtraTableType")))
						{
							be.ExtraTableType = myReader.GetString(myReader.GetOrdinal("ExtraTableType"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("PLU")))
						{
							be.PLU = myReader.GetInt32(myReader.GetOrdinal("PLU"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("ProductionPrinter")))
						{
							be.ProductionPrinter = myReader.GetInt32(myReader.GetOrdinal("ProductionPrinter"));
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("FixedCostPrice")))
						{
							be.FixedCostPrice = myReader.GetBoolean(myReader.GetOrdinal("FixedCostPrice"));
						}
						// Writes through be.AttributeInfo, so AttributeInfo must already be
						// non-null on a freshly constructed ItemBE.
						if (!myReader.IsDBNull(myReader.GetOrdinal("ItemAttributePriceMode")))
						{
							// A plain C# cast to an enum accepts any integer, so the stored number
							// is kept as it is, whether or not ItemAttributePriceMode names it.
							be.AttributeInfo.PriceMode = (ItemAttributePriceMode) myReader.GetInt32(myReader.GetOrdinal("ItemAttributePriceMode"));
						}
						// BatchType is resolved from the GlobalVars.GlobalBatchTypes lookup keyed
						// by the integer id, not from the row itself, so that lookup must be
						// loaded before items are read.
						if (!myReader.IsDBNull(myReader.GetOrdinal("BatchTypeId")))
						{
							if (GlobalVars.GlobalBatchTypes != null)
							{
								int batchTypeId = myReader.GetInt32(myReader.GetOrdinal("BatchTypeId"));
								// An id missing from the lookup leaves BatchType unset without any
								// log entry.
								if (GlobalVars.GlobalBatchTypes.ContainsKey(batchTypeId))
								{
									be.BatchType = GlobalVars.GlobalBatchTypes[batchTypeId];
								}
							}
							else
							{
								// This is logged once for every row that has a BatchTypeId while
								// the lookup is null, so a large table can write many identical
								// lines.
								Log.Write("GlobalVars.GlobalBatchTypes is Null on ItemProvider.GetAllWithDataReader");
							}
						}
						// SerialNumberType uses the same rules as BatchType, through the
						// GlobalVars.GlobalSerialNumberTypes lookup.
						if (!myReader.IsDBNull(myReader.GetOrdinal("SerialNumberTypeId")))
						{
							if (GlobalVars.GlobalSerialNumberTypes != null)
							{
								int serialNumberTypeId = myReader.GetInt32(myReader.GetOrdinal("SerialNumberTypeId"));
								if (GlobalVars.GlobalSerialNumberTypes.ContainsKey(serialNumberTypeId))
								{
									be.SerialNumberType = GlobalVars.GlobalSerialNumberTypes[serialNumberTypeId];
								}
							}
							else
							{
								Log.Write("GlobalVars.GlobalSerialNumberTypes is Null on ItemProvider.GetAllWithDataReader");
							}
						}
						// The category map loaded before the loop is reused for every row. When it
						// is null, a log line is written per row and Categories stays unset.
						if (itemCategories != null)
						{
							// A Dictionary throws ArgumentNullException for a null key, so a row
							// whose KeyId stayed null ends the load in the catch block.
							if (itemCategories.ContainsKey(be.KeyId))
							{
								be.Categories = itemCategories[be.KeyId];
							}
						}
						else
						{
							Log.Write("itemCategories is Null on ItemProvider.GetAllWithDataReader");
						}
						// CompositeType and the fields after it go through the indexer, ToString
						// and Convert.ToInt32. This accepts any column type whose text form is a
						// plain integer: a stored 2 becomes "2" and then 2, which is then cast to
						// the enum.
						if (!myReader.IsDBNull(myReader.GetOrdinal("CompositeType")))
						{
							be.CompositeType = (CompositeType) Convert.ToInt32(myReader["CompositeType"].ToString());
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("CompositePriceType")))
						{
							be.CompositePriceType = (CompositePriceType) Convert.ToInt32(myReader["CompositePriceType"].ToString());
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("CompositeDetailsPriceType")))
						{
							be.CompositeDetailsPriceType = (CompositeDetailsPriceType) Convert.ToInt32(myReader["CompositeDetailsPriceType"].ToString());
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("ClosedComposite")))
						{
							// ClosedComposite passes the raw column object and _currentDb.DbType
							// to DbUtil.GetBoolean instead of using the reader's typed GetBoolean.
							be.ClosedComposite = DbUtil.GetBoolean(_currentDb.DbType, myReader["ClosedComposite"]);
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("ExcludeDetailOnDocs")))
						{
							be.ExcludeDetailOnDocs = DbUtil.GetBoolean(_currentDb.DbType, myReader["ExcludeDetailOnDocs"]);
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("CompositeNeededComponents")))
						{
							be.CompositeNeededComponents = Convert.ToInt32(myReader["CompositeNeededComponents"].ToString());
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("CompositeProductionQuantity")))
						{
							// Convert.ToDecimal is given the column object directly here, while
							// Max_Value below goes through its string form first.
							be.CompositeProductionQuantity = Convert.ToDecimal(myReader["CompositeProductionQuantity"]);
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("CompositeProductionDuration")))
						{
							be.CompositeProductionDuration = Convert.ToInt32(myReader["CompositeProductionDuration"]);
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("BarcodeAttributeMaskId")))
						{
							be.BarcodeAttributeMaskId = Convert.ToInt32(myReader["BarcodeAttributeMaskId"].ToString());
						}
						// This relies on ItemType having been read earlier in the row. It runs one
						// extra LoadItemCompositeDetails call per composite item while this reader
						// is still open.
						if (be.ItemType == (int)ItemType.Composite)
						{
							be.CompositeDetails = LoadItemCompositeDetails(be.KeyId);
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("ExpireTimeUnit")))
						{
							// ExpireTimeUnit is converted through text like the composite fields
							// and then cast to PeriodicityUnity.
							be.ExpireTimeUnit = (PeriodicityUnity) Convert.ToInt32(myReader["ExpireTimeUnit"].ToString());
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("ExpireTime")))
						{
							be.ExpireTime = Convert.ToInt32(myReader["ExpireTime"].ToString());
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("Max_Value")))
						{
							// The column Max_Value maps to MaxValue. Convert.ToDecimal(string)
							// parses with the current culture's number format.
							be.MaxValue = Convert.ToDecimal(myReader["Max_Value"].ToString());
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("TaxInclude")))
						{
							be.TaxInclude = DbUtil.GetBoolean(_currentDb.DbType, myReader["TaxInclude"]);
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("IsFavorite")))
						{
							be.IsFavorite = DbUtil.GetBoolean(_currentDb.DbType, myReader["IsFavorite"]);
						}
						// Contract items get one LoadItemContractDetails call each, keyed by
						// KeyId, during the read loop.
						if (be.ItemType == (int)ItemType.Contract)
						{
							be.ItemContractDetails = LoadItemContractDetails(be.KeyId);
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("RestrictedAvailability")))
						{
							be.RestrictedAvailability = Convert.ToInt32(myReader["RestrictedAvailability"]);
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("UnavailableUntil")))
						{
							// Convert.ToDateTime on the raw object accepts a DateTime value or any
							// text it can parse.
							be.UnavailableUntil = Convert.ToDateTime(myReader["UnavailableUntil"]);
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("AvailableOnline")))
						{
							be.AvailableOnline = Convert.ToInt32(myReader["AvailableOnline"]);
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("OnDigitalMenu")))
						{
							be.OnDigitalMenu = Convert.ToInt32(myReader["OnDigitalMenu"]);
						}
						// SyncGuid follows the same rule as Guid: it starts random and is replaced
						// only by parseable stored text.
						be.SyncGuid = Guid.NewGuid();
						if (!myReader.IsDBNull(myReader.GetOrdinal("SyncGuid")) && Guid.TryParse(myReader.GetString(myReader.GetOrdinal("SyncGuid")), out Guid sGid))
						{
							be.SyncGuid = sGid;
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("DefaultSupplierKeyId")))
						{
							// ToString on the indexer value gives text whatever the column's
							// database type.
							be.DefaultSupplierKeyId = myReader["DefaultSupplierKeyId"].ToString();
						}
						if (!myReader.IsDBNull(myReader.GetOrdinal("BlockSalesBelowCostPrice")))
						{
							// The stored integer is converted through text and cast to
							// VerifySalePrice without a range check.
							be.BlockSalesBelowCostPrice = (VerifySalePrice) Convert.ToInt32(myReader["BlockSalesBelowCostPrice"].ToString());
						}

						// The item joins the list only after every column in the row has been
						// read. A failure partway through the row still discards the whole list
						// through the catch.
						myColl.Add(be);
					}
				}
				// By this point the using block has already disposed the reader. DbDataReader
				// disposal closes it, so the finally block finds it closed on this path.
				return myColl;
			}
			catch (Exception ex)
			{
				// Any exception thrown during the query, a column read or a detail load is written
				// to the log here rather than rethrown.
				Log.Write(ex);
				// Callers get null instead of a partial list, so they must tell this failure apart
				// from an empty list.
				return null;
			}
			finally
			{
				// An exception from Close is swallowed here so it cannot replace the list or the
				// null already chosen by the try or catch block.
				try
				{
					// myCursor is still null when GetDataReader throws before the assignment, and
					// it is already closed after a normal exit from the using block.
					if (myCursor != null && !myCursor.IsClosed)
					{
						myCursor.Close();
					}
				}
				catch
				{
				}
			}
		}
	}
}
