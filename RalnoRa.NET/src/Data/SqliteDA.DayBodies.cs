/*
 * Loads document line records from the SQLite store for the SqliteDA data-access class.
 * GetAllDayDocumentBody selects every column from a caller-named lines table joined to
 * XConfigDocumentsTypes, filters with the WHERE text from GetBodysConditions, and copies each row
 * into a DocumentBodyBE. ENVIA builds one large query over this terminal's TmpDocumentsBodys table
 * by replacing placeholder tokens with session, shift, board, terminal and entity values. That
 * query matches each pending line to TmpDocumentsTables and to item, group, unit, board and user
 * settings, and every returned row is stamped with a newly taken order counter. Both methods catch
 * exceptions, log them through Log.Write and return a fallback value instead of rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
	/// <summary>
	/// Classe com utilitários para a base de dados Sqlite
	/// </summary>
	public partial class SqliteDA : ISqlDA
	{

		/// <summary>
		/// Returns an empty list when the query yields no table, a filled list otherwise, and null
		/// if anything throws, including a single bad conversion in any row, so callers must treat
		/// null and empty differently. The dataTable argument is pasted in as the table name both
		/// in FROM and in the join condition, so it must name a table that has a DocumentTypeId
		/// column.
		/// </summary>
		public List<DocumentBodyBE> GetAllDayDocumentBody(string dataTable, DocumentSelectionCriteria criteria)
		{
			try
			{
				// The text from GetBodysConditions(criteria) sits between the join and the ORDER
				// BY, so it has to start with its own WHERE keyword or be empty. Rows come back
				// sorted by CreationDate, ascending.
				string _SQL = "SELECT * FROM " + dataTable + "  Left Join XConfigDocumentsTypes on XConfigDocumentsTypes.Id = " + dataTable + ".DocumentTypeId " + GetBodysConditions(criteria) + " ORDER BY CreationDate;";

				// The SQL text is handed to the shared Db.CurrentDatabase connection as is, with
				// no parameters.
				var _dataTable = Db.CurrentDatabase.GetDataTable(_SQL);

				List<DocumentBodyBE> list = new List<DocumentBodyBE>();
				// A null result from GetDataTable is not treated as an error and simply produces
				// the empty list.
				if (_dataTable != null)
				{
					// One DocumentBodyBE is built per row, and rows are added in the order the
					// query returned them, which is creation-date order.
					for (int i = 0; i < _dataTable.Rows.Count; i++)
					{
						DocumentBodyBE be = new DocumentBodyBE();
						DataRow row = _dataTable.Rows[i];
						// Id is the only column converted without a null check, so a row with a
						// null Id throws and the whole call returns null.
						be.Id = Convert.ToInt32(row["Id"]);
						// Each optional column is assigned only when it is not null, so a null
						// column leaves the property at whatever default DocumentBodyBE gives it.
						// Values are converted from their string form, so columns stored as text
						// or as numbers are both accepted.
						if (!row.IsNull("Session"))
							be.Session = Convert.ToInt32(row["Session"].ToString());
						if (!row.IsNull("Shift"))
							be.Shift = Convert.ToInt32(row["Shift"].ToString());
						if (!row.IsNull("SaleZoneAreaObjectId"))
							be.SaleZoneAreaObjectId = Convert.ToInt32(row["SaleZoneAreaObjectId"].ToString());
						if (!row.IsNull("DocumentTypeId"))
							be.DocumentTypeId = Convert.ToInt32(row["DocumentTypeId"].ToString());
						if (!row.IsNull("SerieId"))
							be.SerieId = Convert.ToInt32(row["SerieId"].ToString());
						if (!row.IsNull("Number"))
							be.Number = Convert.ToInt32(row["Number"].ToString());
						if (!row.IsNull("SessionDate"))
							be.SessionDate = Convert.ToDateTime(row["SessionDate"].ToString());
						if (!row.IsNull("CreationUserId"))
							be.CreationUserId = Convert.ToInt32(row["CreationUserId"].ToString());
						if (!row.IsNull("CloseUserId"))
							be.CloseUserId = Convert.ToInt32(row["CloseUserId"].ToString());
						if (!row.IsNull("SortNumber"))
							be.SortNumber = Convert.ToInt32(row["SortNumber"].ToString());
						if (!row.IsNull("SortLevel"))
							be.SortLevel = Convert.ToInt32(row["SortLevel"].ToString());
						if (!row.IsNull("EntityKeyId"))
							be.EntityKeyId = row["EntityKeyId"].ToString();
						if (!row.IsNull("ItemKeyId"))
							be.ItemKeyId = row["ItemKeyId"].ToString();
						if (!row.IsNull("ItemGroupId"))
							be.ItemGroupId = Convert.ToInt32(row["ItemGroupId"].ToString());
						if (!row.IsNull("ItemDescription"))
							be.ItemDescription = row["ItemDescription"].ToString();
						if (!row.IsNull("ItemType"))
							be.ItemType = Convert.ToInt32(row["ItemType"].ToString());
						// Decimal columns go through StringUtils.StringToDecimal rather than
						// Convert, so the way their text is parsed depends on that helper.
						if (!row.IsNull("Quantity"))
							be.Quantity = StringUtils.StringToDecimal(row["Quantity"].ToString());
						if (!row.IsNull("RetailPrice"))
							be.RetailPrice = StringUtils.StringToDecimal(row["RetailPrice"].ToString());
						if (!row.IsNull("TaxId"))
							be.TaxId = Convert.ToInt32(row["TaxId"].ToString());
						if (!row.IsNull("TaxValue"))
							be.TaxValue = StringUtils.StringToDecimal(row["TaxValue"].ToString());
						if (!row.IsNull("Discount"))
							be.Discount = row["Discount"].ToString();
						if (!row.IsNull("DiscountValue"))
							be.DiscountValue = StringUtils.StringToDecimal(row["DiscountValue"].ToString());
						if (!row.IsNull("TotalIncome"))
							be.TotalIncome = StringUtils.StringToDecimal(row["TotalIncome"].ToString());
						if (!row.IsNull("TotalTaxes"))
							be.TotalTaxes = StringUtils.StringToDecimal(row["TotalTaxes"].ToString());
						if (!row.IsNull("TotalDiscounts"))
							be.TotalDiscounts = StringUtils.StringToDecimal(row["TotalDiscounts"].ToString());
						if (!row.IsNull("Total"))
							be.Total = StringUtils.StringToDecimal(row["Total"].ToString());
						if (!row.IsNull("PaymentType"))
							be.PaymentType = Convert.ToInt32(row["PaymentType"].ToString());
						// Convert.ToBoolean on a string accepts only True or False, in any letter
						// case. Stored text such as 1 would throw, and the method would return
						// null.
						if (!row.IsNull("Deleted"))
							be.Deleted = Convert.ToBoolean(row["Deleted"].ToString());
						if (!row.IsNull("OrderNumber"))
							be.OrderNumber = Convert.ToInt32(row["OrderNumber"].ToString());
						if (!row.IsNull("CreationDate"))
							be.CreationDate = Convert.ToDateTime(row["CreationDate"].ToString());
						// The CloseDate column fills the property named ClosedDate.
						if (!row.IsNull("CloseDate"))
							be.ClosedDate = Convert.ToDateTime(row["CloseDate"].ToString());
						if (!row.IsNull("DeletedDate"))
							be.DeletedDate = Convert.ToDateTime(row["DeletedDate"].ToString());
						if (!row.IsNull("Terminal"))
							be.Terminal = Convert.ToInt32(row["Terminal"].ToString());
						if (!row.IsNull("NumDocCX"))
							be.NumDocCX = Convert.ToInt32(row["NumDocCX"].ToString());
						if (!row.IsNull("Bar"))
							be.Bar = Convert.ToInt32(row["Bar"].ToString());
						if (!row.IsNull("IdShop"))
							be.IdShop = Convert.ToInt32(row["IdShop"].ToString());
						if (!row.IsNull("ReasonsCancellation"))
							be.ReasonsCancellation = Convert.ToInt32(row["ReasonsCancellation"].ToString());
						if (!row.IsNull("Observation"))
							be.Observation = row["Observation"].ToString();
						// The stored text 2 maps to OfferMethod.Automatic and 1 maps to
						// OfferMethod.Manual. Any other non-null value, 0 for example, maps to
						// None, and a null column leaves IsOffer unchanged.
						if (!row.IsNull("IsOffer"))
						{
							string dbOfferMethod = row["IsOffer"].ToString();
							if (dbOfferMethod == "2")
								be.IsOffer = OfferMethod.Automatic;
							else if (dbOfferMethod == "1")
								be.IsOffer = OfferMethod.Manual;
							else be.IsOffer = OfferMethod.None;
						}
						if (!row.IsNull("SortKey"))
							be.SortKey = Convert.ToInt32(row["SortKey"].ToString());
						if (!row.IsNull("HoldingTaxValue"))
							be.HoldingTaxValue = StringUtils.StringToDecimal(row["HoldingTaxValue"].ToString());
						if (!row.IsNull("TotalHoldingTaxes"))
							be.TotalHoldingTaxes = StringUtils.StringToDecimal(row["TotalHoldingTaxes"].ToString());
						if (!row.IsNull("CurrencyId"))
							be.CurrencyId = Convert.ToInt32(row["CurrencyId"].ToString());
						if (!row.IsNull("CurrencyRate"))
							be.CurrencyRate = StringUtils.StringToDecimal(row["CurrencyRate"].ToString());
						if (!row.IsNull("PaymentDivisionDiscount"))
							be.PaymentDivisionDiscount = StringUtils.StringToDecimal(row["PaymentDivisionDiscount"].ToString());
						if (!row.IsNull("ServiceTaxValue"))
							be.ServiceTaxValue = StringUtils.StringToDecimal(row["ServiceTaxValue"].ToString());
						if (!row.IsNull("ServiceTaxUserId"))
							be.ServiceTaxUserId = Convert.ToInt32(row["ServiceTaxUserId"].ToString());
						// The three Guid columns also skip empty strings, because new Guid with an
						// empty string would throw. Any non-empty text must still be in a valid
						// Guid format.
						if (!row.IsNull("DocumentGuid") && !string.IsNullOrEmpty(row["DocumentGuid"].ToString()))
							be.DocumentGuid = new Guid(row["DocumentGuid"].ToString());
						if (!row.IsNull("Guid") && !string.IsNullOrEmpty(row["Guid"].ToString()))
							be.Guid = new Guid(row["Guid"].ToString());
						if (!row.IsNull("ParentGuid") && !string.IsNullOrEmpty(row["ParentGuid"].ToString()))
							be.ParentGuid = new Guid(row["ParentGuid"].ToString());
						if (!row.IsNull("NetPrice"))
							be.NetPrice = StringUtils.StringToDecimal(row["NetPrice"].ToString());
						if (!row.IsNull("OriginWarehouse"))
							be.OriginWarehouse = Convert.ToInt32(row["OriginWarehouse"].ToString());
						if (!row.IsNull("DestinationWarehouse"))
							be.DestinationWarehouse = Convert.ToInt32(row["DestinationWarehouse"].ToString());
						if (!row.IsNull("DiscountPercent1"))
							be.DiscountPercent1 = StringUtils.StringToDecimal(row["DiscountPercent1"].ToString());
						if (!row.IsNull("DiscountPercent2"))
							be.DiscountPercent2 = StringUtils.StringToDecimal(row["DiscountPercent2"].ToString());
						if (!row.IsNull("DiscountPercent3"))
							be.DiscountPercent3 = StringUtils.StringToDecimal(row["DiscountPercent3"].ToString());
						if (!row.IsNull("TotalNetAmount"))
							be.TotalNetAmount = StringUtils.StringToDecimal(row["TotalNetAmount"].ToString());
						if (!row.IsNull("TotalTaxAmount"))
							be.TotalTaxAmount = StringUtils.StringToDecimal(row["TotalTaxAmount"].ToString());
						if (!row.IsNull("TotalAmount"))
							be.TotalAmount = StringUtils.StringToDecimal(row["TotalAmount"].ToString());
						// TaxPointDate is the only field with an explicit fallback: a null column
						// sets it to 1 January 1900 instead of leaving the default.
						if (!row.IsNull("TaxPointDate"))
							be.TaxPointDate = Convert.ToDateTime(row["TaxPointDate"].ToString());
						else be.TaxPointDate = new DateTime(1900, 1, 1);
						if (!row.IsNull("HeaderDiscountAmount"))
							be.HeaderDiscountAmount = StringUtils.StringToDecimal(row["HeaderDiscountAmount"].ToString());
						if (!row.IsNull("Commission"))
							be.Commission = StringUtils.StringToDecimal(row["Commission"].ToString());
						if (!row.IsNull("StockFlow"))
							be.StockFlow = Convert.ToInt32(row["StockFlow"].ToString());
						if (!row.IsNull("StockBehavior"))
							be.StockBehavior = Convert.ToInt32(row["StockBehavior"].ToString());
						if (!row.IsNull("LastCostPrice"))
							be.LastCostPrice = StringUtils.StringToDecimal(row["LastCostPrice"].ToString());
						if (!row.IsNull("AverageCostPrice"))
							be.AverageCostPrice = StringUtils.StringToDecimal(row["AverageCostPrice"].ToString());
						if (!row.IsNull("TaxAmount"))
							be.TaxAmount = StringUtils.StringToDecimal(row["TaxAmount"].ToString());
						if (!row.IsNull("SecondTaxAmount"))
							be.SecondTaxAmount = StringUtils.StringToDecimal(row["SecondTaxAmount"].ToString());
						if (!row.IsNull("SecondTaxId"))
							be.SecondTaxId = Convert.ToInt32(row["SecondTaxId"].ToString());
						if (!row.IsNull("SecondTaxValue"))
							be.SecondTaxValue = StringUtils.StringToDecimal(row["SecondTaxValue"].ToString());
						if (!row.IsNull("Measure1"))
							be.Measure1 = StringUtils.StringToDecimal(row["Measure1"].ToString());
						if (!row.IsNull("Measure2"))
							be.Measure2 = StringUtils.StringToDecimal(row["Measure2"].ToString());
						if (!row.IsNull("Measure3"))
							be.Measure3 = StringUtils.StringToDecimal(row["Measure3"].ToString());
						// The entity is added only after every column has converted, so a failure
						// midway never leaves a half-filled item in the list.
						list.Add(be);
					}
					return list;
				}
				return list;
			}
			catch (Exception e)
			{
				// Any exception is logged and the caller gets null, not a partial list.
				Log.Write(e);
				return null;
			}
		}


		/// <summary>
		/// Obtém as linhas do documento a enviar
		/// </summary>
		/// <param name="boardNumber">Talao</param>
		/// <param name="userId">Utilizador</param>
		/// <param name="entityKeyId">Entidade</param>
		/// <param name="xconf">XConfig</param>
		/// <param name="terminal">Terminal</param>
		public DataTable ENVIA(int boardNumber, int userId, string entityKeyId, ref XConfigBE xconf, int terminal)
		{
			// Builds the lines of the current board to send. The query covers pending rows in
			// TmpDocumentsBodys for this machine's IniFile.Terminal and boardNumber, and can be
			// narrowed further by the terminal argument. A null entityKeyId becomes an empty
			// string and its single quotes are doubled before it is inlined as a SQL literal.
			// xconf is passed by ref because its OrderCounter is updated when rows are found. The
			// method never returns null: a null result or an exception both yield an empty
			// DataTable.
			DataTable table = new DataTable();
			// In the result, new-prefixed columns hold the pending line's values, ex-prefixed
			// columns hold the matching TmpDocumentsTables row, and del columns and HasDeleted are
			// constant placeholders. Since the join already requires equal SortKey, HasExistent
			// comes out 1 when a TmpDocumentsTables row matched and 0 when none did. Commission
			// takes the first positive value among item, group and user, else 0; an item at 0 with
			// a group at 5 gives 5. The WHERE clause keeps positive quantities, and negative ones
			// only when they match an existing row. Group By CurrentId keeps one row per pending
			// line.
			string _SQL = "select " +
					"TmpDocumentsBodys<<TERMINAL>>.Id as CurrentId, " +
					"0 as newId, " +
					"<<SESSIONNUMBER>> as Session, " +
					"<<SHIFT>> as Shift, " +
					"<<SALEZONEAREAOBJECTID>> as SaleZoneAreaObjectId, " +
					"1 as SerieId, " +
					"<<TERMINAL>> as Terminal, " +
					"1 as NumDocCX, " +
					"1 as Number, " +
					"TmpDocumentsBodys<<TERMINAL>>.OrderNumber as OrderNumber, " +
					"datetime('<<SESSIONDATE>>') as SessionDate, " +
					"TmpDocumentsBodys<<TERMINAL>>.CreationUserId as CreationUserId, " +
					"TmpDocumentsBodys<<TERMINAL>>.Guid as Guid, " +
					"TmpDocumentsBodys<<TERMINAL>>.TaxPointDate as TaxPointDate, " +
					"datetime('<<SESSIONDATE>>') as CreationDate, " +
					"1 as SortNumber, " +
					"TmpDocumentsBodys<<TERMINAL>>.SortLevel as SortLevel, " +
					"'<<ENTITYKEYID>>' as EntityKeyId, " +
					"TmpDocumentsBodys<<TERMINAL>>.ItemKeyId, " +
					"TmpDocumentsBodys<<TERMINAL>>.ItemGroupId, " +
					"TmpDocumentsBodys<<TERMINAL>>.ItemDescription, " +
					"TmpDocumentsBodys<<TERMINAL>>.ItemType, " +
					"TmpDocumentsBodys<<TERMINAL>>.TaxId, " +
					"TmpDocumentsBodys<<TERMINAL>>.TaxValue, " +
					"TmpDocumentsBodys<<TERMINAL>>.TaxAmount, " +
					"TmpDocumentsBodys<<TERMINAL>>.SecondTaxAmount, " +
					"TmpDocumentsBodys<<TERMINAL>>.SecondTaxId, " +
					"TmpDocumentsBodys<<TERMINAL>>.SecondTaxValue, " +
					"TmpDocumentsBodys<<TERMINAL>>.Discount as Discount, " +
					"round(TmpDocumentsBodys<<TERMINAL>>.DiscountValue + 0.000000,6) as DiscountValue, " +
					"1 as PaymentType, " +
					"ifnull(TmpDocumentsBodys<<TERMINAL>>.CurrencyId, 1) as CurrencyId, " +
					"round(TmpDocumentsBodys<<TERMINAL>>.CurrencyRate,6) as CurrencyRate, " +
					"round(TmpDocumentsBodys<<TERMINAL>>.Quantity,6) as  Quantity, " +
					"round(TmpDocumentsBodys<<TERMINAL>>.Quantity,6) as newQuantity, " +
					"TmpDocumentsBodys<<TERMINAL>>.RetailPrice, " +
					"round(TmpDocumentsBodys<<TERMINAL>>.TotalIncome + 0.000000,6) as newTotalIncome, " +
					"round(TmpDocumentsBodys<<TERMINAL>>.TotalTaxes + 0.000000,6)  as newTotalTaxes, " +
					"round(TmpDocumentsBodys<<TERMINAL>>.TotalDiscounts + 0.000000,6) as newTotalDiscounts, " +
					"round(TmpDocumentsBodys<<TERMINAL>>.Total + 0.000000,6) as newTotal, " +
					"ifnull(TmpDocumentsBodys<<TERMINAL>>.Bar,0) as Bar, " +
					"ifnull(TmpDocumentsBodys<<TERMINAL>>.ReasonsCancellation,0) as ReasonsCancellation, " +
					"ifnull(TmpDocumentsBodys<<TERMINAL>>.Observation,'') as Observation, " +
					"ifnull(TmpDocumentsBodys<<TERMINAL>>.IsOffer,0) as IsOffer, " +
					"cast(TmpDocumentsBodys<<TERMINAL>>.Deleted as bit) newDeleted, " +
					"cast(0 as bit) as Deleted, " +
					"case when cast(TmpDocumentsBodys<<TERMINAL>>.Deleted as bit) = 1 then " +
						"datetime('<<SESSIONDATE>>') " +
					"else " +
						"null " +
					"end as DeletedDate, " +
					"ifnull(TmpDocumentsBodys<<TERMINAL>>.SortKey,0) as SortKey, " +
					"TmpDocumentsBodys<<TERMINAL>>.ServiceTaxValue, " +
					"TmpDocumentsBodys<<TERMINAL>>.ServiceTaxUserId, " +
					"TmpDocumentsBodys<<TERMINAL>>.ParentGuid, " +
					"TmpDocumentsBodys<<TERMINAL>>.LastCostPrice, " +
					"TmpDocumentsBodys<<TERMINAL>>.AverageCostPrice, " +
					"TmpDocumentsTables.Id as exId, " +
					"ifnull(TmpDocumentsTables.CurrencyId, 1) as exCurrencyId, " +
					"round(TmpDocumentsTables.CurrencyRate,6) as exCurrencyRate, " +
					"round(TmpDocumentsTables.Quantity,6) as exQuantity, " +
					"round(TmpDocumentsTables.TotalIncome + 0.000000,6) as exTotalIncome, " +
					"round(TmpDocumentsTables.TotalTaxes  + 0.000000,6) as exTotalTaxes, " +
					"round(TmpDocumentsTables.TotalDiscounts + 0.000000,6) as exTotalDiscounts, " +
					"round(TmpDocumentsTables.Total + 0.000000,6) as exTotal, " +
					"cast(TmpDocumentsTables.Deleted as bit) exDeleted, " +
					"TmpDocumentsTables.CreationUserId as exCreationUserId, " +
					"TmpDocumentsTables.Guid as exGuid, " +
					"TmpDocumentsTables.TaxPointDate as exTaxPointDate, " +
					"TmpDocumentsTables.ParentGuid as ParentGuid, " +
					"null as delId, " +
					"null as delCurrencyId, " +
					"null as delCurrencyRate, " +
					"null as delQuantity, " +
					"null as delTotalIncome, " +
					"null as delTotalTaxes, " +
					"null as delTotalDiscounts, " +
					"null as delTotal, " +
					"null as delDeleted, " +
					"case when TmpDocumentsTables.Quantity is null or Items.GroupOnOrders = 0 and TmpDocumentsTables.SortKey <> TmpDocumentsBodys<<TERMINAL>>.SortKey then " +
						"case when TmpDocumentsTables.SortKey = TmpDocumentsBodys<<TERMINAL>>.SortKey then " +
						"1 " +
						"else " +
					"	0 " +
						"end " +
					"else	1 " +
					"end as HasExistent, " +
					"0 as HasDeleted, " +
					"ifnull(Items.FollowItem,1) as FollowItem, " +
					"ifnull(Items.Printer1,0) as Printer1, " +
					"ifnull(Items.Printer2,0) as Printer2, " +
					"ifnull(Items.Printer3,0) as Printer3, " +
					"ifnull(Items.Printer4,0) as Printer4, " +
					"ifnull(Items.Printer5,0) as Printer5, " +
					"ifnull(Items.Printer6,0) as Printer6, " +
					"ifnull(Items.Printer7,0) as Printer7, " +
					"ifnull(Items.Printer8,0) as Printer8, " +
					"ifnull(Items.Printer9,0) as Printer9, " +
					"ifnull(Items.Printer10,0) as Printer10, " +
					"ifnull(Items.Printer11,0) as Printer11, " +
					"ifnull(Items.Printer12,0) as Printer12, " +
					"ifnull(Items.Printer13,0) as Printer13, " +
					"ifnull(Items.Printer14,0) as Printer14, " +
					"ifnull(Items.Printer15,0) as Printer15, " +
					"ifnull(Items.Printer16,0) as Printer16, " +
					"ifnull(Items.Printer17,0) as Printer17, " +
					"ifnull(Items.Printer18,0) as Printer18, " +
					"ifnull(Items.Printer19,0) as Printer19, " +
					"ifnull(Items.Printer20,0) as Printer20, " +
					"ifnull(szaoConfig.XPrinter1,0) as XTPrinter1, " +
					"ifnull(szaoConfig.XPrinter2,0) as XTPrinter2, " +
					"ifnull(szaoConfig.XPrinter3,0) as XTPrinter3, " +
					"ifnull(szaoConfig.XPrinter4,0) as XTPrinter4, " +
					"ifnull(szaoConfig.XPrinter5,0) as XTPrinter5, " +
					"ifnull(szaoConfig.XPrinter6,0) as XTPrinter6, " +
					"ifnull(szaoConfig.XPrinter7,0) as XTPrinter7, " +
					"ifnull(szaoConfig.XPrinter8,0) as XTPrinter8, " +
					"ifnull(szaoConfig.XPrinter9,0) as XTPrinter9, " +
					"ifnull(szaoConfig.XPrinter10,0) as XTPrinter10, " +
					"ifnull(szaoConfig.XPrinter11,0) as XTPrinter11, " +
					"ifnull(szaoConfig.XPrinter12,0) as XTPrinter12, " +
					"ifnull(szaoConfig.XPrinter13,0) as XTPrinter13, " +
					"ifnull(szaoConfig.XPrinter14,0) as XTPrinter14, " +
					"ifnull(szaoConfig.XPrinter15,0) as XTPrinter15, " +
					"ifnull(szaoConfig.XPrinter16,0) as XTPrinter16, " +
					"ifnull(szaoConfig.XPrinter17,0) as XTPrinter17, " +
					"ifnull(szaoConfig.XPrinter18,0) as XTPrinter18, " +
					"ifnull(szaoConfig.XPrinter19,0) as XTPrinter19, " +
					"ifnull(szaoConfig.XPrinter20,0) as XTPrinter20, " +
					"ifnull(Users.XPrinter1,0) as XUPrinter1, " +
					"ifnull(Users.XPrinter2,0) as XUPrinter2, " +
					"ifnull(Users.XPrinter3,0) as XUPrinter3, " +
					"ifnull(Users.XPrinter4,0) as XUPrinter4, " +
					"ifnull(Users.XPrinter5,0) as XUPrinter5, " +
					"ifnull(Users.XPrinter6,0) as XUPrinter6, " +
					"ifnull(Users.XPrinter7,0) as XUPrinter7, " +
					"ifnull(Users.XPrinter8,0) as XUPrinter8, " +
					"ifnull(Users.XPrinter9,0) as XUPrinter9, " +
					"ifnull(Users.XPrinter10,0) as XUPrinter10, " +
					"ifnull(Users.XPrinter11,0) as XUPrinter11, " +
					"ifnull(Users.XPrinter12,0) as XUPrinter12, " +
					"ifnull(Users.XPrinter13,0) as XUPrinter13, " +
					"ifnull(Users.XPrinter14,0) as XUPrinter14, " +
					"ifnull(Users.XPrinter15,0) as XUPrinter15, " +
					"ifnull(Users.XPrinter16,0) as XUPrinter16, " +
					"ifnull(Users.XPrinter17,0) as XUPrinter17, " +
					"ifnull(Users.XPrinter18,0) as XUPrinter18, " +
					"ifnull(Users.XPrinter19,0) as XUPrinter19, " +
					"ifnull(Users.XPrinter20,0) as XUPrinter20, " +
					"Items.GroupId, " +
					"ItemsGroups.Description as ItemGroupDescription, " +
					"ItemsGroups.DocumentsPrintingOrder, " +
					"ifnull(Items.GroupOnOrders,1) as GroupOnOrders, " +
					"ifnull(Items.LocalPrinting,0) as LocalPrinting, " +
					"ifnull(Items.GroupOnKitchen,1) as GroupOnKitchen, " +
					"ifnull(XConfigItemsUnits.Description,'') as ItemUnitDescriptionHolder, " +
					"ifnull(XConfigItemsUnits.ShortName,'') as ItemUnitHolder, " +
					"case when (Items.Commission > 0) then Items.Commission else " +
					"case when (ItemsGroups.Commission > 0) then ItemsGroups.Commission else " +
					"case when (Users.Commission > 0) then Users.Commission else 0 end end end as Commission, " +
					"ifnull(Items.ShortName1,'') as ShortName1, " +
					"ifnull(Items.ShortName2,'') as ShortName2, " +
					"ifnull(Items.ShortName3,'') as ShortName3, " +
					"ifnull(Items.ShortName4,'') as ShortName4, " +
					"ifnull(Items.ShortName5,'') as ShortName5, " +
					"Items.ProductionPrinter as ProductionPrinter, " +
                    "Items.PLU as PLU " +
					"from TmpDocumentsBodys<<TERMINAL>> " +
					"left join TmpDocumentsTables on " +
					"TmpDocumentsBodys<<TERMINAL>>.ItemKeyId = TmpDocumentsTables.ItemKeyId and " +
					"TmpDocumentsBodys<<TERMINAL>>.SortKey = TmpDocumentsTables.SortKey and " +
					"TmpDocumentsBodys<<TERMINAL>>.SaleZoneAreaObjectId = TmpDocumentsTables.SaleZoneAreaObjectId " +
					"left join Items on " +
						"TmpDocumentsBodys<<TERMINAL>>.ItemKeyId = Items.KeyId " +
					"left join XConfigSaleZonesAreaObjectsConfig szaoConfig on " +
					"<<SALEZONEAREAOBJECTID>> = szaoConfig.Id " +
					"left join Users on " +
						"TmpDocumentsBodys<<TERMINAL>>.CreationUserId = Users.Id " +
					"left join ItemsGroups on " +
						" Items.GroupId = ItemsGroups.Id " +
					"left join XConfigItemsUnits on " +
					"Items.UnitOfSale = XConfigItemsUnits.Id " +
					"Where TmpDocumentsBodys<<TERMINAL>>.SaleZoneAreaObjectId = <<SALEZONEAREAOBJECTID>> <<X64>>  " +
						"and (TmpDocumentsBodys<<TERMINAL>>.Quantity > 0 or (TmpDocumentsBodys<<TERMINAL>>.Quantity < 0 and TmpDocumentsTables.Quantity is not null)) " +
					"Group By CurrentId " +
					"Order by <<SORTMODE>>;";
			// In sort mode 0, rows sort first by the absolute SortLevel, so levels -2 and 2 tie.
			// For levels above 1 or below 0, ItemType 4 or 8 sorts first as 0 and other rows sort
			// by CurrentId. Levels 0 and 1 get null in that key, which makes them equal there.
			// Next comes the group's OrdersPrintingOrder, where null or 0 become 999998 and so go
			// last, then SortKey, then CurrentId. The inserted text holds <<TERMINAL>> tokens, so
			// this replacement must happen before the terminal substitution below.
			if (IniFile.TerminalConfiguration.DocumentSortMode == 0)
			{
				_SQL = _SQL.Replace("<<SORTMODE>>", " Abs(TmpDocumentsBodys<<TERMINAL>>.SortLevel)," +
					"CASE WHEN (TmpDocumentsBodys<<TERMINAL>>.SortLevel > 1 OR TmpDocumentsBodys<<TERMINAL>>.SortLevel < 0) THEN" +
					 " CASE" +
						" WHEN (TmpDocumentsBodys<<TERMINAL>>.ItemType = 4 OR TmpDocumentsBodys<<TERMINAL>>.ItemType = 8) THEN 0 ELSE CurrentId END END," +
					"CASE WHEN ifnull(ItemsGroups.OrdersPrintingOrder,999998) = 0 THEN 999998 ELSE ifnull(ItemsGroups.OrdersPrintingOrder,999998) END," +
					"TmpDocumentsBodys<<TERMINAL>>.SortKey," +
					"CurrentId");

			}
			else
			{
				// Any other sort mode orders simply by SortKey and then by the pending line id.
				_SQL = _SQL.Replace("<<SORTMODE>>", " SortKey, CurrentId ");
			}

			string _SQLDelete = "delete from TmpDocumentsBodys<<TERMINAL>> where Quantity <= 0 and ItemType <> 15;";

			// When the requested terminal differs from this machine's IniFile.Terminal, an extra
			// filter on the Terminal column is added, but the table name still uses
			// IniFile.Terminal. When they are the same, the token is removed. This step must also
			// run before <<TERMINAL>> is replaced, because the added filter contains that token.
			if (IniFile.Terminal != terminal)
			{
				_SQL = _SQL.Replace("<<X64>>", " and TmpDocumentsBodys<<TERMINAL>>.Terminal = " + terminal.ToString() + " ");
			}
			else
				_SQL = _SQL.Replace("<<X64>>", "");

			//número da sessão
			_SQL = _SQL.Replace("<<SESSIONNUMBER>>", xconf.Session.ToString());

			//data da sessão
			if (GlobalVars.GlobalReEditDocumentNumber > 0)
			{
				// The session date is chosen in this order. If a document is being re-edited
				// (GlobalReEditDocumentNumber above 0), its close date is used. Otherwise the
				// current document date is used when it is set. Failing both, the session day from
				// xconf is combined with the present clock time. The chosen value feeds
				// SessionDate, CreationDate and, for deleted lines, DeletedDate.
				_SQL = _SQL.Replace("<<SESSIONDATE>>", GlobalVars.GlobalReEditCloseDate.ToString("yyyy-MM-dd HH:mm:ss"));
			}
			else if (GlobalVars.GlobalCurrentDocumentDate != DateTime.MinValue)
			{
				_SQL = _SQL.Replace("<<SESSIONDATE>>", GlobalVars.GlobalCurrentDocumentDate.ToString("yyyy-MM-dd HH:mm:ss"));
			}
			else
			{
				_SQL = _SQL.Replace("<<SESSIONDATE>>", xconf.SessionDate.ToString("yyyy-MM-dd") + " " + DateTime.Now.ToString("HH:mm:ss"));
			}

			//data da criação
			_SQL = _SQL.Replace("<<CREATIONDATE>>", xconf.SessionDate.ToString("yyyy-MM-dd") + " " + DateTime.Now.ToString("HH:mm:ss"));

			//número turno
			_SQL = _SQL.Replace("<<SHIFT>>", xconf.Shift.ToString());

			//SaleZoneAreaObjectId
			_SQL = _SQL.Replace("<<SALEZONEAREAOBJECTID>>", boardNumber.ToString());

			//número do terminal
			_SQL = _SQL.Replace("<<TERMINAL>>", IniFile.Terminal.ToString());
			_SQLDelete.Replace("<<TERMINAL>>", IniFile.Terminal.ToString());

			//entidade
			_SQL = _SQL.Replace("<<ENTITYKEYID>>", (entityKeyId ?? string.Empty).Replace("'", "''"));

			// Every placeholder has to be replaced before this point, since any token left in the
			// text reaches SQLite unchanged.
			try
			{
				// Executes the assembled SELECT on the shared connection; the result may be null,
				// which is handled below.
				table = Db.CurrentDatabase.GetDataTable(_SQL);
				if (table != null)
				{
					// The order counter is taken and incremented only when at least one row comes
					// back, so a send with nothing to send uses up no order number.
					if (table.Rows.Count > 0)
					{
						// The new value is stored on xconf, which the caller sees through the ref
						// parameter.
						xconf.OrderCounter = new XConfigProvider().GetAndIncrementOrderCounter();
						for (int i = 0; i < table.Rows.Count; i++)
						{
							// Every row of this send gets the same order number. The change is
							// made only in the in-memory DataTable, and nothing in this method
							// writes it back to the database.
							table.Rows[i]["OrderNumber"] = xconf.OrderCounter;
						}
					}
					return table;
				}
				else
				{
					// A null result from GetDataTable becomes an empty table, so callers can rely
					// on a non-null value.
					table = new DataTable();
					return table;
				}
			}
			catch (Exception ex)
			{
				// The exception is logged and an empty table is returned, so a failed query looks
				// the same to the caller as having no lines to send.
				Log.Write(ex);
				table = new DataTable();
				return table;
			}
		}
	}
}
