/*
 * Inserts one document line into a MySQL table and writes the Id that the database assigns back
 * into the DocumentBodyBE it was given. The table name is checked against an identifier pattern
 * first, because it is joined into the SQL text and cannot be passed as a parameter. Each field of
 * the line is then bound to a named MySqlParameter, and one GetDataRow call runs the insert
 * together with a select of last_insert_id(). The caller reads the new key from documentBody.Id,
 * not from the return value, and any failure is logged and rethrown.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using MySqlConnector;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    public partial class MySqlDA
    {
        #region DocumentBodyInsert
        /// <summary>
        /// Hace un insert de una linea de un documento y asigna su identificador a la linea
        /// </summary>
        /// <param name="documentBody">Linea que se desea añadir</param>
        /// <param name="dataTable">Tabla origen</param>
        /// <returns>0</returns>
        public int DocumentBodyInsert(DocumentBodyBE documentBody, string dataTable = "DocumentBodies")
        {
            // The name must start with a letter or underscore, and the rest may hold only letters,
            // digits, underscores and dots, so "DocumentBodies" and "db.DocumentBodies" pass while
            // "1Bodies", "Doc Bodies" and "Doc;Bodies" throw. A null name becomes the empty
            // string, which fails because the pattern needs at least one character. The check runs
            // before any parameter is built, so a bad name never reaches the database.
            if (!Regex.IsMatch(dataTable ?? string.Empty, @"^[A-Za-z_][A-Za-z0-9_\.]*$"))
                throw new ArgumentException("Nombre de tabla no válido", nameof(dataTable));

            // Indexes 0 to 73 are each filled below before the command runs, so no slot is left
            // null when the array is handed to GetDataRow.
            MySqlParameter[] p = new MySqlParameter[74];
            // The text holds two statements: the insert, then a select of the Id this connection
            // just inserted. The column list and the values list must stay in the same order and
            // the same length, because they are paired by position.
            string cmd = "Insert into " + dataTable + @"(
     Session, Shift, SaleZoneAreaObjectId, SerieId, Number, SessionDate, CreationUserId, CreationDate, CloseUserId, CloseDate
    , SortNumber, SortLevel, EntityKeyId, ItemKeyId, ItemGroupId, ItemDescription, ItemType, Quantity, RetailPrice
    , TaxId, TaxValue, Discount, DiscountValue, TotalIncome, TotalTaxes, TotalDiscounts, Total, PaymentType
    , Deleted, DeletedDate, OrderNumber, Terminal, NumDocCX, Bar, DocumentTypeId, IdShop, ReasonsCancellation 
    , Observation, IsOffer, SortKey, HoldingTaxValue, TotalHoldingTaxes, CurrencyId, CurrencyRate, PaymentDivisionDiscount
    , ServiceTaxValue, ServiceTaxUserId
    , DocumentGuid, Guid, ParentGuid, NetPrice, OriginWarehouse, DestinationWarehouse, DiscountPercent1, DiscountPercent2, DiscountPercent3, TotalNetAmount, TotalTaxAmount, TotalAmount, TaxPointDate, HeaderDiscountAmount 
    , Commission 
    , StockFlow, StockBehavior, LastCostPrice, AverageCostPrice, TaxAmount, SecondTaxAmount, SecondTaxId, SecondTaxValue, Measure1, Measure2, Measure3 )
values(
    @p_session, @p_shift, @p_saleZoneAreaObjectId, @p_serieId, @p_number, @p_sessionDate, @p_creationUserId, @p_creationDate
    , @p_closeUserId, @p_closeDate, @p_sortNumber, @p_sortLevel, @p_entityKeyId, @p_itemKeyId, @p_itemGroupId, @p_itemDescription
    , @p_itemType, @p_quantity, @p_retailPrice, @p_taxId, @p_taxValue, @p_discount, @p_discountValue, @p_totalIncome
    , @p_totalTaxes, @p_totalDiscounts, @p_total, @p_paymentType, @p_deleted, @p_deletedDate, @p_orderNumber, @p_terminal
    , @p_numDocCX, @p_bar, @p_documentTypeId, @p_idShop, @p_reasonsCancellation, @p_observation, @p_isOffer, @p_sortKey
    , @p_holdingTaxValue, @p_totalHoldingTaxes, @p_currencyId, @p_currencyRate, @p_paymentDivisionDiscount 
    , @p_serviceTaxValue, @p_serviceTaxUserId
    , @p_documentGuid, @p_guid, @p_parentGuid, @p_netPrice, @p_originWarehouse, @p_destinationWarehouse, @p_discountPercent1, @p_discountPercent2, @p_discountPercent3 
    , @p_totalNetAmount, @p_totalTaxAmount, @p_totalAmount, @p_taxPointDate, @p_headerDiscountAmount, @p_commission 
    , @p_stockFlow, @p_stockBehavior, @p_lastCostPrice, @p_averageCostPrice,@p_taxAmount, @p_secondTaxAmount, @p_secondTaxId, @p_secondTaxValue, @p_measure1, @p_measure2, @p_measure3 
 );select last_insert_id() as Id;";

            // Everything from the first read of documentBody through the query sits inside this
            // try, so an error in binding, in the SQL or in converting the Id is logged below.
            try
            {
                p[0] = new MySqlParameter { ParameterName = "@p_id", DbType = DbType.Int32 };
#pragma warning disable CA1062 // Validar argumentos de métodos públicos
                p[0].Value = documentBody.Id;
#pragma warning restore CA1062 // Validar argumentos de métodos públicos
                // Each parameter is matched to its placeholder by ParameterName, not by its index
                // in the array. Renaming a placeholder in the SQL text means renaming the matching
                // ParameterName here too.
                p[1] = new MySqlParameter { ParameterName = "@p_session", DbType = DbType.Int32 };
                p[1].Value = documentBody.Session;
                p[2] = new MySqlParameter { ParameterName = "@p_shift", DbType = DbType.Int32 };
                p[2].Value = documentBody.Shift;
                p[3] = new MySqlParameter { ParameterName = "@p_saleZoneAreaObjectId", DbType = DbType.Int32 };
                p[3].Value = documentBody.SaleZoneAreaObjectId;
                p[4] = new MySqlParameter { ParameterName = "@p_serieId", DbType = DbType.Int32 };
                p[4].Value = documentBody.SerieId;
                p[5] = new MySqlParameter { ParameterName = "@p_number", DbType = DbType.Int32 };
                p[5].Value = documentBody.Number;
                // Date fields are bound with DbType.DateTime, so the DateTime values go to MySQL
                // as date-time values and not as text.
                p[6] = new MySqlParameter { ParameterName = "@p_sessionDate", DbType = DbType.DateTime };
                p[6].Value = documentBody.SessionDate;
                p[7] = new MySqlParameter { ParameterName = "@p_creationUserId", DbType = DbType.Int32 };
                p[7].Value = documentBody.CreationUserId;
                p[8] = new MySqlParameter { ParameterName = "@p_closeUserId", DbType = DbType.Int32 };
                p[8].Value = documentBody.CloseUserId;
                p[9] = new MySqlParameter { ParameterName = "@p_sortNumber", DbType = DbType.Int32 };
                p[9].Value = documentBody.SortNumber;
                p[10] = new MySqlParameter { ParameterName = "@p_sortLevel", DbType = DbType.Int32 };
                p[10].Value = documentBody.SortLevel;
                p[11] = new MySqlParameter { ParameterName = "@p_entityKeyId", DbType = DbType.String };
                p[11].Value = documentBody.EntityKeyId;
                // Only some parameters get a Size: these key strings get 25, the description gets
                // 40, the discount text gets 20, and several decimals get 12. The rest carry no
                // Size.
                p[11].Size = 25;
                p[12] = new MySqlParameter { ParameterName = "@p_itemKeyId", DbType = DbType.String };
                p[12].Value = documentBody.ItemKeyId;
                p[12].Size = 25;
                p[13] = new MySqlParameter { ParameterName = "@p_itemGroupId", DbType = DbType.Int32 };
                p[13].Value = documentBody.ItemGroupId;
                p[14] = new MySqlParameter { ParameterName = "@p_itemDescription", DbType = DbType.String };
                p[14].Value = documentBody.ItemDescription;
                p[14].Size = 40;
                p[15] = new MySqlParameter { ParameterName = "@p_itemType", DbType = DbType.Int32 };
                p[15].Value = documentBody.ItemType;
                p[16] = new MySqlParameter { ParameterName = "@p_quantity", DbType = DbType.Decimal };
                p[16].Value = documentBody.Quantity;
                p[16].Size = 12;
                p[17] = new MySqlParameter { ParameterName = "@p_retailPrice", DbType = DbType.Decimal };
                p[17].Value = documentBody.RetailPrice;
                p[17].Size = 12;
                p[18] = new MySqlParameter { ParameterName = "@p_taxId", DbType = DbType.Int32 };
                p[18].Value = documentBody.TaxId;
                p[19] = new MySqlParameter { ParameterName = "@p_taxValue", DbType = DbType.Decimal };
                p[19].Value = documentBody.TaxValue;
                p[19].Size = 12;
                // Discount is bound as a string of size 20, separate from the numeric
                // DiscountValue at index 21.
                p[20] = new MySqlParameter { ParameterName = "@p_discount", DbType = DbType.String };
                p[20].Value = documentBody.Discount;
                p[20].Size = 20;
                p[21] = new MySqlParameter { ParameterName = "@p_discountValue", DbType = DbType.Decimal };
                p[21].Value = documentBody.DiscountValue;
                p[21].Size = 12;
                p[22] = new MySqlParameter { ParameterName = "@p_totalIncome", DbType = DbType.Decimal };
                p[22].Value = documentBody.TotalIncome;
                p[22].Size = 12;
                p[23] = new MySqlParameter { ParameterName = "@p_totalTaxes", DbType = DbType.Decimal };
                p[23].Value = documentBody.TotalTaxes;
                p[23].Size = 12;
                p[24] = new MySqlParameter { ParameterName = "@p_totalDiscounts", DbType = DbType.Decimal };
                p[24].Value = documentBody.TotalDiscounts;
                p[24].Size = 12;
                p[25] = new MySqlParameter { ParameterName = "@p_total", DbType = DbType.Decimal };
                p[25].Value = documentBody.Total;
                p[25].Size = 12;
                p[26] = new MySqlParameter { ParameterName = "@p_paymentType", DbType = DbType.Int32 };
                p[26].Value = documentBody.PaymentType;
                // Deleted is bound as a Boolean, while IsOffer at index 39 goes as an Int32.
                p[27] = new MySqlParameter { ParameterName = "@p_deleted", DbType = DbType.Boolean };
                p[27].Value = documentBody.Deleted;
                p[28] = new MySqlParameter { ParameterName = "@p_orderNumber", DbType = DbType.Int32 };
                p[28].Value = documentBody.OrderNumber;
                // CreationDate is eighth in the column list but sits at index 29. This works
                // because binding goes by name.
                p[29] = new MySqlParameter { ParameterName = "@p_creationDate", DbType = DbType.DateTime };
                p[29].Value = documentBody.CreationDate;
                p[30] = new MySqlParameter { ParameterName = "@p_closeDate", DbType = DbType.DateTime };
                // The entity's ClosedDate property feeds the @p_closeDate placeholder, so the
                // property name and the placeholder name differ here.
                p[30].Value = documentBody.ClosedDate;
                p[31] = new MySqlParameter { ParameterName = "@p_deletedDate", DbType = DbType.DateTime };
                p[31].Value = documentBody.DeletedDate;
                p[32] = new MySqlParameter { ParameterName = "@p_terminal", DbType = DbType.Int32 };
                p[32].Value = documentBody.Terminal;
                p[33] = new MySqlParameter { ParameterName = "@p_numDocCX", DbType = DbType.Int32 };
                p[33].Value = documentBody.NumDocCX;
                p[34] = new MySqlParameter { ParameterName = "@p_bar", DbType = DbType.Int32 };
                p[34].Value = documentBody.Bar;
                p[35] = new MySqlParameter { ParameterName = "@p_documentTypeId", DbType = DbType.Int32 };
                p[35].Value = documentBody.DocumentTypeId;
                p[36] = new MySqlParameter { ParameterName = "@p_idShop", DbType = DbType.Int32 };
                p[36].Value = documentBody.IdShop;
                p[37] = new MySqlParameter { ParameterName = "@p_reasonsCancellation", DbType = DbType.Int32 };
                p[37].Value = documentBody.ReasonsCancellation;
                p[38] = new MySqlParameter { ParameterName = "@p_observation", DbType = DbType.String };
                p[38].Value = documentBody.Observation;
                p[39] = new MySqlParameter { ParameterName = "@p_isOffer", DbType = DbType.Int32 };
                // IsOffer is cast explicitly to int before it is stored, matching the Int32 DbType
                // of this parameter.
                p[39].Value = (int)documentBody.IsOffer;
                p[40] = new MySqlParameter { ParameterName = "@p_sortKey", DbType = DbType.Int32 };
                p[40].Value = documentBody.SortKey;
                // From here to index 66, the decimal parameters are given no Size, unlike the
                // decimals above.
                p[41] = new MySqlParameter { ParameterName = "@p_holdingTaxValue", DbType = DbType.Decimal };
                p[41].Value = documentBody.HoldingTaxValue;
                p[42] = new MySqlParameter { ParameterName = "@p_totalHoldingTaxes", DbType = DbType.Decimal };
                p[42].Value = documentBody.TotalHoldingTaxes;
                p[43] = new MySqlParameter { ParameterName = "@p_currencyId", DbType = DbType.Int32 };
                p[43].Value = documentBody.CurrencyId;
                p[44] = new MySqlParameter { ParameterName = "@p_currencyRate", DbType = DbType.Decimal };
                p[44].Value = documentBody.CurrencyRate;
                p[45] = new MySqlParameter { ParameterName = "@p_paymentDivisionDiscount", DbType = DbType.Decimal };
                p[45].Value = documentBody.PaymentDivisionDiscount;
                p[46] = new MySqlParameter { ParameterName = "@p_serviceTaxValue", DbType = DbType.Decimal };
                p[46].Value = documentBody.ServiceTaxValue;
                p[47] = new MySqlParameter { ParameterName = "@p_serviceTaxUserId", DbType = DbType.Int32 };
                p[47].Value = documentBody.ServiceTaxUserId;
                // The three Guid values are bound as strings with no Size.
                p[48] = new MySqlParameter { ParameterName = "@p_documentGuid", DbType = DbType.String };
                p[48].Value = documentBody.DocumentGuid;
                p[49] = new MySqlParameter { ParameterName = "@p_guid", DbType = DbType.String };
                p[49].Value = documentBody.Guid;
                p[50] = new MySqlParameter { ParameterName = "@p_parentGuid", DbType = DbType.String };
                p[50].Value = documentBody.ParentGuid;
                p[51] = new MySqlParameter { ParameterName = "@p_netPrice", DbType = DbType.Decimal };
                p[51].Value = documentBody.NetPrice;
                p[52] = new MySqlParameter { ParameterName = "@p_originWarehouse", DbType = DbType.Int32 };
                p[52].Value = documentBody.OriginWarehouse;
                p[53] = new MySqlParameter { ParameterName = "@p_destinationWarehouse", DbType = DbType.Int32 };
                p[53].Value = documentBody.DestinationWarehouse;
                p[54] = new MySqlParameter { ParameterName = "@p_discountPercent1", DbType = DbType.Decimal };
                p[54].Value = documentBody.DiscountPercent1;
                p[55] = new MySqlParameter { ParameterName = "@p_discountPercent2", DbType = DbType.Decimal };
                p[55].Value = documentBody.DiscountPercent2;
                p[56] = new MySqlParameter { ParameterName = "@p_discountPercent3", DbType = DbType.Decimal };
                p[56].Value = documentBody.DiscountPercent3;
                p[57] = new MySqlParameter { ParameterName = "@p_totalNetAmount", DbType = DbType.Decimal };
                p[57].Value = documentBody.TotalNetAmount;
                p[58] = new MySqlParameter { ParameterName = "@p_totalTaxAmount", DbType = DbType.Decimal };
                p[58].Value = documentBody.TotalTaxAmount;
                p[59] = new MySqlParameter { ParameterName = "@p_totalAmount", DbType = DbType.Decimal };
                p[59].Value = documentBody.TotalAmount;
                p[60] = new MySqlParameter { ParameterName = "@p_taxPointDate", DbType = DbType.DateTime };
                p[60].Value = documentBody.TaxPointDate;
                p[61] = new MySqlParameter { ParameterName = "@p_headerDiscountAmount", DbType = DbType.Decimal };
                p[61].Value = documentBody.HeaderDiscountAmount;
                p[62] = new MySqlParameter { ParameterName = "@p_commission", DbType = DbType.Int32 };
                p[62].Value = documentBody.Commission;
                // StockFlow, StockBehavior, LastCostPrice and AverageCostPrice are among the
                // DocumentsBodys columns that MySqlInit202401 adds.
                p[63] = new MySqlParameter { ParameterName = "@p_stockFlow", DbType = DbType.Int32 };
                p[63].Value = documentBody.StockFlow;
                p[64] = new MySqlParameter { ParameterName = "@p_stockBehavior", DbType = DbType.Int32 };
                p[64].Value = documentBody.StockBehavior;
                p[65] = new MySqlParameter { ParameterName = "@p_lastCostPrice", DbType = DbType.Decimal };
                p[65].Value = documentBody.LastCostPrice;
                p[66] = new MySqlParameter { ParameterName = "@p_averageCostPrice", DbType = DbType.Decimal };
                p[66].Value = documentBody.AverageCostPrice;
                p[67] = new MySqlParameter { ParameterName = "@p_taxAmount", DbType = DbType.Decimal };
                p[67].Value = documentBody.TaxAmount;
                p[67].Size = 12;
                p[68] = new MySqlParameter { ParameterName = "@p_secondTaxAmount", DbType = DbType.Decimal };
                p[68].Value = documentBody.SecondTaxAmount;
                p[68].Size = 12;
                p[69] = new MySqlParameter { ParameterName = "@p_secondTaxId", DbType = DbType.Int32 };
                p[69].Value = documentBody.SecondTaxId;
                p[70] = new MySqlParameter { ParameterName = "@p_secondTaxValue", DbType = DbType.Decimal };
                p[70].Value = documentBody.SecondTaxValue;
                p[70].Size = 12;
                p[71] = new MySqlParameter { ParameterName = "@p_measure1", DbType = DbType.Decimal };
                p[71].Value = documentBody.Measure1;
                p[71].Size = 12;
                p[72] = new MySqlParameter { ParameterName = "@p_measure2", DbType = DbType.Decimal };
                p[72].Value = documentBody.Measure2;
                p[72].Size = 12;
                p[73] = new MySqlParameter { ParameterName = "@p_measure3", DbType = DbType.Decimal };
                p[73].Value = documentBody.Measure3;
                p[73].Size = 12;

                // Both statements run as one command on one connection. The row that comes back is
                // the one produced by the trailing select, so its first column is the new Id.
                DataRow dr = GetDataRow(cmd, p);
                // last_insert_id() is a 64-bit unsigned value; an Id above the Int32 range makes
                // this throw.
                documentBody.Id = Convert.ToInt32(dr[0].ToString());
                // Success is always reported as 0. The useful result is the Id that was just
                // written into documentBody.
                return 0;
            }
            catch (Exception ex)
            {
                // The exception is logged here before it is rethrown, so callers still see the
                // failure.
                Log.Write(ex);
                throw ex;
            }
        }
        #endregion DocumentBodyInsert
    }
}
