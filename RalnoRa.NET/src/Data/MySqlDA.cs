/*
 * Writes document body records to a MySQL table whose name the caller supplies. Two methods
 * overwrite every column of a row, matched either by id or by Guid. Two others delete rows, either
 * one row by Id or all rows whose ParentGuid equals a given body's Guid. Each method first passes
 * the table name through ValidateBodyTableName, because that name is pasted into the SQL text
 * rather than bound. It then builds MySqlParameter values from the DocumentBodyBE and hands the
 * SQL and parameters to ExecuteCommand, returning its integer result. Any exception raised while
 * binding or executing is written with RalnoRa.Utils.Log.Write and thrown again to the caller.
 */
using System; 
using System.Data; 
using System.Linq;
using System.Data.SqlClient;
using MySqlConnector;
using System.Text.RegularExpressions;
using Dapper;
using RalnoRa.Entities;
namespace RalnoRa.Data
{
    public partial class MySqlDA : ISqlDA
    {
        /// <summary>
        /// Accepts a table name only if every character is a letter, digit, underscore, dot, dollar
        /// sign or backtick. Names like sales.DocBody or `doc_body` pass, while Doc Body (with a
        /// space), or a name holding a semicolon or quote, throws ArgumentException for dataTable.
        /// A null or empty name is not checked and comes back unchanged. The name is returned as
        /// given, not quoted or trimmed, so callers can call this inline while building the
        /// statement.
        /// </summary>
        private static string ValidateBodyTableName(string dataTable)
        {
            // The pattern is anchored with ^ and $ and uses +, so one bad character anywhere
            // rejects the whole name. Without the IsNullOrEmpty guard, an empty string would fail
            // the + and throw, and Regex.IsMatch would throw ArgumentNullException on null.
            if (!string.IsNullOrEmpty(dataTable) && !Regex.IsMatch(dataTable, @"^[A-Za-z0-9_.$`]+$"))
                throw new ArgumentException("Invalid table name.", "dataTable");
            return dataTable;
        }

        /// <summary>
        /// A body document is updated based on its id.
        /// </summary>
        public int DocumentBodyUpdate(RalnoRa.Entities.DocumentBodyBE documentBody, string dataTable)
        {
			// One slot per placeholder: 73 SET columns plus @p_id in the WHERE clause. Every slot
			// is filled by a fixed index below, so adding a column means growing this size and
			// adding an assignment at the next index. An array that is too small throws
			// IndexOutOfRangeException during binding, which the catch then logs.
			MySqlParameter[] parameters = new MySqlParameter[74];
			// The table name is concatenated because SQL parameters carry only values, not
			// identifiers. The validation call sits outside the try, so an ArgumentException for a
			// bad name reaches the caller without being logged. The SET list is built in groups:
			// each group ends without a comma, the next opens with ", ", and the last item
			// (Measure3) has none before Where. A new column must follow that pattern or the
			// statement is malformed. Every listed column is written from the entity, so a
			// property left unset on documentBody overwrites the stored value with whatever it
			// holds.
			string comm = "Update " + ValidateBodyTableName(dataTable) + "    " +
			 
					"Set " +
						"Session = @p_session, " + 
						"Shift = @p_shift, " + 
						"SaleZoneAreaObjectId = @p_saleZoneAreaObjectId " +
					"" +
						"" + 
						", " + 
						"SerieId = @p_serieId, " + 
						"Number = @p_number, " + 
						"SessionDate = @p_sessionDate, " + 
						"CreationUserId = @p_creationUserId, " + 
						"CreationDate = @p_creationDate " +
					"" +
						"" + 
						", " + 
						"CloseUserId = @p_closeUserId, " + 
						"CloseDate = @p_closeDate, " + 
						"SortNumber = @p_sortNumber, " + 
						"SortLevel = @p_sortLevel, " + 
						"EntityKeyId = @p_entityKeyId " +
					"" +
						"" + 
						", " + 
						"ItemKeyId = @p_itemKeyId, " + 
						"ItemGroupId = @p_itemGroupId, " + 
						"ItemDescription = @p_itemDescription, " + 
						"ItemType = @p_itemType " +
					"" +
						"" + 
						", " + 
						"Quantity = @p_quantity, " + 
						"RetailPrice = @p_retailPrice, " + 
						"TaxId = @p_taxId, " + 
						"TaxValue = @p_taxValue, " + 
						"Discount = @p_discount " +
					"" +
						"" + 
						", " + 
						"DiscountValue = @p_discountValue, " + 
						"TotalIncome = @p_totalIncome, " + 
						"TotalTaxes = @p_totalTaxes, " + 
						"TotalDiscounts = @p_totalDiscounts " +
					"" +
						"" + 
						", " + 
						"Total = @p_total, " + 
						"PaymentType = @p_paymentType, " + 
						"Deleted = @p_deleted, " + 
						"DeletedDate = @p_deletedDate, " + 
						"OrderNumber = @p_orderNumber " +
					"" +
						"" + 
						", " + 
						"Terminal = @p_terminal " + 
						"" +
						"" +
						"" +
						", " +
						"NumDocCX = @p_numDocCX, " + 
						"Bar = @p_bar " + 
						"" +
						"" +
						", " +
						"DocumentTypeId = @p_documentTypeId, " + 
						"IdShop = @p_idShop " + 
					"		" +
						"" + 
						", " + 
						"ReasonsCancellation = @p_reasonsCancellation, " + 
						"Observation = @p_observation, " + 
						"IsOffer = @p_isOffer, " + 
						"SortKey = @p_sortKey " +
					" " + 
						", " + 
						"HoldingTaxValue = @p_holdingTaxValue, " + 
						"TotalHoldingTaxes = @p_totalHoldingTaxes, " + 
						"CurrencyId = @p_currencyId, " + 
						"CurrencyRate = @p_currencyRate " +
					" " + 
						", " + 
						"PaymentDivisionDiscount = @p_paymentDivisionDiscount, " + 
						"ServiceTaxValue = @p_serviceTaxValue, " + 
						"ServiceTaxUserId = @p_serviceTaxUserId " +
					"" +
						"" + 
						", " + 
						"DocumentGuid = @p_documentGuid, " + 
						"Guid = @p_guid, " + 
						"ParentGuid = @p_parentGuid, " + 
						"NetPrice = @p_netPrice, " + 
						"OriginWarehouse = @p_originWarehouse " +
					"" +
						"" + 
						", " + 
						"DestinationWarehouse = @p_destinationWarehouse, " + 
						"DiscountPercent1 = @p_discountPercent1, " + 
						"DiscountPercent2 = @p_discountPercent2, " + 
						"DiscountPercent3 = @p_discountPercent3 " +
					" " + 
						", " + 
						"TotalNetAmount = @p_totalNetAmount, " + 
						"TotalTaxAmount = @p_totalTaxAmount, " + 
						"TotalAmount = @p_totalAmount, " + 
						"TaxPointDate = @p_taxPointDate, " + 
						"HeaderDiscountAmount = @p_headerDiscountAmount " +
					" " + 
						", " + 
						"Commission = @p_commission " +
					" " + 
						", " + 
						"StockFlow = @p_stockFlow, " + 
						"StockBehavior = @p_stockBehavior, " + 
						"LastCostPrice = @p_lastCostPrice, " + 
						"AverageCostPrice = @p_averageCostPrice " +
					" " + 
						", " + 
						"TaxAmount = @p_taxAmount, " + 
						"SecondTaxAmount = @p_secondTaxAmount, " + 
						"SecondTaxId = @p_secondTaxId, " + 
						"SecondTaxValue = @p_secondTaxValue " +
					" " + 
						", " + 
						"Measure1 = @p_measure1, " + 
						"Measure2 = @p_measure2, " + 
						"Measure3 = @p_measure3 " + 
				"	" +
					"Where " +
					    "id =@p_id;";
			try
			{
			  
				// Parameters are matched to placeholders by name, not position, so the array order
				// need not follow the SET order. Each name must match its placeholder exactly,
				// including the @p_ prefix. For example, @p_id sits in slot 0 yet feeds the WHERE
				// clause at the end of the statement.
				parameters[0] = new MySqlParameter("@p_id",documentBody.Id);
				parameters[1] = new MySqlParameter("@p_session",documentBody.Session);
				parameters[2] = new MySqlParameter("@p_shift",documentBody.Shift);
				parameters[3] = new MySqlParameter("@p_terminal",documentBody.Terminal);
				parameters[4] = new MySqlParameter("@p_numDocCX",documentBody.NumDocCX);
				parameters[5] = new MySqlParameter("@p_saleZoneAreaObjectId",documentBody.SaleZoneAreaObjectId);
				parameters[6] = new MySqlParameter("@p_serieId",documentBody.SerieId);
				parameters[7] = new MySqlParameter("@p_number",documentBody.Number);
				parameters[8] = new MySqlParameter("@p_orderNumber",documentBody.OrderNumber);
				parameters[9] = new MySqlParameter("@p_sessionDate",documentBody.SessionDate);
				parameters[10] = new MySqlParameter("@p_creationUserId",documentBody.CreationUserId);
				parameters[11] = new MySqlParameter("@p_creationDate",documentBody.CreationDate);
				parameters[12] = new MySqlParameter("@p_closeUserId",documentBody.CloseUserId);
				// The CloseDate column is fed from the entity's ClosedDate property, the one
				// binding here where column and property names differ.
				parameters[13] = new MySqlParameter("@p_closeDate",documentBody.ClosedDate);
				parameters[14] = new MySqlParameter("@p_sortNumber",documentBody.SortNumber);
				parameters[15] = new MySqlParameter("@p_sortLevel",documentBody.SortLevel);
				parameters[16] = new MySqlParameter("@p_entityKeyId",documentBody.EntityKeyId);
				parameters[17] = new MySqlParameter("@p_itemKeyId",documentBody.ItemKeyId);
				parameters[18] = new MySqlParameter("@p_itemGroupId",documentBody.ItemGroupId);
				parameters[19] = new MySqlParameter("@p_itemDescription",documentBody.ItemDescription);
				parameters[20] = new MySqlParameter("@p_itemType",documentBody.ItemType);
				parameters[21] = new MySqlParameter("@p_quantity",documentBody.Quantity);
				parameters[22] = new MySqlParameter("@p_retailPrice",documentBody.RetailPrice);
				parameters[23] = new MySqlParameter("@p_taxId",documentBody.TaxId);
				parameters[24] = new MySqlParameter("@p_taxValue",documentBody.TaxValue);
				parameters[25] = new MySqlParameter("@p_discount",documentBody.Discount);
				parameters[26] = new MySqlParameter("@p_discountValue",documentBody.DiscountValue);
				parameters[27] = new MySqlParameter("@p_totalIncome",documentBody.TotalIncome);
				parameters[28] = new MySqlParameter("@p_totalTaxes",documentBody.TotalTaxes);
				parameters[29] = new MySqlParameter("@p_totalDiscounts",documentBody.TotalDiscounts);
				parameters[30] = new MySqlParameter("@p_total",documentBody.Total);
				parameters[31] = new MySqlParameter("@p_paymentType",documentBody.PaymentType);
				parameters[32] = new MySqlParameter("@p_deleted",documentBody.Deleted);
				parameters[33] = new MySqlParameter("@p_deletedDate",documentBody.DeletedDate);
				parameters[34] = new MySqlParameter("@p_bar",documentBody.Bar);
				parameters[35] = new MySqlParameter("@p_documentTypeId",documentBody.DocumentTypeId);
				parameters[36] = new MySqlParameter("@p_idShop",documentBody.IdShop);
				parameters[37] = new MySqlParameter("@p_reasonsCancellation",documentBody.ReasonsCancellation);
				parameters[38] = new MySqlParameter("@p_observation",documentBody.Observation);
				parameters[39] = new MySqlParameter("@p_sortKey",documentBody.SortKey);
				parameters[40] = new MySqlParameter("@p_isOffer",documentBody.IsOffer);
				parameters[41] = new MySqlParameter("@p_holdingTaxValue",documentBody.HoldingTaxValue);
				parameters[42] = new MySqlParameter("@p_totalHoldingTaxes",documentBody.TotalHoldingTaxes);
				parameters[43] = new MySqlParameter("@p_currencyId",documentBody.CurrencyId);
				parameters[44] = new MySqlParameter("@p_currencyRate",documentBody.CurrencyRate);
				parameters[45] = new MySqlParameter("@p_paymentDivisionDiscount",documentBody.PaymentDivisionDiscount);
				parameters[46] = new MySqlParameter("@p_serviceTaxValue",documentBody.ServiceTaxValue);
				parameters[47] = new MySqlParameter("@p_serviceTaxUserId",documentBody.ServiceTaxUserId);
				parameters[48] = new MySqlParameter("@p_documentGuid",documentBody.DocumentGuid);
				parameters[49] = new MySqlParameter("@p_guid",documentBody.Guid);
				parameters[50] = new MySqlParameter("@p_parentGuid",documentBody.ParentGuid);
				parameters[51] = new MySqlParameter("@p_netPrice",documentBody.NetPrice);
				parameters[52] = new MySqlParameter("@p_originWarehouse",documentBody.OriginWarehouse);
				parameters[53] = new MySqlParameter("@p_destinationWarehouse",documentBody.DestinationWarehouse);
				parameters[54] = new MySqlParameter("@p_discountPercent1",documentBody.DiscountPercent1);
				parameters[55] = new MySqlParameter("@p_discountPercent2",documentBody.DiscountPercent2);
				parameters[56] = new MySqlParameter("@p_discountPercent3",documentBody.DiscountPercent3);
				parameters[57] = new MySqlParameter("@p_totalNetAmount",documentBody.TotalNetAmount);
				parameters[58] = new MySqlParameter("@p_totalTaxAmount",documentBody.TotalTaxAmount);
				parameters[59] = new MySqlParameter("@p_totalAmount",documentBody.TotalAmount);
				parameters[60] = new MySqlParameter("@p_taxPointDate",documentBody.TaxPointDate);
				parameters[61] = new MySqlParameter("@p_headerDiscountAmount",documentBody.HeaderDiscountAmount);
				parameters[62] = new MySqlParameter("@p_commission",documentBody.Commission);
				parameters[63] = new MySqlParameter("@p_stockFlow",documentBody.StockFlow);
				parameters[64] = new MySqlParameter("@p_stockBehavior",documentBody.StockBehavior);
				parameters[65] = new MySqlParameter("@p_lastCostPrice",documentBody.LastCostPrice);
				parameters[66] = new MySqlParameter("@p_averageCostPrice",documentBody.AverageCostPrice);
				parameters[67] = new MySqlParameter("@p_taxAmount",documentBody.TaxAmount);
				parameters[68] = new MySqlParameter("@p_secondTaxAmount",documentBody.SecondTaxAmount);
				parameters[69] = new MySqlParameter("@p_secondTaxId",documentBody.SecondTaxId);
				parameters[70] = new MySqlParameter("@p_secondTaxValue",documentBody.SecondTaxValue);
				parameters[71] = new MySqlParameter("@p_measure1",documentBody.Measure1);
				parameters[72] = new MySqlParameter("@p_measure2",documentBody.Measure2);
				parameters[73] = new MySqlParameter("@p_measure3",documentBody.Measure3);
				string sql = comm;
				// MySqlParameter[] converts to IDbDataParameter[] through array covariance, so
				// ExecuteCommand receives the provider-neutral interface type without a copy loop.
				IDbDataParameter[] prms = parameters;


				// The integer from ExecuteCommand is passed straight back to the caller.
				return ExecuteCommand(sql, prms);
			}
			catch (Exception ex)
			{
				// The exception is logged here and thrown again, so callers still see the failure.
				// Errors from building parameters and from ExecuteCommand take this path alike.
				RalnoRa.Utils.Log.Write(ex);
				throw ex;
			}
		}
        /// <summary>
        /// Same full-row overwrite as DocumentBodyUpdate, but the row is chosen by its Guid column
        /// instead of id. Guid is left out of the SET list, so the matching key is never rewritten.
        /// If several rows share the Guid, all receive the same values; if none matches, nothing
        /// changes.
        /// </summary>
        public int DocumentBodyUpdateByGuid(RalnoRa.Entities.DocumentBodyBE documentBody, string dataTable)
        {
			// Sized to the same 74 slots as DocumentBodyUpdate, because the binding block below is
			// identical index for index.
			MySqlParameter[] parameters = new MySqlParameter[74];
			// The SET list matches DocumentBodyUpdate except that Guid is absent, giving 72
			// columns. A column added to either update statement has to be added to the other, and
			// to both binding blocks, to keep the two methods writing the same fields.
			string comm = "Update " + ValidateBodyTableName(dataTable) + "    " +
			 
					"Set " +
						"Session = @p_session, " + 
						"Shift = @p_shift, " + 
						"SaleZoneAreaObjectId = @p_saleZoneAreaObjectId " +
					"" +
						"" + 
						", " + 
						"SerieId = @p_serieId, " + 
						"Number = @p_number, " + 
						"SessionDate = @p_sessionDate, " + 
						"CreationUserId = @p_creationUserId, " + 
						"CreationDate = @p_creationDate " +
					"" +
						"" + 
						", " + 
						"CloseUserId = @p_closeUserId, " + 
						"CloseDate = @p_closeDate, " + 
						"SortNumber = @p_sortNumber, " + 
						"SortLevel = @p_sortLevel, " + 
						"EntityKeyId = @p_entityKeyId " +
					"" +
						"" + 
						", " + 
						"ItemKeyId = @p_itemKeyId, " + 
						"ItemGroupId = @p_itemGroupId, " + 
						"ItemDescription = @p_itemDescription, " + 
						"ItemType = @p_itemType " +
					"" +
						"" + 
						", " + 
						"Quantity = @p_quantity, " + 
						"RetailPrice = @p_retailPrice, " + 
						"TaxId = @p_taxId, " + 
						"TaxValue = @p_taxValue, " + 
						"Discount = @p_discount " +
					"" +
						"" + 
						", " + 
						"DiscountValue = @p_discountValue, " + 
						"TotalIncome = @p_totalIncome, " + 
						"TotalTaxes = @p_totalTaxes, " + 
						"TotalDiscounts = @p_totalDiscounts " +
					"" +
						"" + 
						", " + 
						"Total = @p_total, " + 
						"PaymentType = @p_paymentType, " + 
						"Deleted = @p_deleted, " + 
						"DeletedDate = @p_deletedDate, " + 
						"OrderNumber = @p_orderNumber " +
					"" +
						"" + 
						", " + 
						"Terminal = @p_terminal " + 
						"" +
						"" +
						"" +
						", " +
						"NumDocCX = @p_numDocCX, " + 
						"Bar = @p_bar " + 
						"" +
						"" +
						", " +
						"DocumentTypeId = @p_documentTypeId, " + 
						"IdShop = @p_idShop " + 
					"		" +
						"" + 
						", " + 
						"ReasonsCancellation = @p_reasonsCancellation, " + 
						"Observation = @p_observation, " + 
						"IsOffer = @p_isOffer, " + 
						"SortKey = @p_sortKey " +
					" " + 
						", " + 
						"HoldingTaxValue = @p_holdingTaxValue, " + 
						"TotalHoldingTaxes = @p_totalHoldingTaxes, " + 
						"CurrencyId = @p_currencyId, " + 
						"CurrencyRate = @p_currencyRate " +
					" " + 
						", " + 
						"PaymentDivisionDiscount = @p_paymentDivisionDiscount, " + 
						"ServiceTaxValue = @p_serviceTaxValue, " + 
						"ServiceTaxUserId = @p_serviceTaxUserId " +
					"" +
						"" + 
						", " + 
						"DocumentGuid = @p_documentGuid, " + 
						"ParentGuid = @p_parentGuid, " + 
						"NetPrice = @p_netPrice, " + 
						"OriginWarehouse = @p_originWarehouse " +
					"" +
						"" + 
						", " + 
						"DestinationWarehouse = @p_destinationWarehouse, " + 
						"DiscountPercent1 = @p_discountPercent1, " + 
						"DiscountPercent2 = @p_discountPercent2, " + 
						"DiscountPercent3 = @p_discountPercent3 " +
					" " + 
						", " + 
						"TotalNetAmount = @p_totalNetAmount, " + 
						"TotalTaxAmount = @p_totalTaxAmount, " + 
						"TotalAmount = @p_totalAmount, " + 
						"TaxPointDate = @p_taxPointDate, " + 
						"HeaderDiscountAmount = @p_headerDiscountAmount " +
					" " + 
						", " + 
						"Commission = @p_commission " +
					" " + 
						", " + 
						"StockFlow = @p_stockFlow, " + 
						"StockBehavior = @p_stockBehavior, " + 
						"LastCostPrice = @p_lastCostPrice, " + 
						"AverageCostPrice = @p_averageCostPrice " +
					" " + 
						", " + 
						"TaxAmount = @p_taxAmount, " + 
						"SecondTaxAmount = @p_secondTaxAmount, " + 
						"SecondTaxId = @p_secondTaxId, " + 
						"SecondTaxValue = @p_secondTaxValue " +
					" " + 
						", " + 
						"Measure1 = @p_measure1, " + 
						"Measure2 = @p_measure2, " + 
						"Measure3 = @p_measure3 " + 
				"	" +
					"Where " +
					    "Guid = @p_guid;";
			try
			{
			  
				parameters[0] = new MySqlParameter("@p_id",documentBody.Id);
				parameters[1] = new MySqlParameter("@p_session",documentBody.Session);
				parameters[2] = new MySqlParameter("@p_shift",documentBody.Shift);
				parameters[3] = new MySqlParameter("@p_terminal",documentBody.Terminal);
				parameters[4] = new MySqlParameter("@p_numDocCX",documentBody.NumDocCX);
				parameters[5] = new MySqlParameter("@p_saleZoneAreaObjectId",documentBody.SaleZoneAreaObjectId);
				parameters[6] = new MySqlParameter("@p_serieId",documentBody.SerieId);
				parameters[7] = new MySqlParameter("@p_number",documentBody.Number);
				parameters[8] = new MySqlParameter("@p_orderNumber",documentBody.OrderNumber);
				parameters[9] = new MySqlParameter("@p_sessionDate",documentBody.SessionDate);
				parameters[10] = new MySqlParameter("@p_creationUserId",documentBody.CreationUserId);
				parameters[11] = new MySqlParameter("@p_creationDate",documentBody.CreationDate);
				parameters[12] = new MySqlParameter("@p_closeUserId",documentBody.CloseUserId);
				// As in DocumentBodyUpdate, CloseDate takes its value from the ClosedDate
				// property.
				parameters[13] = new MySqlParameter("@p_closeDate",documentBody.ClosedDate);
				parameters[14] = new MySqlParameter("@p_sortNumber",documentBody.SortNumber);
				parameters[15] = new MySqlParameter("@p_sortLevel",documentBody.SortLevel);
				parameters[16] = new MySqlParameter("@p_entityKeyId",documentBody.EntityKeyId);
				parameters[17] = new MySqlParameter("@p_itemKeyId",documentBody.ItemKeyId);
				parameters[18] = new MySqlParameter("@p_itemGroupId",documentBody.ItemGroupId);
				parameters[19] = new MySqlParameter("@p_itemDescription",documentBody.ItemDescription);
				parameters[20] = new MySqlParameter("@p_itemType",documentBody.ItemType);
				parameters[21] = new MySqlParameter("@p_quantity",documentBody.Quantity);
				parameters[22] = new MySqlParameter("@p_retailPrice",documentBody.RetailPrice);
				parameters[23] = new MySqlParameter("@p_taxId",documentBody.TaxId);
				parameters[24] = new MySqlParameter("@p_taxValue",documentBody.TaxValue);
				parameters[25] = new MySqlParameter("@p_discount",documentBody.Discount);
				parameters[26] = new MySqlParameter("@p_discountValue",documentBody.DiscountValue);
				parameters[27] = new MySqlParameter("@p_totalIncome",documentBody.TotalIncome);
				parameters[28] = new MySqlParameter("@p_totalTaxes",documentBody.TotalTaxes);
				parameters[29] = new MySqlParameter("@p_totalDiscounts",documentBody.TotalDiscounts);
				parameters[30] = new MySqlParameter("@p_total",documentBody.Total);
				parameters[31] = new MySqlParameter("@p_paymentType",documentBody.PaymentType);
				parameters[32] = new MySqlParameter("@p_deleted",documentBody.Deleted);
				parameters[33] = new MySqlParameter("@p_deletedDate",documentBody.DeletedDate);
				parameters[34] = new MySqlParameter("@p_bar",documentBody.Bar);
				parameters[35] = new MySqlParameter("@p_documentTypeId",documentBody.DocumentTypeId);
				parameters[36] = new MySqlParameter("@p_idShop",documentBody.IdShop);
				parameters[37] = new MySqlParameter("@p_reasonsCancellation",documentBody.ReasonsCancellation);
				parameters[38] = new MySqlParameter("@p_observation",documentBody.Observation);
				parameters[39] = new MySqlParameter("@p_sortKey",documentBody.SortKey);
				parameters[40] = new MySqlParameter("@p_isOffer",documentBody.IsOffer);
				parameters[41] = new MySqlParameter("@p_holdingTaxValue",documentBody.HoldingTaxValue);
				parameters[42] = new MySqlParameter("@p_totalHoldingTaxes",documentBody.TotalHoldingTaxes);
				parameters[43] = new MySqlParameter("@p_currencyId",documentBody.CurrencyId);
				parameters[44] = new MySqlParameter("@p_currencyRate",documentBody.CurrencyRate);
				parameters[45] = new MySqlParameter("@p_paymentDivisionDiscount",documentBody.PaymentDivisionDiscount);
				parameters[46] = new MySqlParameter("@p_serviceTaxValue",documentBody.ServiceTaxValue);
				parameters[47] = new MySqlParameter("@p_serviceTaxUserId",documentBody.ServiceTaxUserId);
				parameters[48] = new MySqlParameter("@p_documentGuid",documentBody.DocumentGuid);
				// Here @p_guid is the WHERE key: the entity's own Guid picks which row is updated.
				parameters[49] = new MySqlParameter("@p_guid",documentBody.Guid);
				parameters[50] = new MySqlParameter("@p_parentGuid",documentBody.ParentGuid);
				parameters[51] = new MySqlParameter("@p_netPrice",documentBody.NetPrice);
				parameters[52] = new MySqlParameter("@p_originWarehouse",documentBody.OriginWarehouse);
				parameters[53] = new MySqlParameter("@p_destinationWarehouse",documentBody.DestinationWarehouse);
				parameters[54] = new MySqlParameter("@p_discountPercent1",documentBody.DiscountPercent1);
				parameters[55] = new MySqlParameter("@p_discountPercent2",documentBody.DiscountPercent2);
				parameters[56] = new MySqlParameter("@p_discountPercent3",documentBody.DiscountPercent3);
				parameters[57] = new MySqlParameter("@p_totalNetAmount",documentBody.TotalNetAmount);
				parameters[58] = new MySqlParameter("@p_totalTaxAmount",documentBody.TotalTaxAmount);
				parameters[59] = new MySqlParameter("@p_totalAmount",documentBody.TotalAmount);
				parameters[60] = new MySqlParameter("@p_taxPointDate",documentBody.TaxPointDate);
				parameters[61] = new MySqlParameter("@p_headerDiscountAmount",documentBody.HeaderDiscountAmount);
				parameters[62] = new MySqlParameter("@p_commission",documentBody.Commission);
				parameters[63] = new MySqlParameter("@p_stockFlow",documentBody.StockFlow);
				parameters[64] = new MySqlParameter("@p_stockBehavior",documentBody.StockBehavior);
				parameters[65] = new MySqlParameter("@p_lastCostPrice",documentBody.LastCostPrice);
				parameters[66] = new MySqlParameter("@p_averageCostPrice",documentBody.AverageCostPrice);
				parameters[67] = new MySqlParameter("@p_taxAmount",documentBody.TaxAmount);
				parameters[68] = new MySqlParameter("@p_secondTaxAmount",documentBody.SecondTaxAmount);
				parameters[69] = new MySqlParameter("@p_secondTaxId",documentBody.SecondTaxId);
				parameters[70] = new MySqlParameter("@p_secondTaxValue",documentBody.SecondTaxValue);
				parameters[71] = new MySqlParameter("@p_measure1",documentBody.Measure1);
				parameters[72] = new MySqlParameter("@p_measure2",documentBody.Measure2);
				parameters[73] = new MySqlParameter("@p_measure3",documentBody.Measure3);
				string sql = comm;
				IDbDataParameter[] prms = parameters;


				// The integer from ExecuteCommand is returned unchanged, as in DocumentBodyUpdate.
				return ExecuteCommand(sql, prms);
			}
			catch (Exception ex)
			{
				// Logged and rethrown the same way as DocumentBodyUpdate, so both update paths
				// report failures identically.
				RalnoRa.Utils.Log.Write(ex);
				throw ex;
			}
		}
        /// <summary>
        /// Removes the row whose Id equals documentBody.Id. No other property of the entity is
        /// read, so a body carrying only its Id is enough. If no row has that Id, the statement
        /// matches nothing.
        /// </summary>
        public int DocumentBodyDelete(RalnoRa.Entities.DocumentBodyBE documentBody, string dataTable)
        {
			// One slot, holding only the WHERE key.
			MySqlParameter[] parameters = new MySqlParameter[1];
			// Id here and id in DocumentBodyUpdate address the same column, since MySQL column
			// names are not case-sensitive. The validated table name is concatenated before the
			// try, as in the update methods.
			string comm = "Delete from " + ValidateBodyTableName(dataTable) + "    " +
				"Where " +
						"Id = @p_id;";
			try
			{
			  
				// Only the Id is bound; its value type decides how MySqlConnector sends it.
				parameters[0] = new MySqlParameter("@p_id",documentBody.Id);
				string sql = comm;
				IDbDataParameter[] prms = parameters;


				// The result of ExecuteCommand is returned to the caller without change.
				return ExecuteCommand(sql, prms);
			}
			catch (Exception ex)
			{
				// Failures while binding or executing are logged, then rethrown to the caller.
				RalnoRa.Utils.Log.Write(ex);
				throw ex;
			}
		}
        /// <summary>
        /// Deletes every row whose ParentGuid equals the Guid of the given body: the rows that name
        /// this body as their parent, not the body itself and not its siblings. For example, for a
        /// body with Guid G, rows with ParentGuid G are removed while the row with Guid G stays.
        /// Any number of rows, including none, may match.
        /// </summary>
        public int DocumentBodyDeleteByParentGuid(RalnoRa.Entities.DocumentBodyBE documentBody, string dataTable)
        {
			// One slot, for the parent key in the WHERE clause.
			MySqlParameter[] parameters = new MySqlParameter[1];
			string comm = "Delete from " + ValidateBodyTableName(dataTable) + "    " +
				"Where " +
						"ParentGuid = @p_parentGuid;";
			try
			{
			  
				// The @p_parentGuid value comes from documentBody.Guid, not
				// documentBody.ParentGuid. Binding ParentGuid instead would remove rows that share
				// this body's parent, which could include the body itself.
				parameters[0] = new MySqlParameter("@p_parentGuid",documentBody.Guid);
				string sql = comm;
				IDbDataParameter[] prms = parameters;


				// The integer from ExecuteCommand goes back to the caller unchanged.
				return ExecuteCommand(sql, prms);
			}
			catch (Exception ex)
			{
				// Logged and rethrown, matching the other three methods.
				RalnoRa.Utils.Log.Write(ex);
				throw ex;
			}
		}
    }
}
