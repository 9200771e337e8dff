/*
 * Writes one document-body entity back to a SQLite table, overwriting every column in its SET list
 * on the row whose Id matches the entity's Id. The method builds a fixed UPDATE statement against
 * the table name the caller passes in, fills one SqliteParameter per placeholder from the
 * DocumentBodyBE properties, and hands both to ExecuteCommand, whose result it returns unchanged.
 * Any exception raised while building the parameters or running the command is logged and then
 * thrown again to the caller.
 */
using System;
using System.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;
using Mono.Data.Sqlite;

namespace RalnoRa.Data
{
    public partial class SqliteDA : ISqlDA
    {
        /// <summary>
        /// Returns whatever ExecuteCommand returns for the statement. dataTable is joined into the
        /// SQL text rather than bound, because SQL parameters can only carry values, not table
        /// names. The same entity shape can therefore be written to any table with these columns.
        /// </summary>
        public Int32 DocumentBodyUpdate(RalnoRa.Entities.DocumentBodyBE documentBody, String dataTable)
        {
            // The array length must equal the number of slots filled below: 73 SET columns plus
            // the Id in the WHERE clause gives 74. Adding a column means growing this number,
            // adding a placeholder to the SQL and filling the new slot.
            SqliteParameter[] Params = new SqliteParameter[74];
            // The WHERE clause limits the update to the row whose Id equals @p_id. If no row has
            // that Id, nothing is changed. The SET order does not follow the array order. For
            // example, @p_creationDate is eighth in the SET list but fills slot 29. Each value
            // therefore reaches its column through its parameter name, so every placeholder name
            // here must match a name given below.
            String sql = "Update " + dataTable + @"
                    Set
                        Session = @p_session, Shift = @p_shift, SaleZoneAreaObjectId = @p_saleZoneAreaObjectId
                        , SerieId = @p_serieId, Number = @p_number, SessionDate = @p_sessionDate, CreationUserId = @p_creationUserId, CreationDate = @p_creationDate
                        , CloseUserId = @p_closeUserId, CloseDate = @p_closeDate, SortNumber = @p_sortNumber, SortLevel = @p_sortLevel
                        , EntityKeyId = @p_entityKeyId
                        , ItemKeyId = @p_itemKeyId, ItemGroupId = @p_itemGroupId, ItemDescription = @p_itemDescription, ItemType = @p_itemType
                        , Quantity = @p_quantity, RetailPrice = @p_retailPrice, TaxId = @p_taxId, TaxValue = @p_taxValue, Discount = @p_discount
                        , DiscountValue = @p_discountValue, TotalIncome = @p_totalIncome, TotalTaxes = @p_totalTaxes, TotalDiscounts = @p_totalDiscounts
                        , Total = @p_total, PaymentType = @p_paymentType, Deleted = @p_deleted, DeletedDate = @p_deletedDate, OrderNumber = @p_orderNumber
                        , Terminal = @p_terminal 
                        , NumDocCX = @p_numDocCX, Bar = @p_bar 
                        , DocumentTypeId = @p_documentTypeId, IdShop = @p_idShop 
		                , ReasonsCancellation = @p_reasonsCancellation, Observation = @p_observation, IsOffer = @p_isOffer, SortKey = @p_sortKey 
                        , HoldingTaxValue = @p_holdingTaxValue, TotalHoldingTaxes = @p_totalHoldingTaxes, CurrencyId = @p_currencyId, CurrencyRate = @p_currencyRate
                        , PaymentDivisionDiscount = @p_paymentDivisionDiscount, ServiceTaxValue = @p_serviceTaxValue, ServiceTaxUserId = @p_serviceTaxUserId
                        , DocumentGuid = @p_documentGuid, Guid = @p_guid, ParentGuid = @p_parentGuid, NetPrice = @p_netPrice, OriginWarehouse = @p_originWarehouse
                        , DestinationWarehouse = @p_destinationWarehouse, DiscountPercent1 = @p_discountPercent1, DiscountPercent2 = @p_discountPercent2, DiscountPercent3 = @p_discountPercent3 
                        , TotalNetAmount = @p_totalNetAmount, TotalTaxAmount = @p_totalTaxAmount, TotalAmount = @p_totalAmount, TaxPointDate = @p_taxPointDate, HeaderDiscountAmount = @p_headerDiscountAmount 
                        , Commission = @p_commission 
                        , StockFlow = @p_stockFlow, StockBehavior = @p_stockBehavior, LastCostPrice = @p_lastCostPrice, AverageCostPrice = @p_averageCostPrice 
                        , TaxAmount = @p_taxAmount, SecondTaxAmount = @p_secondTaxAmount, SecondTaxId = @p_secondTaxId, SecondTaxValue = @p_secondTaxValue 
                        , Measure1 = @p_measure1, Measure2 = @p_measure2, Measure3 = @p_measure3
                    Where
                        Id = @p_id;";
            try
            {
                // Slot 0 holds the key used only by the WHERE clause. This column is never itself
                // rewritten.
                Params[0] = new SqliteParameter("@p_id", DbType.Int32);
                Params[0].Value = documentBody.Id;

                Params[1] = new SqliteParameter("@p_session", DbType.Int32);
                Params[1].Value = documentBody.Session;

                Params[2] = new SqliteParameter("@p_shift", DbType.Int32);
                Params[2].Value = documentBody.Shift;

                Params[3] = new SqliteParameter("@p_saleZoneAreaObjectId", DbType.Int32);
                Params[3].Value = documentBody.SaleZoneAreaObjectId;

                Params[4] = new SqliteParameter("@p_serieId", DbType.Int32);
                Params[4].Value = documentBody.SerieId;

                Params[5] = new SqliteParameter("@p_number", DbType.Int32);
                Params[5].Value = documentBody.Number;

                Params[6] = new SqliteParameter("@p_sessionDate", DbType.DateTime);
                Params[6].Value = documentBody.SessionDate;

                Params[7] = new SqliteParameter("@p_creationUserId", DbType.Int32);
                Params[7].Value = documentBody.CreationUserId;

                Params[8] = new SqliteParameter("@p_closeUserId", DbType.Int32);
                Params[8].Value = documentBody.CloseUserId;

                Params[9] = new SqliteParameter("@p_sortNumber", DbType.Int32);
                Params[9].Value = documentBody.SortNumber;

                Params[10] = new SqliteParameter("@p_sortLevel", DbType.Int32);
                Params[10].Value = documentBody.SortLevel;

                // Size is set on some string parameters (25 here, 40 for the item description, 20
                // for Discount) but not on Observation or the three guid strings.
                Params[11] = new SqliteParameter("@p_entityKeyId", DbType.String);
                Params[11].Value = documentBody.EntityKeyId;
                Params[11].Size = 25;

                Params[12] = new SqliteParameter("@p_itemKeyId", DbType.String);
                Params[12].Value = documentBody.ItemKeyId;
                Params[12].Size = 25;

                Params[13] = new SqliteParameter("@p_itemGroupId", DbType.Int32);
                Params[13].Value = documentBody.ItemGroupId;

                Params[14] = new SqliteParameter("@p_itemDescription", DbType.String);
                Params[14].Value = documentBody.ItemDescription;
                Params[14].Size = 40;

                Params[15] = new SqliteParameter("@p_itemType", DbType.Int32);
                Params[15].Value = documentBody.ItemType;

                Params[16] = new SqliteParameter("@p_quantity", DbType.Decimal);
                Params[16].Value = documentBody.Quantity;
                Params[16].Size = 12;

                Params[17] = new SqliteParameter("@p_retailPrice", DbType.Decimal);
                Params[17].Value = documentBody.RetailPrice;
                Params[17].Size = 12;

                Params[18] = new SqliteParameter("@p_taxId", DbType.Int32);
                Params[18].Value = documentBody.TaxId;

                Params[19] = new SqliteParameter("@p_taxValue", DbType.Decimal);
                Params[19].Value = documentBody.TaxValue;
                Params[19].Size = 12;

                // Discount is bound as a string, unlike DiscountValue, TotalDiscounts and the
                // DiscountPercent columns, which are all decimals.
                Params[20] = new SqliteParameter("@p_discount", DbType.String);
                Params[20].Value = documentBody.Discount;
                Params[20].Size = 20;

                Params[21] = new SqliteParameter("@p_discountValue", DbType.Decimal);
                Params[21].Value = documentBody.DiscountValue;
                Params[21].Size = 12;

                Params[22] = new SqliteParameter("@p_totalIncome", DbType.Decimal);
                Params[22].Value = documentBody.TotalIncome;
                Params[22].Size = 12;

                Params[23] = new SqliteParameter("@p_totalTaxes", DbType.Decimal);
                Params[23].Value = documentBody.TotalTaxes;
                Params[23].Size = 12;

                Params[24] = new SqliteParameter("@p_totalDiscounts", DbType.Decimal);
                Params[24].Value = documentBody.TotalDiscounts;
                Params[24].Size = 12;

                Params[25] = new SqliteParameter("@p_total", DbType.Decimal);
                Params[25].Value = documentBody.Total;
                Params[25].Size = 12;

                Params[26] = new SqliteParameter("@p_paymentType", DbType.Int32);
                Params[26].Value = documentBody.PaymentType;

                // Deleted is bound as a Boolean. DeletedDate is bound separately in slot 31, so
                // changing one does not change the other.
                Params[27] = new SqliteParameter("@p_deleted", DbType.Boolean);
                Params[27].Value = documentBody.Deleted;

                Params[28] = new SqliteParameter("@p_orderNumber", DbType.Int32);
                Params[28].Value = documentBody.OrderNumber;

                // The three dates in slots 29 to 31 sit apart from the other date, SessionDate in
                // slot 6. This shows that slot numbers carry no meaning beyond filling the array.
                Params[29] = new SqliteParameter("@p_creationDate", DbType.DateTime);
                Params[29].Value = documentBody.CreationDate;

                // The entity property is ClosedDate, while the column and parameter are
                // CloseDate/@p_closeDate. A rename on either side has to keep this pairing.
                Params[30] = new SqliteParameter("@p_closeDate", DbType.DateTime);
                Params[30].Value = documentBody.ClosedDate;

                Params[31] = new SqliteParameter("@p_deletedDate", DbType.DateTime);
                Params[31].Value = documentBody.DeletedDate;

                Params[32] = new SqliteParameter("@p_terminal", DbType.Int32);
                Params[32].Value = documentBody.Terminal;

                Params[33] = new SqliteParameter("@p_numDocCX", DbType.Int32);
                Params[33].Value = documentBody.NumDocCX;

                Params[34] = new SqliteParameter("@p_bar", DbType.Int32);
                Params[34].Value = documentBody.Bar;

                Params[35] = new SqliteParameter("@p_documentTypeId", DbType.Int32);
                Params[35].Value = documentBody.DocumentTypeId;

                Params[36] = new SqliteParameter("@p_idShop", DbType.Int32);
                Params[36].Value = documentBody.IdShop;

                Params[37] = new SqliteParameter("@p_reasonsCancellation", DbType.Int32);
                Params[37].Value = documentBody.ReasonsCancellation;

                Params[38] = new SqliteParameter("@p_observation", DbType.String);
                Params[38].Value = documentBody.Observation;

                // IsOffer is explicitly cast to int before binding. The column then receives the
                // property's numeric value rather than the property's own type, matching the Int32
                // parameter type.
                Params[39] = new SqliteParameter("@p_isOffer", DbType.Int32);
                Params[39].Value = (int)documentBody.IsOffer;

                Params[40] = new SqliteParameter("@p_sortKey", DbType.Int32);
                Params[40].Value = documentBody.SortKey;

                // From here through slot 66, decimal parameters are created without a Size. Slots
                // 16 to 25 and 67 to 73 set Size to 12.
                Params[41] = new SqliteParameter("@p_holdingTaxValue", DbType.Decimal);
                Params[41].Value = documentBody.HoldingTaxValue;

                Params[42] = new SqliteParameter("@p_totalHoldingTaxes", DbType.Decimal);
                Params[42].Value = documentBody.TotalHoldingTaxes;

                Params[43] = new SqliteParameter("@p_currencyId", DbType.Int32);
                Params[43].Value = documentBody.CurrencyId;

                Params[44] = new SqliteParameter("@p_currencyRate", DbType.Decimal);
                Params[44].Value = documentBody.CurrencyRate;

                Params[45] = new SqliteParameter("@p_paymentDivisionDiscount", DbType.Decimal);
                Params[45].Value = documentBody.PaymentDivisionDiscount;

                Params[46] = new SqliteParameter("@p_serviceTaxValue", DbType.Decimal);
                Params[46].Value = documentBody.ServiceTaxValue;

                Params[47] = new SqliteParameter("@p_serviceTaxUserId", DbType.Int32);
                Params[47].Value = documentBody.ServiceTaxUserId;

                // DocumentGuid, Guid and ParentGuid are all bound as strings. Whatever type the
                // entity uses for them, the table receives text.
                Params[48] = new SqliteParameter("@p_documentGuid", DbType.String);
                Params[48].Value = documentBody.DocumentGuid;

                Params[49] = new SqliteParameter("@p_guid", DbType.String);
                Params[49].Value = documentBody.Guid;

                Params[50] = new SqliteParameter("@p_parentGuid", DbType.String);
                Params[50].Value = documentBody.ParentGuid;

                Params[51] = new SqliteParameter("@p_netPrice", DbType.Decimal);
                Params[51].Value = documentBody.NetPrice;

                Params[52] = new SqliteParameter("@p_originWarehouse", DbType.Int32);
                Params[52].Value = documentBody.OriginWarehouse;

                Params[53] = new SqliteParameter("@p_destinationWarehouse", DbType.Int32);
                Params[53].Value = documentBody.DestinationWarehouse;

                // The three discount percentages are bound one by one, each to its own column.
                Params[54] = new SqliteParameter("@p_discountPercent1", DbType.Decimal);
                Params[54].Value = documentBody.DiscountPercent1;

                Params[55] = new SqliteParameter("@p_discountPercent2", DbType.Decimal);
                Params[55].Value = documentBody.DiscountPercent2;

                Params[56] = new SqliteParameter("@p_discountPercent3", DbType.Decimal);
                Params[56].Value = documentBody.DiscountPercent3;

                Params[57] = new SqliteParameter("@p_totalNetAmount", DbType.Decimal);
                Params[57].Value = documentBody.TotalNetAmount;

                Params[58] = new SqliteParameter("@p_totalTaxAmount", DbType.Decimal);
                Params[58].Value = documentBody.TotalTaxAmount;

                Params[59] = new SqliteParameter("@p_totalAmount", DbType.Decimal);
                Params[59].Value = documentBody.TotalAmount;

                Params[60] = new SqliteParameter("@p_taxPointDate", DbType.DateTime);
                Params[60].Value = documentBody.TaxPointDate;

                Params[61] = new SqliteParameter("@p_headerDiscountAmount", DbType.Decimal);
                Params[61].Value = documentBody.HeaderDiscountAmount;

                // Commission is bound as Int32. The cost prices just below it are decimals.
                Params[62] = new SqliteParameter("@p_commission", DbType.Int32);
                Params[62].Value = documentBody.Commission;

                Params[63] = new SqliteParameter("@p_stockFlow", DbType.Int32);
                Params[63].Value = documentBody.StockFlow;

                Params[64] = new SqliteParameter("@p_stockBehavior", DbType.Int32);
                Params[64].Value = documentBody.StockBehavior;

                Params[65] = new SqliteParameter("@p_lastCostPrice", DbType.Decimal);
                Params[65].Value = documentBody.LastCostPrice;

                Params[66] = new SqliteParameter("@p_averageCostPrice", DbType.Decimal);
                Params[66].Value = documentBody.AverageCostPrice;

                Params[67] = new SqliteParameter("@p_taxAmount", DbType.Decimal);
                Params[67].Value = documentBody.TaxAmount;
                Params[67].Size = 12;

                Params[68] = new SqliteParameter("@p_secondTaxAmount", DbType.Decimal);
                Params[68].Value = documentBody.SecondTaxAmount;
                Params[68].Size = 12;

                // The second tax has its own id, value and amount (slots 68 to 70), alongside the
                // first tax's TaxId, TaxValue and TaxAmount.
                Params[69] = new SqliteParameter("@p_secondTaxId", DbType.Int32);
                Params[69].Value = documentBody.SecondTaxId;

                Params[70] = new SqliteParameter("@p_secondTaxValue", DbType.Decimal);
                Params[70].Value = documentBody.SecondTaxValue;
                Params[70].Size = 12;

                // Measure1 to Measure3 close the array at slot 73, the last index that the length
                // of 74 allows.
                Params[71] = new SqliteParameter("@p_measure1", DbType.Decimal);
                Params[71].Value = documentBody.Measure1;
                Params[71].Size = 12;

                Params[72] = new SqliteParameter("@p_measure2", DbType.Decimal);
                Params[72].Value = documentBody.Measure2;
                Params[72].Size = 12;

                Params[73] = new SqliteParameter("@p_measure3", DbType.Decimal);
                Params[73].Value = documentBody.Measure3;
                Params[73].Size = 12;

                String strSql = sql;
                // Assigning the SqliteParameter array to an IDbDataParameter array uses array
                // covariance. The same array object is passed, not a copy, so ExecuteCommand sees
                // exactly the 74 slots filled above.
                IDbDataParameter[] Param = Params;

                // The count or status ExecuteCommand produces is returned to the caller as is.
                // This method does not check whether any row was actually updated.
                return ExecuteCommand(strSql, Param);

            }
            catch (Exception Excp)
            {
                // Failures from building the parameters are logged here too, not only failures
                // from ExecuteCommand. A null documentBody, for example, first fails when slot 0
                // reads documentBody.Id.
                Log.Write(Excp);
                // After logging, the same exception object is thrown again, so callers still see
                // the failure and must handle it themselves.
                throw Excp;
            }
        }

    }
}
