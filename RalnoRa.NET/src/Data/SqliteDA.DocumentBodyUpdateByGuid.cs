/*
 * Writes document-body rows to SQLite through three methods. One overwrites the listed columns of
 * rows matched by Guid, one deletes by Id, and one deletes the ItemType 18 rows whose ParentGuid
 * points at a given body. Each method builds its SQL by appending the caller's table name to a
 * fixed statement and fills a SqliteParameter array from the entity's properties. It then passes
 * both to ExecuteCommand and returns that call's Int32 result. The methods share no state beyond
 * the instance whose ExecuteCommand they call, and none needs another to run first. Any exception
 * is written through Log.Write and then rethrown to the caller.
 */
using System.Data.Common;
using Mono.Data.Sqlite;
using RalnoRa.Utils;

#pragma warning disable 0429 // PARA QUE NO GENERE MENSAJES 
namespace RalnoRa.Data
{
	/// <summary>Clase para acceso nativo a gestor de BD SQLite</summary>
	public partial class SqliteDA : ISqlDA
	{
		/// <summary>
		/// Rewrites every SET column of each row in dataTable whose Guid equals documentBody.Guid,
		/// using the entity's current values. The caller must therefore fill all properties first,
		/// because a property left at its default is written as that default rather than skipped.
		/// The Guid column itself appears only in the WHERE clause, so it is never changed here.
		/// </summary>
		public System.Int32 DocumentBodyUpdateByGuid(RalnoRa.Entities.DocumentBodyBE documentBody, System.String dataTable)
		{
		  // There are 74 slots, indices 0 to 73, and each is assigned below. Adding a column means
		  // adding a SET entry, growing this array by one, and adding a parameter whose name
		  // matches the new @p_ placeholder.
		  SqliteParameter[] parameters = new SqliteParameter[74];
		  // dataTable is spliced into the text rather than bound, since SQLite parameters can
		  // stand only for values, not for table names. Because of this, the same method serves
		  // any table that has this column layout.
		  System.String cmd = "Update " + dataTable + " \n ";
		  // The SET list has no Id column, so a row keeps its existing Id when it is updated.
		  cmd += "  Set         Session = @p_session, Shift = @p_shift, SaleZoneAreaObjectId = @p_saleZoneAreaObjectId \n ";
		  cmd += "        , SerieId = @p_serieId, Number = @p_number, SessionDate = @p_sessionDate, CreationUserId = @p_creationUserId, CreationDate = @p_creationDate \n ";
		  cmd += "        , CloseUserId = @p_closeUserId, CloseDate = @p_closeDate, SortNumber = @p_sortNumber, SortLevel = @p_sortLevel \n ";
		  cmd += "        , EntityKeyId = @p_entityKeyId \n ";
		  cmd += "        , ItemKeyId = @p_itemKeyId, ItemGroupId = @p_itemGroupId, ItemDescription = @p_itemDescription, ItemType = @p_itemType \n ";
		  cmd += "        , Quantity = @p_quantity, RetailPrice = @p_retailPrice, TaxId = @p_taxId, TaxValue = @p_taxValue, Discount = @p_discount \n ";
		  cmd += "        , DiscountValue = @p_discountValue, TotalIncome = @p_totalIncome, TotalTaxes = @p_totalTaxes, TotalDiscounts = @p_totalDiscounts \n ";
		  cmd += "        , Total = @p_total, PaymentType = @p_paymentType, Deleted = @p_deleted, DeletedDate = @p_deletedDate, OrderNumber = @p_orderNumber \n ";
		  cmd += "        , Terminal = @p_terminal\n ";
          // This fragment and the next two end without a newline, so their text runs together on
          // one line. The leading spaces of each fragment keep the tokens apart, giving
          // "@p_numDocCX        , Bar = @p_bar        , DocumentTypeId".
          cmd += "        , NumDocCX = @p_numDocCX";
          cmd += "        , Bar = @p_bar ";
          cmd += "        , DocumentTypeId = @p_documentTypeId";
          cmd += "        , IdShop = @p_idShop \n\t\t ";
		  cmd += "        , ReasonsCancellation = @p_reasonsCancellation, Observation = @p_observation, IsOffer = @p_isOffer, SortKey = @p_sortKey   \n ";
		  cmd += "        , HoldingTaxValue = @p_holdingTaxValue, TotalHoldingTaxes = @p_totalHoldingTaxes, CurrencyId = @p_currencyId, CurrencyRate = @p_currencyRate  \n ";
		  cmd += "        , PaymentDivisionDiscount = @p_paymentDivisionDiscount, ServiceTaxValue = @p_serviceTaxValue, ServiceTaxUserId = @p_serviceTaxUserId   \n ";
		  cmd += "        , DocumentGuid = @p_documentGuid, ParentGuid = @p_parentGuid, NetPrice = @p_netPrice, OriginWarehouse = @p_originWarehouse  \n ";
		  cmd += "        , DestinationWarehouse = @p_destinationWarehouse, DiscountPercent1 = @p_discountPercent1, DiscountPercent2 = @p_discountPercent2, DiscountPercent3 = @p_discountPercent3   \n ";
		  cmd += "        , TotalNetAmount = @p_totalNetAmount, TotalTaxAmount = @p_totalTaxAmount, TotalAmount = @p_totalAmount, TaxPointDate = @p_taxPointDate, HeaderDiscountAmount = @p_headerDiscountAmount   \n ";
          cmd += "        , Commission = @p_commission   \n ";
          cmd += "        , StockFlow = @p_stockFlow, StockBehavior = @p_stockBehavior, LastCostPrice = @p_lastCostPrice, AverageCostPrice = @p_averageCostPrice   \n ";
          cmd += "        , TaxAmount = @p_taxAmount, SecondTaxAmount = @p_secondTaxAmount, SecondTaxId = @p_secondTaxId, SecondTaxValue = @p_secondTaxValue   \n ";
          cmd += "        , Measure1 = @p_measure1, Measure2 = @p_measure2, Measure3 = @p_measure3 \n ";
          // The filter value comes from documentBody.Guid, which is bound at index 49 below.
          cmd += "    Where \n ";
		  cmd += "        Guid = @p_guid;";
		  
		  try
		  {
				parameters[0] = new SqliteParameter("@p_id", System.Data.DbType.Int32);
				parameters[0].Value = documentBody.Id;

				// Parameters are matched to placeholders by name, so the array order need not
				// follow the SET order. For example, @p_creationDate sits next to CreationUserId
				// in the SQL but is bound at index 29 here.
				parameters[1] = new SqliteParameter("@p_session", System.Data.DbType.Int32);
				parameters[1].Value = documentBody.Session;

				parameters[2] = new SqliteParameter("@p_shift", System.Data.DbType.Int32);
				parameters[2].Value = documentBody.Shift;

				parameters[3] = new SqliteParameter("@p_saleZoneAreaObjectId", System.Data.DbType.Int32);
				parameters[3].Value = documentBody.SaleZoneAreaObjectId;

				parameters[4] = new SqliteParameter("@p_serieId", System.Data.DbType.Int32);
				parameters[4].Value = documentBody.SerieId;

				parameters[5] = new SqliteParameter("@p_number", System.Data.DbType.Int32);
				parameters[5].Value = documentBody.Number;

				parameters[6] = new SqliteParameter("@p_sessionDate", System.Data.DbType.DateTime);
				parameters[6].Value = documentBody.SessionDate;

				parameters[7] = new SqliteParameter("@p_creationUserId", System.Data.DbType.Int32);
				parameters[7].Value = documentBody.CreationUserId;

				parameters[8] = new SqliteParameter("@p_closeUserId", System.Data.DbType.Int32);
				parameters[8].Value = documentBody.CloseUserId;

				parameters[9] = new SqliteParameter("@p_sortNumber", System.Data.DbType.Int32);
				parameters[9].Value = documentBody.SortNumber;

				parameters[10] = new SqliteParameter("@p_sortLevel", System.Data.DbType.Int32);
				parameters[10].Value = documentBody.SortLevel;

				// Only some string parameters carry a Size: 25 for the two key ids, 40 for
				// ItemDescription and 20 for Discount. Observation and the three Guid strings are
				// bound with no Size.
				parameters[11] = new SqliteParameter("@p_entityKeyId", System.Data.DbType.String);
				parameters[11].Value = documentBody.EntityKeyId;
				parameters[11].Size = 25;

				parameters[12] = new SqliteParameter("@p_itemKeyId", System.Data.DbType.String);
				parameters[12].Value = documentBody.ItemKeyId;
				parameters[12].Size = 25;

				parameters[13] = new SqliteParameter("@p_itemGroupId", System.Data.DbType.Int32);
				parameters[13].Value = documentBody.ItemGroupId;

				parameters[14] = new SqliteParameter("@p_itemDescription", System.Data.DbType.String);
				parameters[14].Value = documentBody.ItemDescription;
				parameters[14].Size = 40;

				parameters[15] = new SqliteParameter("@p_itemType", System.Data.DbType.Int32);
				parameters[15].Value = documentBody.ItemType;

				// Decimal parameters set Size = 12 up to TotalDiscounts and again for the tax,
				// second-tax and measure amounts. Those from HoldingTaxValue through
				// AverageCostPrice leave Size unset.
				parameters[16] = new SqliteParameter("@p_quantity", System.Data.DbType.Decimal);
				parameters[16].Value = documentBody.Quantity;
				parameters[16].Size = 12;


				parameters[17] = new SqliteParameter("@p_retailPrice", System.Data.DbType.Decimal);
				parameters[17].Value = documentBody.RetailPrice;
				parameters[17].Size = 12;


				parameters[18] = new SqliteParameter("@p_taxId", System.Data.DbType.Int32);
				parameters[18].Value = documentBody.TaxId;

				parameters[19] = new SqliteParameter("@p_taxValue", System.Data.DbType.Decimal);
				parameters[19].Value = documentBody.TaxValue;
				parameters[19].Size = 12;


				// Discount is bound as a String with Size 20, while DiscountValue and the three
				// DiscountPercent fields are bound as Decimal.
				parameters[20] = new SqliteParameter("@p_discount", System.Data.DbType.String);
				parameters[20].Value = documentBody.Discount;
				parameters[20].Size = 20;


				parameters[21] = new SqliteParameter("@p_discountValue", System.Data.DbType.Decimal);
				parameters[21].Value = documentBody.DiscountValue;
				parameters[21].Size = 12;


				parameters[22] = new SqliteParameter("@p_totalIncome", System.Data.DbType.Decimal);
				parameters[22].Value = documentBody.TotalIncome;
				parameters[22].Size = 12;


				parameters[23] = new SqliteParameter("@p_totalTaxes", System.Data.DbType.Decimal);
				parameters[23].Value = documentBody.TotalTaxes;
				parameters[23].Size = 12;


				parameters[24] = new SqliteParameter("@p_totalDiscounts", System.Data.DbType.Decimal);
				parameters[24].Value = documentBody.TotalDiscounts;
				parameters[24].Size = 12;


				parameters[25] = new SqliteParameter("@p_total", System.Data.DbType.Decimal);
				parameters[25].Value = documentBody.Total;
				parameters[25].Size = 12;


				parameters[26] = new SqliteParameter("@p_paymentType", System.Data.DbType.Int32);
				parameters[26].Value = documentBody.PaymentType;

				// Deleted is declared as DbType.Boolean; SQLite itself has no separate boolean
				// storage class.
				parameters[27] = new SqliteParameter("@p_deleted", System.Data.DbType.Boolean);
				parameters[27].Value = documentBody.Deleted;

				parameters[28] = new SqliteParameter("@p_orderNumber", System.Data.DbType.Int32);
				parameters[28].Value = documentBody.OrderNumber;

				parameters[29] = new SqliteParameter("@p_creationDate", System.Data.DbType.DateTime);
				parameters[29].Value = documentBody.CreationDate;

				parameters[30] = new SqliteParameter("@p_closeDate", System.Data.DbType.DateTime);
				// The entity property is ClosedDate, while the column and placeholder are
				// CloseDate and @p_closeDate.
				parameters[30].Value = documentBody.ClosedDate;

				parameters[31] = new SqliteParameter("@p_deletedDate", System.Data.DbType.DateTime);
				parameters[31].Value = documentBody.DeletedDate;

				parameters[32] = new SqliteParameter("@p_terminal", System.Data.DbType.Int32);
				parameters[32].Value = documentBody.Terminal;

                parameters[33] = new SqliteParameter("@p_numDocCX", System.Data.DbType.Int32);
                parameters[33].Value = documentBody.NumDocCX;

                parameters[34] = new SqliteParameter("@p_bar", System.Data.DbType.Int32);
                parameters[34].Value = documentBody.Bar;

                parameters[35] = new SqliteParameter("@p_documentTypeId", System.Data.DbType.Int32);
                parameters[35].Value = documentBody.DocumentTypeId;

                parameters[36] = new SqliteParameter("@p_idShop", System.Data.DbType.Int32);
				parameters[36].Value = documentBody.IdShop;

				parameters[37] = new SqliteParameter("@p_reasonsCancellation", System.Data.DbType.Int32);
				parameters[37].Value = documentBody.ReasonsCancellation;

				parameters[38] = new SqliteParameter("@p_observation", System.Data.DbType.String);
				parameters[38].Value = documentBody.Observation;

				parameters[39] = new SqliteParameter("@p_isOffer", System.Data.DbType.Int32);
				// IsOffer is cast to Int32 before binding, so the IsOffer column receives the
				// integer value of whatever type the entity uses.
				parameters[39].Value = (System.Int32)documentBody.IsOffer;

				parameters[40] = new SqliteParameter("@p_sortKey", System.Data.DbType.Int32);
				parameters[40].Value = documentBody.SortKey;

				parameters[41] = new SqliteParameter("@p_holdingTaxValue", System.Data.DbType.Decimal);
				parameters[41].Value = documentBody.HoldingTaxValue;

				parameters[42] = new SqliteParameter("@p_totalHoldingTaxes", System.Data.DbType.Decimal);
				parameters[42].Value = documentBody.TotalHoldingTaxes;

				parameters[43] = new SqliteParameter("@p_currencyId", System.Data.DbType.Int32);
				parameters[43].Value = documentBody.CurrencyId;

				parameters[44] = new SqliteParameter("@p_currencyRate", System.Data.DbType.Decimal);
				parameters[44].Value = documentBody.CurrencyRate;

				parameters[45] = new SqliteParameter("@p_paymentDivisionDiscount", System.Data.DbType.Decimal);
				parameters[45].Value = documentBody.PaymentDivisionDiscount;

				parameters[46] = new SqliteParameter("@p_serviceTaxValue", System.Data.DbType.Decimal);
				parameters[46].Value = documentBody.ServiceTaxValue;

				parameters[47] = new SqliteParameter("@p_serviceTaxUserId", System.Data.DbType.Int32);
				parameters[47].Value = documentBody.ServiceTaxUserId;

				// DocumentGuid and ParentGuid are both in the SET list. Changing either one on the
				// entity therefore changes the stored value on the next update, while Guid stays
				// fixed because it is only the match key.
				parameters[48] = new SqliteParameter("@p_documentGuid", System.Data.DbType.String);
				parameters[48].Value = documentBody.DocumentGuid;

				// This is the WHERE key. It has no SET entry, unlike the DocumentGuid and
				// ParentGuid parameters on either side of it.
				parameters[49] = new SqliteParameter("@p_guid", System.Data.DbType.String);
				parameters[49].Value = documentBody.Guid;

				parameters[50] = new SqliteParameter("@p_parentGuid", System.Data.DbType.String);
				parameters[50].Value = documentBody.ParentGuid;

				parameters[51] = new SqliteParameter("@p_netPrice", System.Data.DbType.Decimal);
				parameters[51].Value = documentBody.NetPrice;

				parameters[52] = new SqliteParameter("@p_originWarehouse", System.Data.DbType.Int32);
				parameters[52].Value = documentBody.OriginWarehouse;

				parameters[53] = new SqliteParameter("@p_destinationWarehouse", System.Data.DbType.Int32);
				parameters[53].Value = documentBody.DestinationWarehouse;

				parameters[54] = new SqliteParameter("@p_discountPercent1", System.Data.DbType.Decimal);
				parameters[54].Value = documentBody.DiscountPercent1;

				parameters[55] = new SqliteParameter("@p_discountPercent2", System.Data.DbType.Decimal);
				parameters[55].Value = documentBody.DiscountPercent2;

				parameters[56] = new SqliteParameter("@p_discountPercent3", System.Data.DbType.Decimal);
				parameters[56].Value = documentBody.DiscountPercent3;

				parameters[57] = new SqliteParameter("@p_totalNetAmount", System.Data.DbType.Decimal);
				parameters[57].Value = documentBody.TotalNetAmount;

				parameters[58] = new SqliteParameter("@p_totalTaxAmount", System.Data.DbType.Decimal);
				parameters[58].Value = documentBody.TotalTaxAmount;

				parameters[59] = new SqliteParameter("@p_totalAmount", System.Data.DbType.Decimal);
				parameters[59].Value = documentBody.TotalAmount;

				parameters[60] = new SqliteParameter("@p_taxPointDate", System.Data.DbType.DateTime);
				parameters[60].Value = documentBody.TaxPointDate;

				parameters[61] = new SqliteParameter("@p_headerDiscountAmount", System.Data.DbType.Decimal);
				parameters[61].Value = documentBody.HeaderDiscountAmount;

                parameters[62] = new SqliteParameter("@p_commission", System.Data.DbType.Int32);
                parameters[62].Value = documentBody.Commission;

				parameters[63] = new SqliteParameter("@p_stockFlow", System.Data.DbType.Int32);
				parameters[63].Value = documentBody.StockFlow;

				parameters[64] = new SqliteParameter("@p_stockBehavior", System.Data.DbType.Int32);
				parameters[64].Value = documentBody.StockBehavior;

				parameters[65] = new SqliteParameter("@p_lastCostPrice", System.Data.DbType.Decimal);
				parameters[65].Value = documentBody.LastCostPrice;

				parameters[66] = new SqliteParameter("@p_averageCostPrice", System.Data.DbType.Decimal);
				parameters[66].Value = documentBody.AverageCostPrice;

                parameters[67] = new SqliteParameter("@p_taxAmount", System.Data.DbType.Decimal);
                parameters[67].Value = documentBody.TaxAmount;
                parameters[67].Size = 12;

                parameters[68] = new SqliteParameter("@p_secondTaxAmount", System.Data.DbType.Decimal);
                parameters[68].Value = documentBody.SecondTaxAmount;
                parameters[68].Size = 12;

                parameters[69] = new SqliteParameter("@p_secondTaxId", System.Data.DbType.Int32);
                parameters[69].Value = documentBody.SecondTaxId;

                parameters[70] = new SqliteParameter("@p_secondTaxValue", System.Data.DbType.Decimal);
                parameters[70].Value = documentBody.SecondTaxValue;
                parameters[70].Size = 12;

				parameters[71] = new SqliteParameter("@p_measure1", System.Data.DbType.Decimal);
				parameters[71].Value = documentBody.Measure1;
				parameters[71].Size = 12;

				parameters[72] = new SqliteParameter("@p_measure2", System.Data.DbType.Decimal);
				parameters[72].Value = documentBody.Measure2;
				parameters[72].Size = 12;

				parameters[73] = new SqliteParameter("@p_measure3", System.Data.DbType.Decimal);
				parameters[73].Value = documentBody.Measure3;
				parameters[73].Size = 12;

				//execute
				return this.ExecuteCommand (cmd, parameters);
		  }
		  catch (System.Exception e)
		  {
			   // The exception is logged before it is rethrown, so the failure is recorded even if
			   // a caller later catches and handles it. The caller still receives the same
			   // exception object.
			   Log.Write(e);
			   throw e;
		  }
		}

		/// <summary>
		/// Deletes by the numeric Id alone and ignores every other property of documentBody. A body
		/// with only Id set is therefore enough to remove its row from dataTable.
		/// </summary>
		public System.Int32 DocumentBodyDelete(RalnoRa.Entities.DocumentBodyBE documentBody, System.String dataTable)
		{
		  SqliteParameter[] parameters = new SqliteParameter[1];
		  System.String cmd = "Delete from " + dataTable + " \n ";
		  cmd += "    Where \n ";
		  cmd += "        Id = @p_id;";
		  
		  try
		  {
				// The Int32 binding here matches the Id = @p_id filter in the statement above.
				parameters[0] = new SqliteParameter("@p_id", System.Data.DbType.Int32);
				parameters[0].Value = documentBody.Id;

				//execute
				return this.ExecuteCommand (cmd, parameters);
		  }
		  catch (System.Exception e)
		  {
			   // Failures take the same path as in the update: they are logged, then the same
			   // exception is rethrown.
			   Log.Write(e);
			   throw e;
		  }
		}

		/// <summary>
		/// Removes the child rows of documentBody: rows whose ParentGuid equals this entity's own
		/// Guid, limited to ItemType 18. The entity's ParentGuid property plays no part. For
		/// example, with Guid "A", rows with ParentGuid "A" and ItemType 18 are deleted, while rows
		/// with ParentGuid "A" and any other ItemType stay.
		/// </summary>
		public System.Int32 DocumentBodyDeleteByParentGuid(RalnoRa.Entities.DocumentBodyBE documentBody, System.String dataTable)
		{
		  SqliteParameter[] parameters = new SqliteParameter[1];
		  System.String cmd = "Delete from " + dataTable + " \n ";
		  cmd += "    Where \n ";
		  // The ItemType 18 condition is written as a literal in the SQL text rather than bound.
		  // Changing which child type is removed means editing this string.
		  cmd += "        ParentGuid = @p_parentGuid AND ItemType = 18;";
		  
		  try
		  {
				// The parameter is declared as DbType.String, the same way the update binds
				// ParentGuid.
				parameters[0] = new SqliteParameter("@p_parentGuid", System.Data.DbType.String);
				// The value is the entity's Guid, not its ParentGuid, because the filter selects
				// rows that name this entity as their parent. If documentBody.Guid matches no
				// row's ParentGuid, nothing is deleted.
				parameters[0].Value = documentBody.Guid;

				//execute
				return this.ExecuteCommand (cmd, parameters);
		  }
		  catch (System.Exception e)
		  {
			   // As in the other two methods, the exception is logged and then passed on unchanged
			   // to the caller.
			   Log.Write(e);
			   throw e;
		  }
		}
	}
}
