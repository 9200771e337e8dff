/*
 * Reads two data sets for a date range: the items used in document lines, and the payment totals
 * per invoice. Both are limited to document series whose billing source is not Aima and whose
 * certification number equals the software's own. Each method builds its SQL as text, with dates
 * formatted yyyy-MM-dd, fills a DataTable and copies every row column by column into an entity.
 * The two methods share no state apart from the database access objects, and they can be called in
 * any order. Any exception is logged and returned as null, while a query with no matching rows
 * yields an empty list.
 */
using MySqlConnector;
using RalnoRa.Entities;
using RalnoRa.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using RalnoRa.Data.Dapper;
using RalnoRa.Data.Document;

namespace RalnoRa.Data.Document
{
   public partial class SaftDocumentProvider
    {
	/// <summary>
	/// Returns each distinct item that appears on at least one document line closed within
	/// [startDate, endDate], inclusive by calendar day, whose document type's InvoiceType is one of
	/// invoiceTypes.
	/// </summary>
	public List<ItemBE> GetAOItemsInDocuments(DateTime startDate, DateTime endDate, string[] invoiceTypes)
	{
		try
		{
		    string selectQuery =
		        " SELECT Items.* ";
		    selectQuery += "   FROM Items ";
		    selectQuery += "        INNER JOIN ( ";
		    selectQuery += "      SELECT ItemKeyId, DocumentTypeId, SerieId ";
		    selectQuery += "       FROM documentsbodys ";
		    // date(CloseDate) drops the time of day, so a line closed late on endDate still passes
		    // the <= test. The time parts of startDate and endDate are likewise discarded by the
		    // yyyy-MM-dd format.
		    selectQuery +=
		        "      WHERE ( date( CloseDate ) >= '"+startDate.ToString("yyyy-MM-dd")+"' ) ";
		    selectQuery +=
		        "              AND ";
		    selectQuery +=
		        "            ( date( CloseDate ) <= '"+endDate.ToString("yyyy-MM-dd")+"' ) ";
		    // UNION ALL stacks lines from documentsbodys, docbodyscanceled and documentsBodysSub
		    // with the same date filter on each, so an item used only in one of those tables is
		    // still found. Duplicates are kept here and removed by the final GROUP BY.
		    selectQuery += "      UNION ALL ";
		    selectQuery += "      SELECT ItemKeyId, DocumentTypeId, SerieId ";
		    selectQuery += "       FROM docbodyscanceled ";
		    selectQuery +=
		        "      WHERE ( date( CloseDate ) >= '" + startDate.ToString("yyyy-MM-dd")+"' ) ";
		    selectQuery +=
		        "              AND ";
		    selectQuery +=
		        "            ( date( CloseDate ) <= '" + endDate.ToString("yyyy-MM-dd")+"' ) ";
		    selectQuery += "      UNION ALL ";
		    selectQuery += "      SELECT ItemKeyId, DocumentTypeId, SerieId ";
		    selectQuery += "       FROM documentsBodysSub ";
		    selectQuery +=
		        "      WHERE ( date( CloseDate ) >= '" + startDate.ToString("yyyy-MM-dd")+"' ) ";
		    selectQuery +=
		        "              AND ";
		    selectQuery +=
		        "            ( date( CloseDate ) <= '" + endDate.ToString("yyyy-MM-dd")+"' ) ";
		    selectQuery += "   )";
		    selectQuery += "  AS BodySelect ";
		    selectQuery += "        ON BodySelect.ItemKeyId = items.KeyId ";
		    // These are LEFT JOINs, but the WHERE clause tests columns of both joined tables, so a
		    // line whose type or series has no match is dropped just as an inner join would drop
		    // it.
		    selectQuery += "        LEFT JOIN xconfigdocumentstypes ";
		    selectQuery += "               ON xconfigdocumentstypes.id = BodySelect.DocumentTypeId ";
		    selectQuery += "        LEFT JOIN xconfigdocumentsseries ";
		    selectQuery += "               ON xconfigdocumentsseries.id = BodySelect.SerieId ";
		    selectQuery += "  WHERE ";
		    // The elements of invoiceTypes go into the IN list verbatim, joined by commas:
		    // {"A","B"} becomes in (A,B). Text values must therefore arrive already quoted. An
		    // empty array produces "in ()", which the database rejects, and the method then
		    // returns null through the catch.
		    selectQuery += "        xconfigdocumentstypes.InvoiceType in ("+String.Join(",",invoiceTypes)+") ";
		    // The enum is cast to int so that series from the Aima billing source are compared by
		    // numeric code and excluded.
		    selectQuery += "        and xconfigdocumentsseries.sourcebilling <> " + (int)DocumentSourceBilling.Aima + " ";
		    // Keeps only series certified under this software's own certificate number, read from
		    // Constant.SoftwareCertificateNumber.
		    selectQuery += "        and xconfigdocumentsseries.certificationnumber = " + RalnoRa.Utils.Constant.SoftwareCertificateNumber + " ";
		    // An item used on many lines would otherwise appear once per line; grouping by KeyId
		    // yields one row per item, and Items.* returns that item's own columns.
		    selectQuery += "  GROUP BY items.KeyId; ";

		    // Unlike the payments method, this one reads through Db.CurrentDatabase and does not
		    // test the table for null.
		    DataTable dr = Db.CurrentDatabase.GetDataTable(selectQuery);
		    
		    List<ItemBE> ItemList = new List<ItemBE>();
		    
		    ItemBE Item;

		    // Row-to-entity mapping: text columns default to "" and numeric columns to 0 when
		    // NULL. Boolean, net price and several other columns are only assigned when present,
		    // so they keep ItemBE's own default.
		    for (int i = 0; i < dr.Rows.Count; i++)
		    {
		        var mRow = dr.Rows[i];
		        Item = new ItemBE();
		        // Id has no NULL guard. A NULL Id becomes "" through ToString, Convert.ToInt32
		        // then throws FormatException, and the whole call returns null.
		        Item.Id = Convert.ToInt32(dr.Rows[i]["Id"].ToString());
		        
		        if (!mRow.IsNull("KeyId"))
		        {
		            Item.KeyId = mRow["KeyId"].ToString();
		        }
		        else {
		        
		            Item.KeyId = "";
		        
		        }
		        if (!mRow.IsNull("GroupId"))
		        {
		            Item.GroupId = Convert.ToInt32(mRow["GroupId"].ToString());
		        }
		        else {
		        
		            Item.GroupId = 0;
		        
		        }
		        if (!mRow.IsNull("Description"))
		        {
		            Item.Description = mRow["Description"].ToString();
		        }
		        else {
		        
		            Item.Description = "";
		        
		        }
		        if (!mRow.IsNull("ShortName1"))
		        {
		            Item.ShortName1 = mRow["ShortName1"].ToString();
		        }
		        else {
		        
		            Item.ShortName1 = "";
		        
		        }
		        if (!mRow.IsNull("ShortName2"))
		        {
		            Item.ShortName2 = mRow["ShortName2"].ToString();
		        }
		        else {
		        
		            Item.ShortName2 = "";
		        
		        }
		        if (!mRow.IsNull("ShortName3"))
		        {
		            Item.ShortName3 = mRow["ShortName3"].ToString();
		        }
		        else {
		        
		            Item.ShortName3 = "";
		        
		        }
		        if (!mRow.IsNull("ShortName4"))
		        {
		            Item.ShortName4 = mRow["ShortName4"].ToString();
		        }
		        else {
		        
		            Item.ShortName4 = "";
		        
		        }
		        if (!mRow.IsNull("ShortName5"))
		        {
		            Item.ShortName5 = mRow["ShortName5"].ToString();
		        }
		        else {
		        
		            Item.ShortName5 = "";
		        
		        }
		        if (!mRow.IsNull("Barcode"))
		        {
		            Item.Barcode = mRow["Barcode"].ToString();
		        }
		        else {
		        
		            Item.Barcode = "";
		        
		        }
		        // Decimal columns are converted to text and parsed by StringUtils.StringToDecimal,
		        // not read as decimal directly. Convert.ToInt32 is used for the integer columns
		        // that follow.
		        if (!mRow.IsNull("RetailPrice1"))
		        {
		            Item.RetailPrice1 = StringUtils.StringToDecimal(mRow["RetailPrice1"].ToString());
		        }
		        else {
		        
		            Item.RetailPrice1 = 0;
		        
		        }
		        if (!mRow.IsNull("RetailPrice2"))
		        {
		            Item.RetailPrice2 = StringUtils.StringToDecimal(mRow["RetailPrice2"].ToString());
		        }
		        else {
		        
		            Item.RetailPrice2 = 0;
		        
		        }
		        if (!mRow.IsNull("RetailPrice3"))
		        {
		            Item.RetailPrice3 = StringUtils.StringToDecimal(mRow["RetailPrice3"].ToString());
		        }
		        else {
		        
		            Item.RetailPrice3 = 0;
		        
		        }
		        if (!mRow.IsNull("RetailPrice4"))
		        {
		            Item.RetailPrice4 = StringUtils.StringToDecimal(mRow["RetailPrice4"].ToString());
		        }
		        else {
		        
		            Item.RetailPrice4 = 0;
		        
		        }
		        if (!mRow.IsNull("RetailPrice5"))
		        {
		            Item.RetailPrice5 = StringUtils.StringToDecimal(mRow["RetailPrice5"].ToString());
		        }
		        else {
		        
		            Item.RetailPrice5 = 0;
		        
		        }
		        if (!mRow.IsNull("Tax1"))
		        {
		            Item.Tax1 = Convert.ToInt32(mRow["Tax1"].ToString());
		        }
		        else {
		        
		            Item.Tax1 = 0;
		        
		        }
		        if (!mRow.IsNull("Tax2"))
		        {
		            Item.Tax2 = Convert.ToInt32(mRow["Tax2"].ToString());
		        }
		        else {
		        
		            Item.Tax2 = 0;
		        
		        }
		        if (!mRow.IsNull("Tax3"))
		        {
		            Item.Tax3 = Convert.ToInt32(mRow["Tax3"].ToString());
		        }
		        else {
		        
		            Item.Tax3 = 0;
		        
		        }
		        if (!mRow.IsNull("Tax4"))
		        {
		            Item.Tax4 = Convert.ToInt32(mRow["Tax4"].ToString());
		        }
		        else {
		        
		            Item.Tax4 = 0;
		        
		        }
		        if (!mRow.IsNull("Tax5"))
		        {
		            Item.Tax5 = Convert.ToInt32(mRow["Tax5"].ToString());
		        }
		        else {
		        
		            Item.Tax5 = 0;
		        
		        }
		        if (!mRow.IsNull("ItemType"))
		        {
		            Item.ItemType = Convert.ToInt32(mRow["ItemType"].ToString());
		        }
		        else {
		        
		            Item.ItemType = 0;
		        
		        }
		        if (!mRow.IsNull("UnitOfSale"))
		        {
		            Item.UnitOfSale = Convert.ToInt32(mRow["UnitOfSale"].ToString());
		        }
		        else {
		        
		            Item.UnitOfSale = 0;
		        
		        }
		        if (!mRow.IsNull("CurrentStock"))
		        {
		            Item.CurrentStock = StringUtils.StringToDecimal(mRow["CurrentStock"].ToString());
		        }
		        else {
		        
		            Item.CurrentStock = 0;
		        
		        }
		        if (!mRow.IsNull("WarningStock"))
		        {
		            Item.WarningStock = StringUtils.StringToDecimal(mRow["WarningStock"].ToString());
		        }
		        else {
		        
		            Item.WarningStock = 0;
		        
		        }
		        if (!mRow.IsNull("ReplacementItem"))
		        {
		            Item.ReplacementItem = mRow["ReplacementItem"].ToString();
		        }
		        else {
		        
		            Item.ReplacementItem = "";
		        
		        }
		        if (!mRow.IsNull("ProductionWarehouse"))
		        {
		            Item.ProductionWarehouse = Convert.ToInt32(mRow["ProductionWarehouse"].ToString());
		        }
		        else {
		        
		            Item.ProductionWarehouse = 0;
		        
		        }
		        if (!mRow.IsNull("SaleComission"))
		        {
		            Item.SaleComission = StringUtils.StringToDecimal(mRow["SaleComission"].ToString());
		        }
		        else {
		        
		            Item.SaleComission = 0;
		        
		        }
		        if (!mRow.IsNull("MaxDiscount"))
		        {
		            Item.MaxDiscount = StringUtils.StringToDecimal(mRow["MaxDiscount"].ToString());
		        }
		        else {
		        
		            Item.MaxDiscount = 0;
		        
		        }
		        if (!mRow.IsNull("OrdersPrintingOrder"))
		        {
		            Item.OrdersPrintingOrder = Convert.ToInt32(mRow["OrdersPrintingOrder"].ToString());
		        }
		        else {
		        
		            Item.OrdersPrintingOrder = 0;
		        
		        }
		        if (!mRow.IsNull("DocumentsPrintingOrder"))
		        {
		            Item.DocumentsPrintingOrder = Convert.ToInt32(mRow["DocumentsPrintingOrder"].ToString());
		        }
		        else {
		        
		            Item.DocumentsPrintingOrder = 0;
		        
		        }
		        // The Printer1 to Printer20 flags have no else branch: a NULL column leaves the
		        // property at whatever ItemBE initialises it to.
		        if (!mRow.IsNull("Printer1"))
		        {
		            Item.Printer1 = DbUtil.GetBoolean(mRow["Printer1"]);
		        }
		        if (!mRow.IsNull("Printer2"))
		        {
		            Item.Printer2 = DbUtil.GetBoolean(mRow["Printer2"]);
		        }
		        if (!mRow.IsNull("Printer3"))
		        {
		            Item.Printer3 = DbUtil.GetBoolean(mRow["Printer3"]);
		        }
		        if (!mRow.IsNull("Printer4"))
		        {
		            Item.Printer4 = DbUtil.GetBoolean(mRow["Printer4"]);
		        }
		        if (!mRow.IsNull("Printer5"))
		        {
		            Item.Printer5 = DbUtil.GetBoolean(mRow["Printer5"]);
		        }
		        if (!mRow.IsNull("Printer6"))
		        {
		            Item.Printer6 = DbUtil.GetBoolean(mRow["Printer6"]);
		        }
		        if (!mRow.IsNull("Printer7"))
		        {
		            Item.Printer7 = DbUtil.GetBoolean(mRow["Printer7"]);
		        }
		        if (!mRow.IsNull("Printer8"))
		        {
		            Item.Printer8 = DbUtil.GetBoolean(mRow["Printer8"]);
		        }
		        if (!mRow.IsNull("Printer9"))
		        {
		            Item.Printer9 = DbUtil.GetBoolean(mRow["Printer9"]);
		        }
		        if (!mRow.IsNull("Printer10"))
		        {
		            Item.Printer10 = DbUtil.GetBoolean(mRow["Printer10"]);
		        }
		        if (!mRow.IsNull("Printer11"))
		        {
		            Item.Printer11 = DbUtil.GetBoolean(mRow["Printer11"]);
		        }
		        if (!mRow.IsNull("Printer12"))
		        {
		            Item.Printer12 = DbUtil.GetBoolean(mRow["Printer12"]);
		        }
		        if (!mRow.IsNull("Printer13"))
		        {
		            Item.Printer13 = DbUtil.GetBoolean(mRow["Printer13"]);
		        }
		        if (!mRow.IsNull("Printer14"))
		        {
		            Item.Printer14 = DbUtil.GetBoolean(mRow["Printer14"]);
		        }
		        if (!mRow.IsNull("Printer15"))
		        {
		            Item.Printer15 = DbUtil.GetBoolean(mRow["Printer15"]);
		        }
		        if (!mRow.IsNull("Printer16"))
		        {
		            Item.Printer16 = DbUtil.GetBoolean(mRow["Printer16"]);
		        }
		        if (!mRow.IsNull("Printer17"))
		        {
		            Item.Printer17 = DbUtil.GetBoolean(mRow["Printer17"]);
		        }
		        if (!mRow.IsNull("Printer18"))
		        {
		            Item.Printer18 = DbUtil.GetBoolean(mRow["Printer18"]);
		        }
		        if (!mRow.IsNull("Printer19"))
		        {
		            Item.Printer19 = DbUtil.GetBoolean(mRow["Printer19"]);
		        }
		        if (!mRow.IsNull("Printer20"))
		        {
		            Item.Printer20 = DbUtil.GetBoolean(mRow["Printer20"]);
		        }
		        if (!mRow.IsNull("Remote1"))
		        {
		            Item.Remote1 = Convert.ToInt32(mRow["Remote1"].ToString());
		        }
		        else {
		        
		            Item.Remote1 = 0;
		        
		        }
		        if (!mRow.IsNull("Remote2"))
		        {
		            Item.Remote2 = Convert.ToInt32(mRow["Remote2"].ToString());
		        }
		        else {
		        
		            Item.Remote2 = 0;
		        
		        }
		        if (!mRow.IsNull("Remote3"))
		        {
		            Item.Remote3 = Convert.ToInt32(mRow["Remote3"].ToString());
		        }
		        else {
		        
		            Item.Remote3 = 0;
		        
		        }
		        if (!mRow.IsNull("Remote4"))
		        {
		            Item.Remote4 = Convert.ToInt32(mRow["Remote4"].ToString());
		        }
		        else {
		        
		            Item.Remote4 = 0;
		        
		        }
		        if (!mRow.IsNull("Remote5"))
		        {
		            Item.Remote5 = Convert.ToInt32(mRow["Remote5"].ToString());
		        }
		        else {
		        
		            Item.Remote5 = 0;
		        
		        }
		        // The column is named ReplacementReports, but it fills the property
		        // ReplacementReportsIncluded.
		        if (!mRow.IsNull("StockControl"))
		        {
		            Item.StockControl = DbUtil.GetBoolean(mRow["StockControl"]);
		        }
		        if (!mRow.IsNull("ReplacementReports"))
		        {
		            Item.ReplacementReportsIncluded = DbUtil.GetBoolean(mRow["ReplacementReports"]);
		        }
		        if (!mRow.IsNull("Calories"))
		        {
		            Item.Calories = StringUtils.StringToDecimal(mRow["Calories"].ToString());
		        }
		        else {
		        
		            Item.Calories = 0;
		        
		        }
		        if (!mRow.IsNull("Proteins"))
		        {
		            Item.Proteins = StringUtils.StringToDecimal(mRow["Proteins"].ToString());
		        }
		        else {
		        
		            Item.Proteins = 0;
		        
		        }
		        if (!mRow.IsNull("Fats"))
		        {
		            Item.Fats = StringUtils.StringToDecimal(mRow["Fats"].ToString());
		        }
		        else {
		        
		            Item.Fats = 0;
		        
		        }
		        if (!mRow.IsNull("CarbonHydrates"))
		        {
		            Item.CarbonHydrates = StringUtils.StringToDecimal(mRow["CarbonHydrates"].ToString());
		        }
		        else {
		        
		            Item.CarbonHydrates = 0;
		        
		        }
		        if (!mRow.IsNull("Image"))
		        {
		            Item.Image = mRow["Image"].ToString();
		        }
		        else {
		        
		            Item.Image = "";
		        
		        }
		        if (!mRow.IsNull("Video"))
		        {
		            Item.Video = mRow["Video"].ToString();
		        }
		        else {
		        
		            Item.Video = "";
		        
		        }
		        if (!mRow.IsNull("ExtraDescription"))
		        {
		            Item.ExtraDescription = mRow["ExtraDescription"].ToString();
		        }
		        else {
		        
		            Item.ExtraDescription = "";
		        
		        }
		        if (!mRow.IsNull("RequiresQuantity"))
		        {
		            Item.RequiresQuantity = DbUtil.GetBoolean(mRow["RequiresQuantity"]);
		        }
		        if (!mRow.IsNull("QuantityFromBalance"))
		        {
		            Item.QuantityFromBalance = DbUtil.GetBoolean(mRow["QuantityFromBalance"]);
		        }
		        if (!mRow.IsNull("BarcodeType"))
		        {
		            Item.BarcodeType = Convert.ToInt32(mRow["BarcodeType"].ToString());
		        }
		        else {
		        
		            Item.BarcodeType = 0;
		        
		        }
		        if (!mRow.IsNull("ServiceTxAuto"))
		        {
		            Item.ServiceTxAuto = DbUtil.GetBoolean(mRow["ServiceTxAuto"]);
		        }
		        if (!mRow.IsNull("GroupOnOrders"))
		        {
		            Item.GroupOnOrders = DbUtil.GetBoolean(mRow["GroupOnOrders"]);
		        }
		        if (!mRow.IsNull("PurchasePrice"))
		        {
		            Item.PurchasePrice = StringUtils.StringToDecimal(mRow["PurchasePrice"].ToString());
		        }
		        else {
		        
		            Item.PurchasePrice = 0;
		        
		        }
		        if (!mRow.IsNull("LocalPrinting"))
		        {
		            Item.LocalPrinting = DbUtil.GetBoolean(mRow["LocalPrinting"]);
		        }
		        if (!mRow.IsNull("GroupOnKitchen"))
		        {
		            Item.GroupOnKitchen = DbUtil.GetBoolean(mRow["GroupOnKitchen"]);
		        }
		        if (!mRow.IsNull("AskingPrice"))
		        {
		            Item.AskingPrice = DbUtil.GetBoolean(mRow["AskingPrice"]);
		        }
		        if (!mRow.IsNull("NotMinConsumption"))
		        {
		            Item.NotMinConsumption = DbUtil.GetBoolean(mRow["NotMinConsumption"]);
		        }
		        if (!mRow.IsNull("GroupOnAccount"))
		        {
		            Item.GroupOnAccount = DbUtil.GetBoolean(mRow["GroupOnAccount"]);
		        }
		        if (!mRow.IsNull("KerbWeight"))
		        {
		            Item.KerbWeight = StringUtils.StringToDecimal(mRow["KerbWeight"].ToString());
		        }
		        else {
		        
		            Item.KerbWeight = 0;
		        
		        }
		        if (!mRow.IsNull("FollowItem"))
		        {
		            Item.FollowItem = DbUtil.GetBoolean(mRow["FollowItem"]);
		        }
		        // Net prices and PurchaseNetPrice are set only when non-NULL, unlike RetailPrice1
		        // to RetailPrice5, which are reset to 0.
		        if (!mRow.IsNull("NetPrice1"))
		        {
		            Item.NetPrice1 = StringUtils.StringToDecimal(mRow["NetPrice1"].ToString());
		        }
		        if (!mRow.IsNull("NetPrice2"))
		        {
		            Item.NetPrice2 = StringUtils.StringToDecimal(mRow["NetPrice2"].ToString());
		        }
		        if (!mRow.IsNull("NetPrice3"))
		        {
		            Item.NetPrice3 = StringUtils.StringToDecimal(mRow["NetPrice3"].ToString());
		        }
		        if (!mRow.IsNull("NetPrice4"))
		        {
		            Item.NetPrice4 = StringUtils.StringToDecimal(mRow["NetPrice4"].ToString());
		        }
		        if (!mRow.IsNull("NetPrice5"))
		        {
		            Item.NetPrice5 = StringUtils.StringToDecimal(mRow["NetPrice5"].ToString());
		        }
		        if (!mRow.IsNull("PurchaseNetPrice"))
		        {
		            Item.PurchaseNetPrice = StringUtils.StringToDecimal(mRow["PurchaseNetPrice"].ToString());
		        }
		        // Guid columns need both a non-NULL value and non-empty text, because new Guid("")
		        // throws. Text that is not a valid Guid still throws FormatException, and the
		        // method then returns null.
		        if (!mRow.IsNull("PictureId") && !string.IsNullOrEmpty(mRow["PictureId"].ToString()))
		        {
		            Item.PictureId = new Guid(mRow["PictureId"].ToString());
		        }
		        if (!mRow.IsNull("ThumbId") && !string.IsNullOrEmpty(mRow["ThumbId"].ToString()))
		        {
		            Item.ThumbId = new Guid(mRow["ThumbId"].ToString());
		        }
		        if (!mRow.IsNull("Discontinued"))
		        {
		            Item.Discontinued = DbUtil.GetBoolean(mRow["Discontinued"]);
		        }
		        if (!mRow.IsNull("Commission"))
		        {
		            Item.Commission = StringUtils.StringToDecimal(mRow["Commission"].ToString());
		        }
		        // Same guard as PictureId and ThumbId: NULL or empty text leaves SchedulerResource
		        // untouched.
		        if (!mRow.IsNull("SchedulerResource") && !string.IsNullOrEmpty(mRow["SchedulerResource"].ToString()))
		        {
		            Item.SchedulerResource = new Guid(mRow["SchedulerResource"].ToString());
		        }
		        // NcmCode, NcmRegion and MaxQuantityFractionated are parsed with Convert.ToInt32,
		        // so a value beyond the Int32 range throws OverflowException and the method
		        // returns null.
		        if (!mRow.IsNull("NcmCode"))
		        {
		            Item.NcmCode = Convert.ToInt32(mRow["NcmCode"].ToString());
		        }
                if (!mRow.IsNull("NcmRegion"))
		        {
		            Item.NcmRegion = Convert.ToInt32(mRow["NcmRegion"].ToString());
		        }
		        if (!mRow.IsNull("MaxQuantityFractionated"))
		        {
		            Item.MaxQuantityFractionated = Convert.ToInt32(mRow["MaxQuantityFractionated"].ToString());
		        }
		        // Items are added in the order the grouped query returns them; the query has no
		        // ORDER BY, so the order is not fixed.
		        ItemList.Add(Item);
		    }
		    // An empty result set reaches this line and returns an empty list, not null.
		    return ItemList;


        }
		catch (Exception Ex)
		{
		    // Any failure (building the query, the database, parsing) is logged here and turns
		    // into null, so callers must check for null separately from an empty list.
		    RalnoRa.Utils.Log.Write(Ex);  
            return null;
		}

        }

        /// <summary>
        /// Returns the summed payment amounts for documents whose header was created within
        /// [startDate, endDate], inclusive by day. This uses the header's creationdate, not the
        /// line CloseDate the items method uses.
        /// </summary>
        public List<InvoicePaymentDetailsBE> GetAOInvoicePaymentsDetails(DateTime startDate, DateTime endDate)
		{
			try
			{

                // Grouping by invoice number, series, document type, currency and payment type
                // adds up Total, so two cash payments of 10 and 5 on one invoice become a single
                // row with Total 15. Id, CurrencyRate, IsCheckingAccount, ChildGuid and IsChange
                // are not grouped, so each comes from one row of the group. ifnull turns a missing
                // PaymentMechanism into 'OU'. The WHERE tests on dh and the series table drop
                // payments that have no matching header or series.
                string selectQuery =
                 " SELECT ipd.Id, "
                + " ipd.InvoiceNumber, "
                + " ipd.SerieId, "
                + " ipd.DocumentTypeId, "
                + " ipd.CurrencyId, "
                + " ipd.CurrencyRate, "
                + " ipd.PaymentTypeId, "
                + " sum(ipd.Total) as Total, "
                + " ipd.IsCheckingAccount, "
                + " ifnull(ipd.PaymentMechanism,'OU') as PaymentMechanism,  "
                + " ChildGuid, "
                + " IsChange "
                + " FROM InvoicePaymentDetails ipd "
                + " LEFT JOIN documentsheaders AS dh "
                + " ON ipd.InvoiceNumber = dh.Number  "
                + " AND  "
                + " ipd.SerieId = dh.SerieId  "
                + " AND  "
                + " ipd.DocumentTypeId = dh.DocumentTypeId "
                + " left join XConfigDocumentsSeries on XConfigDocumentsSeries.Id = dh.SerieId "
                + " WHERE date( dh.creationdate ) >= date( '<<INIDATE>>' )   "
                + " AND  "
                + " date( dh.creationdate ) <= date( '<<FINALDATE>>'  ) and xconfigdocumentsseries.sourcebilling <> " + (int)DocumentSourceBilling.Aima + " and xconfigdocumentsseries.certificationnumber = " + RalnoRa.Utils.Constant.SoftwareCertificateNumber + " "
                + " GROUP BY ipd.InvoiceNumber,  "
                + " ipd.SerieId,  "
                + " ipd.DocumentTypeId,  "
                + " ipd.CurrencyId,  "
                + " ipd.PaymentTypeId; ";
                // The placeholders are replaced with yyyy-MM-dd text; date() on both sides
                // compares whole days, so time parts do not matter.
                selectQuery = selectQuery.Replace("<<INIDATE>>", startDate.ToString("yyyy-MM-dd"));
                // <<FINALDATE>> must be replaced as well; if it stays in the text, date() receives
                // text that is not a date and the upper bound test fails.
                selectQuery = selectQuery.Replace("<<FINALDATE>>", endDate.ToString("yyyy-MM-dd"));

                // This query runs on _currentDb, not Db.CurrentDatabase as in the items method.
                DataTable dr = _currentDb.GetDataTable(selectQuery);

                List<InvoicePaymentDetailsBE> invoicePaymentsDetails = new List<InvoicePaymentDetailsBE>();

                // A null table is treated as no data: the method falls through and returns the
                // empty list.
                if (dr != null)
				{
					for (int i = 0; i < dr.Rows.Count; i++)
					{
						InvoicePaymentDetailsBE invoicePaymentDetails = new InvoicePaymentDetailsBE();
						var mRow = dr.Rows[i];
						// Id is converted straight from the object, with no NULL guard; a DBNull
						// value throws and the method returns null.
						invoicePaymentDetails.Id = Convert.ToInt32(dr.Rows[i]["Id"]);

						if (!mRow.IsNull("InvoiceNumber"))
						{
							invoicePaymentDetails.InvoiceNumber = Convert.ToInt32(mRow["InvoiceNumber"].ToString());
						}

						if (!mRow.IsNull("SerieId"))
						{
							invoicePaymentDetails.SerieId = Convert.ToInt32(mRow["SerieId"].ToString());
						}

						if (!mRow.IsNull("DocumentTypeId"))
						{
							invoicePaymentDetails.DocumentTypeId = Convert.ToInt32(mRow["DocumentTypeId"].ToString());
						}

						if (!mRow.IsNull("CurrencyId"))
						{
							invoicePaymentDetails.CurrencyId = Convert.ToInt32(mRow["CurrencyId"].ToString());
						}

						// Every optional field below is assigned only when the column is non-NULL,
						// and otherwise keeps InvoicePaymentDetailsBE's default.
						if (!mRow.IsNull("CurrencyRate"))
						{
							invoicePaymentDetails.CurrencyRate = StringUtils.StringToDecimal(mRow["CurrencyRate"].ToString());
						}

						if (!mRow.IsNull("PaymentTypeId"))
						{
							invoicePaymentDetails.PaymentTypeId = Convert.ToInt32(mRow["PaymentTypeId"].ToString());
						}

						// Total is the SQL sum over the group, parsed from its text form.
						if (!mRow.IsNull("Total"))
						{
							invoicePaymentDetails.Total = StringUtils.StringToDecimal(mRow["Total"].ToString());
						}

						if (!mRow.IsNull("IsCheckingAccount"))
						{
							bool result = false;
							// Boolean.TryParse accepts only "True" or "False" (any case,
							// surrounding spaces allowed). Numeric text such as "1" fails to parse
							// and leaves result false.
							Boolean.TryParse(mRow["IsCheckingAccount"].ToString(), out result);
							invoicePaymentDetails.IsCheckingAccount = result;
						}

						if (!mRow.IsNull("PaymentMechanism"))
						{
							invoicePaymentDetails.PaymentMechanism = mRow["PaymentMechanism"].ToString();
						}
						if (!mRow.IsNull("IsChange"))
						{
							// IsChange is parsed by StringUtils.StringToBool, unlike the TryParse
							// used for IsCheckingAccount just above.
							invoicePaymentDetails.IsChange = StringUtils.StringToBool(mRow["IsChange"].ToString());
						}

						if (!mRow.IsNull("ChildGuid"))
						{
							// An empty ChildGuid string is mapped to Guid.Empty explicitly,
							// because new Guid("") would throw.
							if (string.IsNullOrEmpty(mRow["ChildGuid"].ToString()))
							{
								invoicePaymentDetails.ChildGuid = Guid.Empty;
							}
							else {
							    // Text that is not a valid Guid throws FormatException here, which
							    // ends the whole call with null.
							    invoicePaymentDetails.ChildGuid = new Guid(mRow["ChildGuid"].ToString());
							}
						}

						invoicePaymentsDetails.Add(invoicePaymentDetails);
					}
				    // Returns the filled list, which is empty if the query matched no rows.
				    return invoicePaymentsDetails;
				}

				// Reached only when the table is null, and returns the still empty list.
				return invoicePaymentsDetails;
			}
			catch (Exception ex)
			{
				// As in the items method, errors are logged and reported to the caller only as a
				// null result.
				RalnoRa.Utils.Log.Write(ex);
                return null;  
            }


        }
    }
}
