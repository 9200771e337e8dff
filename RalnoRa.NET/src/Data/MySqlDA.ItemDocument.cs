/*
 * Reads document lines from a MySQL table whose name the caller supplies, as part of the MySqlDA
 * data-access class. GetItemDocument finds a line by table id and item code and copies the columns
 * of the matched row into a DocumentBodyBE. GetItemSortkey returns only the SortKey of a line
 * matched on table, user, bar, item, price and discount. Both quote the table name with
 * QuoteDocumentTableName, since a table name cannot be a query parameter, and pass every other
 * value as a MySqlParameter. Both fetch one row through GetDataRow, and both log exceptions with
 * Log.Write and fall back to null or 0.
 */
using System;
using System.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;
using System.Linq;
using MySqlConnector;

namespace RalnoRa.Data
{
	public partial class MySqlDA : ISqlDA
	{
		#region Métodos de Documentos

		/// <summary>
		/// Devuelve la primera línea de un documento que cumpla la condición
		/// </summary>
		/// <param name="dataTable">Tabla de documentos</param>
		/// <param name="table">Id de la mesa</param>
		/// <param name="itemKeyId">Código del artículo</param>
		public DocumentBodyBE GetItemDocument(string dataTable, int table, string itemKeyId)
		{
			// The whole lookup and mapping sits in this try, so a failed query, a missing column
			// or a value that will not convert all end in the catch below. The method then returns
			// null, the same result as when no line matches.
			try
			{
				DocumentBodyBE documentBodyBe = null;
				MySqlParameter[] sqlParams = new MySqlParameter[2];
				sqlParams[0] = new MySqlParameter("@p_table", table);
				// A null item code is sent as an empty string. It therefore matches only lines
				// whose ItemKeyId is an empty string, never lines where it is NULL, because =
				// against NULL is not true in SQL.
				sqlParams[1] = new MySqlParameter("@p_itemKeyId", itemKeyId ?? "");

				// Only the table name is spliced into the text, after quoting, while table id and
				// item code stay parameters. The order by id sorts several matching lines by
				// ascending Id, so they always come back in the same order.
				string sqlSentence = "select * from " + QuoteDocumentTableName(dataTable) +
					" where SaleZoneAreaObjectId = @p_table and ItemKeyId = @p_itemKeyId order by id";

				DataRow row = GetDataRow(sqlSentence, sqlParams);

				// When no line matches, documentBodyBe stays null, and that null is what the
				// method returns.
				if (row != null)
				{
					documentBodyBe = new DocumentBodyBE();

					// Id is the only column read without a NULL check. A NULL Id makes
					// Convert.ToInt32 throw InvalidCastException, and the catch turns that into a
					// null result.
					documentBodyBe.Id = Convert.ToInt32(row["Id"]);

					// Each remaining column follows the same pattern. A NULL value is skipped, and
					// the property keeps the value it had when DocumentBodyBE was created.
					// Otherwise the value is turned into text and parsed: integers with
					// Convert.ToInt32, dates with Convert.ToDateTime under the current culture,
					// and decimals with StringUtils.StringToDecimal.
					if (!row.IsNull("Session"))
						documentBodyBe.Session = Convert.ToInt32(row["Session"].ToString());

					if (!row.IsNull("Shift"))
						documentBodyBe.Shift = Convert.ToInt32(row["Shift"].ToString());

					if (!row.IsNull("SaleZoneAreaObjectId"))
						documentBodyBe.SaleZoneAreaObjectId = Convert.ToInt32
							(row["SaleZoneAreaObjectId"].ToString());

					if (!row.IsNull("DocumentTypeId"))
						documentBodyBe.DocumentTypeId = Convert.ToInt32
							(row["DocumentTypeId"].ToString());

					if (!row.IsNull("SerieId"))
						documentBodyBe.SerieId = Convert.ToInt32(row["SerieId"].ToString());

					if (!row.IsNull("Number"))
						documentBodyBe.Number = Convert.ToInt32(row["Number"].ToString());

					if (!row.IsNull("SessionDate"))
						documentBodyBe.SessionDate = Convert.ToDateTime
							(row["SessionDate"].ToString());

					if (!row.IsNull("CreationUserId"))
						documentBodyBe.CreationUserId = Convert.ToInt32
							(row["CreationUserId"].ToString());

					if (!row.IsNull("CloseUserId"))
						documentBodyBe.CloseUserId = Convert.ToInt32
							(row["CloseUserId"].ToString());

					if (!row.IsNull("SortNumber"))
						documentBodyBe.SortNumber = Convert.ToInt32(row["SortNumber"].ToString());

					if (!row.IsNull("SortLevel"))
						documentBodyBe.SortLevel = Convert.ToInt32(row["SortLevel"].ToString());

					if (!row.IsNull("EntityKeyId"))
						documentBodyBe.EntityKeyId = row["EntityKeyId"].ToString();

					if (!row.IsNull("ItemKeyId"))
						documentBodyBe.ItemKeyId = row["ItemKeyId"].ToString();

					if (!row.IsNull("ItemGroupId"))
						documentBodyBe.ItemGroupId = Convert.ToInt32(row["ItemGroupId"].ToString());

					if (!row.IsNull("ItemDescription"))
						documentBodyBe.ItemDescription = row["ItemDescription"].ToString();

					if (!row.IsNull("ItemType"))
						documentBodyBe.ItemType = Convert.ToInt32(row["ItemType"].ToString());

					if (!row.IsNull("Quantity"))
						documentBodyBe.Quantity = StringUtils.StringToDecimal(row["Quantity"].ToString());

					if (!row.IsNull("RetailPrice"))
						documentBodyBe.RetailPrice = StringUtils.StringToDecimal(row["RetailPrice"].ToString());

					if (!row.IsNull("TaxId"))
						documentBodyBe.TaxId = Convert.ToInt32(row["TaxId"].ToString());

					if (!row.IsNull("TaxValue"))
						documentBodyBe.TaxValue = StringUtils.StringToDecimal(row["TaxValue"].ToString());

					if (!row.IsNull("Discount"))
						documentBodyBe.Discount = row["Discount"].ToString();

					if (!row.IsNull("DiscountValue"))
						documentBodyBe.DiscountValue = StringUtils.StringToDecimal(row["DiscountValue"].ToString());

					if (!row.IsNull("TotalIncome"))
						documentBodyBe.TotalIncome = StringUtils.StringToDecimal(row["TotalIncome"].ToString());

					if (!row.IsNull("TotalTaxes"))
						documentBodyBe.TotalTaxes = StringUtils.StringToDecimal(row["TotalTaxes"].ToString());

					if (!row.IsNull("TotalDiscounts"))
						documentBodyBe.TotalDiscounts = StringUtils.StringToDecimal(row["TotalDiscounts"].ToString());

					if (!row.IsNull("Total"))
						documentBodyBe.Total = StringUtils.StringToDecimal(row["Total"].ToString());

					if (!row.IsNull("PaymentType"))
						documentBodyBe.PaymentType = Convert.ToInt32(row["PaymentType"].ToString());

					if (!row.IsNull("Deleted"))
						documentBodyBe.Deleted = DbUtil.GetBoolean(row["Deleted"]);

					if (!row.IsNull("OrderNumber"))
						documentBodyBe.OrderNumber = Convert.ToInt32(row["OrderNumber"].ToString());

					if (!row.IsNull("CreationDate"))
						documentBodyBe.CreationDate = Convert.ToDateTime(row["CreationDate"].ToString());

					// The CloseDate column fills the ClosedDate property; the two names differ.
					if (!row.IsNull("CloseDate"))
						documentBodyBe.ClosedDate = Convert.ToDateTime(row["CloseDate"].ToString());

					if (!row.IsNull("DeletedDate"))
						documentBodyBe.DeletedDate = Convert.ToDateTime(row["DeletedDate"].ToString());

					if (!row.IsNull("Terminal"))
						documentBodyBe.Terminal = Convert.ToInt32(row["Terminal"].ToString());

					if (!row.IsNull("NumDocCX"))
						documentBodyBe.NumDocCX = Convert.ToInt32(row["NumDocCX"].ToString());

					if (!row.IsNull("Bar"))
						documentBodyBe.Bar = Convert.ToInt32(row["Bar"].ToString());

					if (!row.IsNull("IdShop"))
						documentBodyBe.IdShop = Convert.ToInt32(row["IdShop"].ToString());

					if (!row.IsNull("ReasonsCancellation"))
						documentBodyBe.ReasonsCancellation = Convert.ToInt32(row["ReasonsCancellation"].ToString());

					if (!row.IsNull("Observation"))
						documentBodyBe.Observation = row["Observation"].ToString();

					// IsOffer is compared as text. "2" gives Automatic, "1" gives Manual, and any
					// other non-NULL value, such as "0" or "3", gives None. A NULL leaves IsOffer
					// at its default.
					if (!row.IsNull("IsOffer"))
					{
						var typeOffer = row["IsOffer"].ToString();

						if (typeOffer == "2")
							documentBodyBe.IsOffer = OfferMethod.Automatic;
						else if (typeOffer == "1")
							documentBodyBe.IsOffer = OfferMethod.Manual;
						else
							documentBodyBe.IsOffer = OfferMethod.None;
					}

					if (!row.IsNull("SortKey"))
						documentBodyBe.SortKey = Convert.ToInt32(row["SortKey"].ToString());

					if (!row.IsNull("HoldingTaxValue"))
						documentBodyBe.HoldingTaxValue = StringUtils.StringToDecimal(row["HoldingTaxValue"].ToString());

					if (!row.IsNull("TotalHoldingTaxes"))
						documentBodyBe.TotalHoldingTaxes = StringUtils.StringToDecimal(row["TotalHoldingTaxes"].ToString());

					if (!row.IsNull("CurrencyId"))
						documentBodyBe.CurrencyId = Convert.ToInt32(row["CurrencyId"].ToString());

					if (!row.IsNull("CurrencyRate"))
						documentBodyBe.CurrencyRate = StringUtils.StringToDecimal(row["CurrencyRate"].ToString());

					if (!row.IsNull("PaymentDivisionDiscount"))
						documentBodyBe.PaymentDivisionDiscount = StringUtils.StringToDecimal(row["PaymentDivisionDiscount"].ToString());

					if (!row.IsNull("ServiceTaxValue"))
						documentBodyBe.ServiceTaxValue = StringUtils.StringToDecimal(row["ServiceTaxValue"].ToString());

					if (!row.IsNull("ServiceTaxUserId"))
						documentBodyBe.ServiceTaxUserId = Convert.ToInt32(row["ServiceTaxUserId"].ToString());

					// This Guid column and the next two are also skipped when they hold an empty
					// string, because new Guid with empty text throws. Text that is present but
					// not a valid GUID still throws FormatException, and the catch then drops the
					// whole line.
					if (!row.IsNull("DocumentGuid") && !string.IsNullOrEmpty(row["DocumentGuid"].ToString()))
						documentBodyBe.DocumentGuid = new Guid(row["DocumentGuid"].ToString());

					if (!row.IsNull("Guid") && !string.IsNullOrEmpty(row["Guid"].ToString()))
						documentBodyBe.Guid = new Guid(row["Guid"].ToString());

					if (!row.IsNull("ParentGuid") && !string.IsNullOrEmpty(row["ParentGuid"].ToString()))
						documentBodyBe.ParentGuid = new Guid(row["ParentGuid"].ToString());

					if (!row.IsNull("NetPrice"))
						documentBodyBe.NetPrice = StringUtils.StringToDecimal(row["NetPrice"].ToString());

					if (!row.IsNull("OriginWarehouse"))
						documentBodyBe.OriginWarehouse = Convert.ToInt32(row["OriginWarehouse"].ToString());

					if (!row.IsNull("DestinationWarehouse"))
						documentBodyBe.DestinationWarehouse = Convert.ToInt32(row["DestinationWarehouse"].ToString());

					if (!row.IsNull("DiscountPercent1"))
						documentBodyBe.DiscountPercent1 = StringUtils.StringToDecimal(row["DiscountPercent1"].ToString());

					if (!row.IsNull("DiscountPercent2"))
						documentBodyBe.DiscountPercent2 = StringUtils.StringToDecimal(row["DiscountPercent2"].ToString());

					if (!row.IsNull("DiscountPercent3"))
						documentBodyBe.DiscountPercent3 = StringUtils.StringToDecimal(row["DiscountPercent3"].ToString());

					if (!row.IsNull("TotalNetAmount"))
						documentBodyBe.TotalNetAmount = StringUtils.StringToDecimal(row["TotalNetAmount"].ToString());

					if (!row.IsNull("TotalTaxAmount"))
						documentBodyBe.TotalTaxAmount = StringUtils.StringToDecimal(row["TotalTaxAmount"].ToString());

					if (!row.IsNull("TotalAmount"))
						documentBodyBe.TotalAmount = StringUtils.StringToDecimal(row["TotalAmount"].ToString());

					if (!row.IsNull("TaxPointDate"))
						documentBodyBe.TaxPointDate = Convert.ToDateTime(row["TaxPointDate"].ToString());

					if (!row.IsNull("HeaderDiscountAmount"))
						documentBodyBe.HeaderDiscountAmount = StringUtils.StringToDecimal(row["HeaderDiscountAmount"].ToString());

					if (!row.IsNull("Commission"))
						documentBodyBe.Commission = StringUtils.StringToDecimal(row["Commission"].ToString());

					if (!row.IsNull("StockFlow"))
						documentBodyBe.StockFlow = Convert.ToInt32(row["StockFlow"].ToString());

					if (!row.IsNull("StockBehavior"))
						documentBodyBe.StockBehavior = Convert.ToInt32(row["StockBehavior"].ToString());

					if (!row.IsNull("LastCostPrice"))
						documentBodyBe.LastCostPrice = StringUtils.StringToDecimal(row["LastCostPrice"].ToString());

					if (!row.IsNull("AverageCostPrice"))
						documentBodyBe.AverageCostPrice = StringUtils.StringToDecimal(row["AverageCostPrice"].ToString());

					if (!row.IsNull("TaxAmount"))
						documentBodyBe.TaxAmount = StringUtils.StringToDecimal(row["TaxAmount"].ToString());

					if (!row.IsNull("SecondTaxAmount"))
						documentBodyBe.SecondTaxAmount = StringUtils.StringToDecimal(row["SecondTaxAmount"].ToString());

					if (!row.IsNull("SecondTaxId"))
						documentBodyBe.SecondTaxId = Convert.ToInt32(row["SecondTaxId"].ToString());

					if (!row.IsNull("SecondTaxValue"))
						documentBodyBe.SecondTaxValue = StringUtils.StringToDecimal(row["SecondTaxValue"].ToString());

					if (!row.IsNull("Measure1"))
						documentBodyBe.Measure1 = StringUtils.StringToDecimal(row["Measure1"].ToString());

					if (!row.IsNull("Measure2"))
						documentBodyBe.Measure2 = StringUtils.StringToDecimal(row["Measure2"].ToString());

					if (!row.IsNull("Measure3"))
						documentBodyBe.Measure3 = StringUtils.StringToDecimal(row["Measure3"].ToString());
				}

				return documentBodyBe;
			}
			catch (Exception ex)
			{
				// Errors are only logged, so callers get null and cannot tell a failure from a
				// missing line.
				Log.Write(ex);
				return null;
			}
		}
		
		/// <summary>
		/// Retorna el SortKey de la línea del documento que cumpla la condición
		/// </summary>
		/// <param name="tableNumber">Número de mesa</param>
		/// <param name="userId">Usuario que creó la línea</param>
		/// <param name="bar">Número de bar</param>
		/// <param name="itemKeyId">Código del artículo</param>
		/// <param name="retailPrice">Precio de la línea</param>
		/// <param name="discount">Descuento de la línea</param>
		/// <param name="tableName">Nombre de la tabla de líneas</param>
		public int GetItemSortkey
			(int tableNumber, int userId, int bar, string itemKeyId, decimal retailPrice, string discount, string tableName)
		{
			// discount must not be null, because Trim runs before the try and a null would throw
			// to the caller. A blank or whitespace discount becomes "0" to line up with
			// ifnull(Discount,'0') in the query. For example, "  " turns into "0" and then matches
			// lines whose Discount is NULL or '0'.
			if (discount.Trim() == "")
				discount = "0";

			MySqlParameter[] sqlParams = new MySqlParameter[6];
			sqlParams[0] = new MySqlParameter("@p_tableNumber", tableNumber);
			sqlParams[1] = new MySqlParameter("@p_userId", userId);
			sqlParams[2] = new MySqlParameter("@p_bar", bar);
			sqlParams[3] = new MySqlParameter("@p_itemKeyId", itemKeyId);
			// retailPrice is matched with = against RetailPrice, so only a line with exactly this
			// price is found.
			sqlParams[4] = new MySqlParameter("@p_retailPrice", retailPrice);
			sqlParams[5] = new MySqlParameter("@p_discount", discount);

            // ifnull turns a NULL SortKey into 0, the same value the method returns when nothing
            // matches. The query sets no order, so it does not fix which of several matching lines
            // is read.
            string sqlSentence = @"
				select
					ifnull(SortKey,0) as SortKey
					from <<TABLE>>
					where
						SaleZoneAreaObjectId = @p_tableNumber and 
						CreationUserId = @p_userId and
						bar = @p_bar and
						ItemKeyId = @p_itemKeyId and
						RetailPrice = @p_retailPrice and 
						ifnull(Discount,'0') = @p_discount;";
			// The <<TABLE>> placeholder is replaced with the quoted name before the query runs.
			// QuoteDocumentTableName handles a null name itself, so this step runs safely outside
			// the try.
			sqlSentence = sqlSentence.Replace("<<TABLE>>", QuoteDocumentTableName(tableName));

            // 0 is what the caller gets for no matching line, for a NULL SortKey and for any error
            // in the query or the conversion, so these cases cannot be told apart.
            int sortKey = 0;
            try
            {
                var dr = GetDataRow(sqlSentence, sqlParams);

                // Column 0 is the SortKey alias from the select. It goes through text and
                // Convert.ToInt32, so a value outside int range throws OverflowException and lands
                // in the catch.
                if (dr != null)
                    sortKey = Convert.ToInt32(dr[0].ToString());
            }
            catch (Exception ex)
            {
				// The error is logged and sortKey keeps its fallback of 0.
				Log.Write(ex);
			}

            return sortKey;
		}

		/// <summary>
		/// Quotes a name that may include a schema as a MySQL identifier. The text is split at each
		/// dot, every part has its backticks doubled and is wrapped in backticks, and the parts are
		/// joined with dots. For example, db.lines becomes `db`.`lines`, and a`b becomes `a``b`. A
		/// null or empty name yields a pair of empty backticks, which the database rejects, so the
		/// query fails there. No quoted part can contain a dot, because the split already removed
		/// every dot.
		/// </summary>
		private static string QuoteDocumentTableName(string name)
		{
			return string.Join(".", (name ?? "").Split('.')
				.Select(part => "`" + part.Replace("`", "``") + "`"));
		}

		#endregion
	}
}
