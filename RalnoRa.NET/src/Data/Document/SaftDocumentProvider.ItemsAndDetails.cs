/*
 * Reads catalogue items, grouped invoice payments and item serial numbers for a date range and a
 * set of certification numbers, and also runs one bulk repair of negative discount totals. Each
 * reader builds its SQL text by concatenation and placeholder replacement, loads the whole result
 * into a DataTable, and copies each row field by field onto an entity, using defaults for NULL
 * columns. The two range readers catch every exception, log it and return null, so a caller can
 * tell a failure (null) from a query with no matches (an empty list). The serial-number reader has
 * no catch, so its exceptions reach the caller. Item reading and the repair go through
 * Db.CurrentDatabase, while payments and serial numbers go through the _currentDb field.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using RalnoRa.Entities;
using RalnoRa.License;
using RalnoRa.Utils;

namespace RalnoRa.Data.Document
{
    public partial class SaftDocumentProvider
    {
        /// <summary>
        /// Returns one ItemBE per distinct item that appears on at least one body line closed
        /// within the date range, in a series matching the certification numbers and of an accepted
        /// document type. Returns null if anything fails, including a single row whose column text
        /// does not convert.
        /// </summary>
        public List<ItemBE> GetAllItemsSaft(DateTime startDate, DateTime endDate, string certificationNumber, SaftPTVersion saftVersion, List<string> certificationNumbers)
        {
	        try
	        {
		        // The derived table unions the four body tables. UNION ALL keeps every line, so an
		        // item sold on many lines joins many times, and the closing GROUP BY items.KeyId
		        // collapses that back to one row per item. Both bounds are formatted as dates only
		        // and compared with date(CloseDate), so the range is inclusive by calendar day and
		        // any time of day in the arguments is dropped. Although the type and series tables
		        // are LEFT JOINed, the WHERE clause tests their columns, so lines without a
		        // matching series or type row are filtered out. For Version_1_04 three more
		        // invoice types are added inside the OR group; the closing parenthesis is appended
		        // in both cases, so the group stays balanced.
		        var sql =
			        " SELECT Items.*" +
			        "    FROM Items " +
			        "         INNER JOIN (" +
			        "       SELECT ItemKeyId, DocumentTypeId, SerieId " +
			        "        FROM documentsbodys" +
			        "       WHERE ( date( CloseDate ) >= '" + startDate.ToString("yyyy-MM-dd") + "' )" +
			        "               AND " +
			        "             ( date( CloseDate ) <= '" + endDate.ToString("yyyy-MM-dd") + "' ) " +

			        "       UNION ALL" +

			        "      SELECT ItemKeyId, DocumentTypeId, SerieId " +
			        "        FROM docbodysmanual" +
			        "       WHERE ( date( CloseDate ) >= '" + startDate.ToString("yyyy-MM-dd") + "' )" +
			        "               AND " +
			        "             ( date( CloseDate ) <= '" + endDate.ToString("yyyy-MM-dd") + "' ) " +

			        "       UNION ALL" +

			        "      SELECT ItemKeyId, DocumentTypeId, SerieId " +
			        "        FROM docbodyscanceled" +
			        "       WHERE ( date( CloseDate ) >= '" + startDate.ToString("yyyy-MM-dd") + "' )" +
			        "               AND " +
			        "             ( date( CloseDate ) <= '" + endDate.ToString("yyyy-MM-dd") + "' ) " +

			        "       UNION ALL" +

			        "      SELECT ItemKeyId, DocumentTypeId, SerieId " +
			        "        FROM documentsBodysSub" +
			        "       WHERE ( date( CloseDate ) >= '" + startDate.ToString("yyyy-MM-dd") + "' )" +
			        "               AND " +
			        "             ( date( CloseDate ) <= '" + endDate.ToString("yyyy-MM-dd") + "' ) " +
			        "    )" +
			        "   AS BodySelect" +

			        "         ON BodySelect.ItemKeyId = items.KeyId" +

			        "         LEFT JOIN xconfigdocumentstypes" +
			        "                ON xconfigdocumentstypes.id = BodySelect.DocumentTypeId" +

			        "         LEFT JOIN xconfigdocumentsseries" +
			        "                ON xconfigdocumentsseries.id = BodySelect.SerieId" +

			        "   WHERE " +
			        " <<CERTIFICATIONNUMBER>>" +
			        "             AND (xconfigdocumentstypes.InvoiceType = 'FT' " +
			        "              OR xconfigdocumentstypes.InvoiceType = 'VD' " +
			        "              OR xconfigdocumentstypes.InvoiceType = 'NC' " +
			        "              OR xconfigdocumentstypes.InvoiceType = 'ND' " +
			        "              OR xconfigdocumentstypes.InvoiceType = 'FS' " +
			        "              OR xconfigdocumentstypes.InvoiceType = 'FR' " +
			        "              OR xconfigdocumentstypes.InvoiceType = 'CM' " +
			        "              OR xconfigdocumentstypes.InvoiceType = 'DC' " +
			        "              OR xconfigdocumentstypes.InvoiceType = 'FC' " +
			        "             OR xconfigdocumentstypes.InvoiceType = 'GR' " +
			        "             OR xconfigdocumentstypes.InvoiceType = 'GT' " +
			        " \t\t\t OR xconfigdocumentstypes.InvoiceType = 'GA' " +
			        " \t\t\t OR xconfigdocumentstypes.InvoiceType = 'GC' " +
			        " \t\t\t OR xconfigdocumentstypes.InvoiceType = 'GD' " +
			        " \t\t\t OR xconfigdocumentstypes.InvoiceType = 'GAF' " +
			        " \t\t\t OR xconfigdocumentstypes.InvoiceType = 'GDF' " +
			        " \t\t\t OR xconfigdocumentstypes.InvoiceType = 'NGT' " +
			        "" + (saftVersion == SaftPTVersion.Version_1_04 ? " OR xconfigdocumentstypes.invoicetype = 'NE' OR xconfigdocumentstypes.invoicetype = 'ORC' OR xconfigdocumentstypes.invoicetype = 'FPF' " : "") + ")" +
			        "    GROUP BY items.KeyId; ";

		        // Fills the placeholder that sits directly after WHERE, so the text it inserts
		        // must not start with AND. One number becomes an equality test and more become an
		        // IN list. The strings are inserted without quotes, so each must already read as a
		        // valid SQL value. An empty list takes the else branch and yields "IN ()". In both
		        // forms, series whose sourcebilling is 4 are excluded.
		        if (certificationNumbers.Count == 1)
		        {
			        sql = sql.Replace("<<CERTIFICATIONNUMBER>>", string.Format("xconfigdocumentsseries.CertificationNumber = {0} AND xconfigdocumentsseries.sourcebilling <> {1}", certificationNumbers[0], 4));
		        }
		        else
		        {
			        sql = sql.Replace("<<CERTIFICATIONNUMBER>>", string.Format("xconfigdocumentsseries.CertificationNumber IN ({0}) AND xconfigdocumentsseries.sourcebilling <> {1}", string.Join(",", certificationNumbers), 4));
		        }

		        // The whole result is loaded into memory before mapping starts.
		        var results = Db.CurrentDatabase.GetDataTable(sql);
		        var itemList = new List<ItemBE>();

		        for (var i = 0; i < results.Rows.Count; i++)
		        {
			        var row = results.Rows[i];
			        var item = new ItemBE();

			        // Id has no NULL check: a NULL Id becomes "" and makes Convert.ToInt32 throw,
			        // so the catch returns null for the entire call.
			        item.Id = Convert.ToInt32(results.Rows[i]["Id"].ToString());


			        // Each column is read as text and then converted. Text columns fall back to ""
			        // and numeric columns to 0 when NULL. Integer columns go through
			        // Convert.ToInt32 on the string, so a stored value whose text is not a plain
			        // integer, such as "2.5", throws and ends the whole read with null.
			        if (!row.IsNull("KeyId")) { item.KeyId = row["KeyId"].ToString(); } else { item.KeyId = ""; }
			        if (!row.IsNull("GroupId")) { item.GroupId = Convert.ToInt32(row["GroupId"].ToString()); } else { item.GroupId = 0; }
			        if (!row.IsNull("Description")) { item.Description = row["Description"].ToString(); } else { item.Description = ""; }
			        if (!row.IsNull("ShortName1")) { item.ShortName1 = row["ShortName1"].ToString(); } else { item.ShortName1 = ""; }
			        if (!row.IsNull("ShortName2")) { item.ShortName2 = row["ShortName2"].ToString(); } else { item.ShortName2 = ""; }
			        if (!row.IsNull("ShortName3")) { item.ShortName3 = row["ShortName3"].ToString(); } else { item.ShortName3 = ""; }
			        if (!row.IsNull("ShortName4")) { item.ShortName4 = row["ShortName4"].ToString(); } else { item.ShortName4 = ""; }
			        if (!row.IsNull("ShortName5")) { item.ShortName5 = row["ShortName5"].ToString(); } else { item.ShortName5 = ""; }
			        if (!row.IsNull("Barcode")) { item.Barcode = row["Barcode"].ToString(); } else { item.Barcode = ""; }
			        if (!row.IsNull("RetailPrice1")) { item.RetailPrice1 = row["RetailPrice1"].ToString().StringToDecimal(); } else { item.RetailPrice1 = 0; }
			        if (!row.IsNull("RetailPrice2")) { item.RetailPrice2 = row["RetailPrice2"].ToString().StringToDecimal(); } else { item.RetailPrice2 = 0; }
			        if (!row.IsNull("RetailPrice3")) { item.RetailPrice3 = row["RetailPrice3"].ToString().StringToDecimal(); } else { item.RetailPrice3 = 0; }
			        if (!row.IsNull("RetailPrice4")) { item.RetailPrice4 = row["RetailPrice4"].ToString().StringToDecimal(); } else { item.RetailPrice4 = 0; }
			        if (!row.IsNull("RetailPrice5")) { item.RetailPrice5 = row["RetailPrice5"].ToString().StringToDecimal(); } else { item.RetailPrice5 = 0; }
			        if (!row.IsNull("Tax1")) { item.Tax1 = Convert.ToInt32(row["Tax1"].ToString()); } else { item.Tax1 = 0; }
			        if (!row.IsNull("Tax2")) { item.Tax2 = Convert.ToInt32(row["Tax2"].ToString()); } else { item.Tax2 = 0; }
			        if (!row.IsNull("Tax3")) { item.Tax3 = Convert.ToInt32(row["Tax3"].ToString()); } else { item.Tax3 = 0; }
			        if (!row.IsNull("Tax4")) { item.Tax4 = Convert.ToInt32(row["Tax4"].ToString()); } else { item.Tax4 = 0; }
			        if (!row.IsNull("Tax5")) { item.Tax5 = Convert.ToInt32(row["Tax5"].ToString()); } else { item.Tax5 = 0; }
			        if (!row.IsNull("ItemType")) { item.ItemType = Convert.ToInt32(row["ItemType"].ToString()); } else { item.ItemType = 0; }
			        if (!row.IsNull("UnitOfSale")) { item.UnitOfSale = Convert.ToInt32(row["UnitOfSale"].ToString()); } else { item.UnitOfSale = 0; }
			        if (!row.IsNull("CurrentStock")) { item.CurrentStock = row["CurrentStock"].ToString().StringToDecimal(); } else { item.CurrentStock = 0; }
			        if (!row.IsNull("WarningStock")) { item.WarningStock = row["WarningStock"].ToString().StringToDecimal(); } else { item.WarningStock = 0; }
			        if (!row.IsNull("ReplacementItem")) { item.ReplacementItem = row["ReplacementItem"].ToString(); } else { item.ReplacementItem = ""; }
			        if (!row.IsNull("ProductionWarehouse")) { item.ProductionWarehouse = Convert.ToInt32(row["ProductionWarehouse"].ToString()); } else { item.ProductionWarehouse = 0; }
			        if (!row.IsNull("SaleComission")) { item.SaleComission = row["SaleComission"].ToString().StringToDecimal(); } else { item.SaleComission = 0; }
			        if (!row.IsNull("MaxDiscount")) { item.MaxDiscount = row["MaxDiscount"].ToString().StringToDecimal(); } else { item.MaxDiscount = 0; }
			        if (!row.IsNull("OrdersPrintingOrder")) { item.OrdersPrintingOrder = Convert.ToInt32(row["OrdersPrintingOrder"].ToString()); } else { item.OrdersPrintingOrder = 0; }
			        if (!row.IsNull("DocumentsPrintingOrder")) { item.DocumentsPrintingOrder = Convert.ToInt32(row["DocumentsPrintingOrder"].ToString()); } else { item.DocumentsPrintingOrder = 0; }
			        // Flag columns have no else branch. A NULL here leaves whatever value ItemBE
			        // gives the property by default, unlike the fields above, which are set
			        // explicitly.
			        if (!row.IsNull("Printer1")) { item.Printer1 = row["Printer1"].GetBoolean(); }
			        if (!row.IsNull("Printer2")) { item.Printer2 = row["Printer2"].GetBoolean(); }
			        if (!row.IsNull("Printer3")) { item.Printer3 = row["Printer3"].GetBoolean(); }
			        if (!row.IsNull("Printer4")) { item.Printer4 = row["Printer4"].GetBoolean(); }
			        if (!row.IsNull("Printer5")) { item.Printer5 = row["Printer5"].GetBoolean(); }
			        if (!row.IsNull("Printer6")) { item.Printer6 = row["Printer6"].GetBoolean(); }
			        if (!row.IsNull("Printer7")) { item.Printer7 = row["Printer7"].GetBoolean(); }
			        if (!row.IsNull("Printer8")) { item.Printer8 = row["Printer8"].GetBoolean(); }
			        if (!row.IsNull("Printer9")) { item.Printer9 = row["Printer9"].GetBoolean(); }
			        if (!row.IsNull("Printer10")) { item.Printer10 = row["Printer10"].GetBoolean(); }
			        if (!row.IsNull("Printer11")) { item.Printer11 = row["Printer11"].GetBoolean(); }
			        if (!row.IsNull("Printer12")) { item.Printer12 = row["Printer12"].GetBoolean(); }
			        if (!row.IsNull("Printer13")) { item.Printer13 = row["Printer13"].GetBoolean(); }
			        if (!row.IsNull("Printer14")) { item.Printer14 = row["Printer14"].GetBoolean(); }
			        if (!row.IsNull("Printer15")) { item.Printer15 = row["Printer15"].GetBoolean(); }
			        if (!row.IsNull("Printer16")) { item.Printer16 = row["Printer16"].GetBoolean(); }
			        if (!row.IsNull("Printer17")) { item.Printer17 = row["Printer17"].GetBoolean(); }
			        if (!row.IsNull("Printer18")) { item.Printer18 = row["Printer18"].GetBoolean(); }
			        if (!row.IsNull("Printer19")) { item.Printer19 = row["Printer19"].GetBoolean(); }
			        if (!row.IsNull("Printer20")) { item.Printer20 = row["Printer20"].GetBoolean(); }
			        if (!row.IsNull("Remote1")) { item.Remote1 = Convert.ToInt32(row["Remote1"].ToString()); } else { item.Remote1 = 0; }
			        if (!row.IsNull("Remote2")) { item.Remote2 = Convert.ToInt32(row["Remote2"].ToString()); } else { item.Remote2 = 0; }
			        if (!row.IsNull("Remote3")) { item.Remote3 = Convert.ToInt32(row["Remote3"].ToString()); } else { item.Remote3 = 0; }
			        if (!row.IsNull("Remote4")) { item.Remote4 = Convert.ToInt32(row["Remote4"].ToString()); } else { item.Remote4 = 0; }
			        if (!row.IsNull("Remote5")) { item.Remote5 = Convert.ToInt32(row["Remote5"].ToString()); } else { item.Remote5 = 0; }
			        if (!row.IsNull("StockControl")) { item.StockControl = row["StockControl"].GetBoolean(); }
			        // The column name and the property name differ here. Keep both in mind when
			        // renaming either one.
			        if (!row.IsNull("ReplacementReports")) { item.ReplacementReportsIncluded = row["ReplacementReports"].GetBoolean(); }
			        if (!row.IsNull("Calories")) { item.Calories = row["Calories"].ToString().StringToDecimal(); } else { item.Calories = 0; }
			        if (!row.IsNull("Proteins")) { item.Proteins = row["Proteins"].ToString().StringToDecimal(); } else { item.Proteins = 0; }
			        if (!row.IsNull("Fats")) { item.Fats = row["Fats"].ToString().StringToDecimal(); } else { item.Fats = 0; }
			        if (!row.IsNull("CarbonHydrates")) { item.CarbonHydrates = row["CarbonHydrates"].ToString().StringToDecimal(); } else { item.CarbonHydrates = 0; }
			        if (!row.IsNull("Image")) { item.Image = row["Image"].ToString(); } else { item.Image = ""; }
			        if (!row.IsNull("Video")) { item.Video = row["Video"].ToString(); } else { item.Video = ""; }
			        if (!row.IsNull("ExtraDescription")) { item.ExtraDescription = row["ExtraDescription"].ToString(); } else { item.ExtraDescription = ""; }
			        if (!row.IsNull("RequiresQuantity")) { item.RequiresQuantity = row["RequiresQuantity"].GetBoolean(); }
			        if (!row.IsNull("QuantityFromBalance")) { item.QuantityFromBalance = row["QuantityFromBalance"].GetBoolean(); }
			        if (!row.IsNull("BarcodeType")) { item.BarcodeType = Convert.ToInt32(row["BarcodeType"].ToString()); } else { item.BarcodeType = 0; }
			        if (!row.IsNull("ServiceTxAuto")) { item.ServiceTxAuto = row["ServiceTxAuto"].GetBoolean(); }
			        if (!row.IsNull("GroupOnOrders")) { item.GroupOnOrders = row["GroupOnOrders"].GetBoolean(); }
			        if (!row.IsNull("PurchasePrice")) { item.PurchasePrice = row["PurchasePrice"].ToString().StringToDecimal(); } else { item.PurchasePrice = 0; }
			        if (!row.IsNull("LocalPrinting")) { item.LocalPrinting = row["LocalPrinting"].GetBoolean(); }
			        if (!row.IsNull("GroupOnKitchen")) { item.GroupOnKitchen = row["GroupOnKitchen"].GetBoolean(); }
			        if (!row.IsNull("AskingPrice")) { item.AskingPrice = row["AskingPrice"].GetBoolean(); }
			        if (!row.IsNull("NotMinConsumption")) { item.NotMinConsumption = row["NotMinConsumption"].GetBoolean(); }
			        if (!row.IsNull("GroupOnAccount")) { item.GroupOnAccount = row["GroupOnAccount"].GetBoolean(); }
			        if (!row.IsNull("KerbWeight")) { item.KerbWeight = row["KerbWeight"].ToString().StringToDecimal(); } else { item.KerbWeight = 0; }
			        if (!row.IsNull("FollowItem")) { item.FollowItem = row["FollowItem"].GetBoolean(); }

			        // Net prices, like the flags, keep the ItemBE default when the column is NULL.
			        if (!row.IsNull("NetPrice1")) { item.NetPrice1 = row["NetPrice1"].ToString().StringToDecimal(); }
			        if (!row.IsNull("NetPrice2")) { item.NetPrice2 = row["NetPrice2"].ToString().StringToDecimal(); }
			        if (!row.IsNull("NetPrice3")) { item.NetPrice3 = row["NetPrice3"].ToString().StringToDecimal(); }
			        if (!row.IsNull("NetPrice4")) { item.NetPrice4 = row["NetPrice4"].ToString().StringToDecimal(); }
			        if (!row.IsNull("NetPrice5")) { item.NetPrice5 = row["NetPrice5"].ToString().StringToDecimal(); }
			        if (!row.IsNull("PurchaseNetPrice")) { item.PurchaseNetPrice = row["PurchaseNetPrice"].ToString().StringToDecimal(); }

			        // A Guid is built only when the column is non-NULL and its text is non-empty.
			        // Text that is present but not in a Guid format throws FormatException, which
			        // aborts the whole read.
			        if (!row.IsNull("PictureId") && !string.IsNullOrEmpty(row["PictureId"].ToString())) { item.PictureId = new Guid(row["PictureId"].ToString()); }
			        if (!row.IsNull("ThumbId") && !string.IsNullOrEmpty(row["ThumbId"].ToString())) { item.ThumbId = new Guid(row["ThumbId"].ToString()); }

			        if (!row.IsNull("Discontinued")) { item.Discontinued = row["Discontinued"].GetBoolean(); }
			        if (!row.IsNull("Commission")) { item.Commission = row["Commission"].ToString().StringToDecimal(); }
			        // Follows the same rule as the picture and thumb ids: NULL or empty text
			        // leaves the property unset.
			        if (!row.IsNull("SchedulerResource") && !string.IsNullOrEmpty(row["SchedulerResource"].ToString())) { item.SchedulerResource = new Guid(row["SchedulerResource"].ToString()); }

			        if (!row.IsNull("NcmCode")) { item.NcmCode = Convert.ToInt32(row["NcmCode"].ToString()); }
			        if (!row.IsNull("NcmRegion")) { item.NcmRegion = Convert.ToInt32(row["NcmRegion"].ToString()); }

			        // This integer column, like the two Ncm columns above, is left at the ItemBE
			        // default when NULL.
			        if (!row.IsNull("MaxQuantityFractionated"))
			        {
				        item.MaxQuantityFractionated = Convert.ToInt32(row["MaxQuantityFractionated"].ToString());
			        }			        
					// One entry is added per grouped row, so the list holds each KeyId once, in
					// the order the database returns the groups.
					itemList.Add(item);
		        }

		        return itemList;
			}
	        catch(Exception ex)
	        {
				// Logs the exception and discards any items mapped so far. Callers receive null
				// rather than a partial list.
				RalnoRa.Utils.Log.Write(ex);
		        return null;
	        }
        }


        /// <summary>
        /// Returns invoice payment rows summed per invoice number, series, document type, currency
        /// and payment type, for documents whose header creation date falls within the range.
        /// Returns an empty list when nothing matches and null on any exception.
        /// </summary>
        public List<InvoicePaymentDetailsBE> GetInvoicePaymentsDetails(DateTime startDate, DateTime endDate, List<string> certificationNumbers)
        {
 
			try
			{
				// Here the range filters on the header's creationdate, not on a body CloseDate as
				// the item query does. The WHERE clause tests dh and the series columns, so
				// payments without a matching header or series are dropped despite the LEFT JOINs.
				// Total is summed per group: two rows of 10 and 5 for the same invoice, series,
				// type, currency and payment type come back as one row with Total 15. The other
				// selected columns are not grouped or aggregated, so each takes its value from one
				// of the grouped rows. A NULL PaymentMechanism comes back as 'OU'.
				var sql = " SELECT ipd.Id, " +
						" ipd.InvoiceNumber, " +
						" ipd.SerieId, " +
						" ipd.DocumentTypeId, " +
						" ipd.CurrencyId, " +
						" ipd.CurrencyRate, " +
						" ipd.PaymentTypeId, " +
						" sum(ipd.Total) as Total, " +
						" ipd.IsCheckingAccount, " +
						" ifnull(ipd.PaymentMechanism,'OU') as PaymentMechanism,  " +
						" ChildGuid, " +
						" IsChange " +
						" FROM InvoicePaymentDetails ipd " +
						" LEFT JOIN documentsheaders AS dh " +
						" ON ipd.InvoiceNumber = dh.Number  " +
						"  AND " +
						"  ipd.SerieId = dh.SerieId  " +
						"  AND " +
						"  ipd.DocumentTypeId = dh.DocumentTypeId " +
						" left join XConfigPaymentTypes as xpt on xpt.id = ipd.PaymentTypeId " +
						" left join XConfigDocumentsSeries on XConfigDocumentsSeries.Id = dh.SerieId " +
						" WHERE date( dh.creationdate ) >= date( '<<INIDATE>>' )   " +
						"  AND " +
						"  date( dh.creationdate ) <= date( '<<FINALDATE>>'  ) and xconfigdocumentsseries.sourcebilling <> " + 4.ToString() + " <<CERTIFICATIONNUMBER>> " +
						" GROUP BY ipd.InvoiceNumber, " +
						" ipd.SerieId, " +
						" ipd.DocumentTypeId, " +
						" ipd.CurrencyId, " +
						" ipd.PaymentTypeId; ";

				// Both dates are substituted as yyyy-MM-dd and wrapped in date(), so the range is
				// inclusive by whole day.
				sql = sql.Replace("<<INIDATE>>", startDate.ToString("yyyy-MM-dd"));
				sql = sql.Replace("<<FINALDATE>>", endDate.ToString("yyyy-MM-dd"));

				// Unlike the item query, this placeholder follows an existing condition, so the
				// inserted text starts with "and". Numbers are inserted unquoted. An empty list
				// produces "IN ()".
				if (certificationNumbers.Count == 1)
				{
					sql = sql.Replace("<<CERTIFICATIONNUMBER>>", " and xconfigdocumentsseries.CertificationNumber = " + certificationNumbers[0]);
				}
				else
				{
					sql = sql.Replace("<<CERTIFICATIONNUMBER>>", " and xconfigdocumentsseries.CertificationNumber IN (" + String.Join(",", certificationNumbers) + ")");
				}

				// A null table and a table with no rows both lead to an empty list. Only an
				// exception produces null.
				var results = _currentDb.GetDataTable(sql);
				var paymentsList = new List<InvoicePaymentDetailsBE>();

				if (results != null)
				{
					for (int i = 0; i < results.Rows.Count; i++)
					{
						var payment = new InvoicePaymentDetailsBE();
						var row = results.Rows[i];

						// Id is converted from the object without a NULL check, so a NULL Id would
						// throw and make the method return null.
						payment.Id = Convert.ToInt32(results.Rows[i]["Id"]);

						if (!row.IsNull("InvoiceNumber"))
						{
							payment.InvoiceNumber = Convert.ToInt32(row["InvoiceNumber"].ToString());
						} 


						if (!row.IsNull("SerieId")) 
						{
							payment.SerieId = Convert.ToInt32(row["SerieId"].ToString());
						} 


						if (!row.IsNull("DocumentTypeId"))
						{
							payment.DocumentTypeId = Convert.ToInt32(row["DocumentTypeId"].ToString());						
						} 


						if (!row.IsNull("CurrencyId"))
						{
							payment.CurrencyId = Convert.ToInt32(row["CurrencyId"].ToString());
						} 
						

						// The rate is read as text and converted to decimal with the same helper
						// used for prices elsewhere in this file.
						if (!row.IsNull("CurrencyRate"))
						{ 
							payment.CurrencyRate = row["CurrencyRate"].ToString().StringToDecimal();  
						} 
						

						if (!row.IsNull("PaymentTypeId"))
						{ 
							payment.PaymentTypeId = Convert.ToInt32(row["PaymentTypeId"].ToString());
						} 
						

						// Total is the summed value from the query, not the amount of any single
						// payment row.
						if (!row.IsNull("Total"))
						{
							payment.Total = row["Total"].ToString().StringToDecimal();  
						} 


						// bool.TryParse accepts only "True" or "False" in any letter case. A
						// column stored as 1 or 0 gives the text "1" or "0", which fails to parse,
						// so the flag stays false.
						if (!row.IsNull("IsCheckingAccount"))
						{
						
							bool isChecking = false;								

							bool.TryParse(row["IsCheckingAccount"].ToString(), out isChecking);

							payment.IsCheckingAccount = isChecking;

						}


						if (!row.IsNull("PaymentMechanism")) { payment.PaymentMechanism = row["PaymentMechanism"].ToString(); }
						// IsChange goes through StringToBool rather than bool.TryParse, so the two
						// flags may accept different stored forms.
						if (!row.IsNull("IsChange")) { payment.IsChange = row["IsChange"].ToString().StringToBool(); }
						// Empty text is mapped explicitly to Guid.Empty, while NULL leaves the
						// ItemBE default. Non-empty text that is not a Guid throws and ends the
						// call with null.
						if (!row.IsNull("ChildGuid")) { 
							if (string.IsNullOrEmpty(row["ChildGuid"].ToString()))
								payment.ChildGuid = Guid.Empty;
							else
								payment.ChildGuid = new Guid(row["ChildGuid"].ToString()); 
						}

						paymentsList.Add(payment);

					}

					return paymentsList;

				}
				else
				{
					return paymentsList;
				}
					

			}
			catch (Exception ex)
			{
				RalnoRa.Utils.Log.Write(ex);
				return null;
			}
			
        }


        /// <summary>
        /// Groups the serial numbers linked to each body line, keyed by the detail guid. A null or
        /// empty bodyGuids returns an empty dictionary without querying. Exceptions are not caught
        /// here and reach the caller.
        /// </summary>
        public Dictionary<Guid, List<ItemSerialNumber>> GetAllItemSerialNumbersForDetails(System.Collections.ArrayList bodyGuids)
        {
            var retList = new Dictionary<Guid, List<ItemSerialNumber>>();
            if (bodyGuids != null && bodyGuids.Count > 0)
            {
                // ToArray(typeof(string)) throws InvalidCastException if any element is not a
                // string. The elements are joined with commas and placed in the IN list exactly as
                // given, with no quotes added, so each one must already be in the form the SQL
                // comparison needs.
                var joinedGuids = string.Join(",", (string[])bodyGuids.ToArray(typeof(string)));
                
                var sql = 
                    @"select DetailGuid, itemserialnumber.* from itemserialnumberdetail
                            inner join itemserialnumber on itemserialnumber.Guid = itemserialnumberdetail.SerialNumberGuid
                            where itemserialnumberdetail.detailguid in ({0})";

                sql = string.Format(sql, joinedGuids);

                var results = _currentDb.GetDataTable(sql);

                if (results != null)
                {
                    // A single provider on the same database handle converts every row. A row for
                    // which it returns null is skipped rather than added.
                    var provider = new ItemSerialNumberProvider(_currentDb);

                    for (int i = 0; i < results.Rows.Count; i++)
                    {
                        // Rows with a NULL DetailGuid cannot be keyed and are ignored.
                        if (!results.Rows[i].IsNull("DetailGuid"))
                        {
                            var currItemSerialNumber = provider.GetItemSerialNumber(results.Rows[i]);
                            if (currItemSerialNumber != null)
                            {
                                // The first row seen for a detail guid creates its list, and later
                                // rows append to it. For example, three rows sharing one
                                // DetailGuid yield one key holding three serial numbers, in row
                                // order. Text that is not a Guid makes Guid.Parse throw.
                                Guid detailGuid = Guid.Parse(results.Rows[i]["DetailGuid"].ToString());
                                if (!retList.ContainsKey(detailGuid))
                                {
                                    retList.Add(detailGuid, new List<ItemSerialNumber>());
                                }
                                retList[detailGuid].Add(currItemSerialNumber);
                            }
                        }
                    }
                }

            }
            return retList;
        }


        /// <summary>
        /// Sends four updates in one command. They reset negative totaldiscounts to 0 in the header
        /// and body tables and in their Sub counterparts, and body rows also get
        /// headerdiscountamount set to 0. Only rows with a negative total are touched, so a second
        /// run changes nothing. The manual and canceled body tables read by the item query are not
        /// updated here.
        /// </summary>
        public void SolveCommonIssues()
        {
            Db.CurrentDatabase.ExecuteCommand("\r\n" +
                "                    update documentsheaders set totaldiscounts = 0 where totaldiscounts < 0;\r\n" +
                "                    update documentsbodys set totaldiscounts = 0, headerdiscountamount = 0 where totaldiscounts < 0;\r\n" +
                "                    update documentsheaderssub set totaldiscounts = 0 where totaldiscounts < 0;\r\n" +
                "                    update documentsbodyssub set totaldiscounts = 0, headerdiscountamount = 0 where totaldiscounts < 0;\r\n" +
                "            ");
        }

    }
}
