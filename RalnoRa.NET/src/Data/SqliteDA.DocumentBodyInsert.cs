/*
 * Inserts one document line into a SQLite table and writes the table's resulting Id back onto the
 * line object. The method checks the table name against an identifier pattern and builds one
 * command text: an insert followed by a select of the largest Id. It binds each line property to a
 * named SqliteParameter, passes the text and parameters to GetDataRow, and reads the first column
 * of the returned row. The Id property is the only thing written back to the caller's object, and
 * the int result is the constant 0. Exceptions raised after the table-name check are logged
 * through Log.Write and rethrown.
 */
using System;
using System.Data;

// Provider para SQLite
using Mono.Data.Sqlite;
using System.Data.Common;

// Libreria dapper
using Dapper;

using RalnoRa.Utils;
using XDP = RalnoRa;
using System.Text.RegularExpressions;
using RalnoRa.Entities;

namespace RalnoRa.Data
{
    /// <summary>
    /// Clase de acceso a datos que usa provider Sqlite
    /// </summary>
#pragma warning disable CA1708 // Los identificadores solo deben diferenciarse por mayúsculas o minúsculas
    public partial class SqliteDA : ISqlDA
#pragma warning restore CA1708 // Los identificadores solo deben diferenciarse por mayúsculas o minúsculas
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
            // The table name is concatenated into the SQL text, since a table name cannot be a
            // parameter, so it is held to an identifier shape first. It must start with a letter
            // or underscore, followed by letters, digits, underscores or dots. "DocumentBodies"
            // and "main.DocumentBodies" pass, while "1Bodies" or "Document Bodies" fail. A null
            // name becomes the empty string and fails because the pattern needs at least one
            // character. This check sits outside the try, so its ArgumentException reaches the
            // caller without being logged.
            if (!Regex.IsMatch(dataTable ?? string.Empty, @"^[A-Za-z_][A-Za-z0-9_\.]*$"))
                throw new ArgumentException("Nombre de tabla no válido", nameof(dataTable));

            // Slots 0 to 73 are all filled below. Adding a column means raising this size, adding
            // the column and its @p_ placeholder to the text, and creating a parameter with
            // exactly that placeholder name.
            SqliteParameter[] p = new SqliteParameter[74];
            // The insert names 73 columns, and the values clause lists the placeholders in the
            // same order. The trailing select returns the largest Id in the same table, or 0
            // through ifnull when the table has no rows. For example, if rows with Id 5 and 9
            // exist after the insert, it yields 9.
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
 );select ifnull(max(Id),0) as Id from " + dataTable + " ;";

            // Everything from building parameters to reading the result runs inside this block, so
            // any failure here, including a null documentBody, is logged before being rethrown.
            try
            {
                p[0] = new SqliteParameter("@p_id", DbType.Int32);
#pragma warning disable CA1062 // Validar argumentos de métodos públicos
                p[0].Value = documentBody.Id;
#pragma warning restore CA1062 // Validar argumentos de métodos públicos
                // Each parameter pairs a placeholder name from the text with a DbType and a
                // property. The array index is not the column position: CreationDate is the eighth
                // column but sits in p[29]. So the name string is what must match the placeholder.
                p[1] = new SqliteParameter("@p_session", DbType.Int32);
                p[1].Value = documentBody.Session;
                p[2] = new SqliteParameter("@p_shift", DbType.Int32);
                p[2].Value = documentBody.Shift;
                p[3] = new SqliteParameter("@p_saleZoneAreaObjectId", DbType.Int32);
                p[3].Value = documentBody.SaleZoneAreaObjectId;
                p[4] = new SqliteParameter("@p_serieId", DbType.Int32);
                p[4].Value = documentBody.SerieId;
                p[5] = new SqliteParameter("@p_number", DbType.Int32);
                p[5].Value = documentBody.Number;
                p[6] = new SqliteParameter("@p_sessionDate", DbType.DateTime);
                p[6].Value = documentBody.SessionDate;
                p[7] = new SqliteParameter("@p_creationUserId", DbType.Int32);
                p[7].Value = documentBody.CreationUserId;
                p[8] = new SqliteParameter("@p_closeUserId", DbType.Int32);
                p[8].Value = documentBody.CloseUserId;
                p[9] = new SqliteParameter("@p_sortNumber", DbType.Int32);
                p[9].Value = documentBody.SortNumber;
                p[10] = new SqliteParameter("@p_sortLevel", DbType.Int32);
                p[10].Value = documentBody.SortLevel;
                p[11] = new SqliteParameter("@p_entityKeyId", DbType.String);
                p[11].Value = documentBody.EntityKeyId;
                // Size is set only on some string and decimal parameters. Observation, the GUID
                // strings and several decimal amounts are bound without one.
                p[11].Size = 25;
                p[12] = new SqliteParameter("@p_itemKeyId", DbType.String);
                p[12].Value = documentBody.ItemKeyId;
                p[12].Size = 25;
                p[13] = new SqliteParameter("@p_itemGroupId", DbType.Int32);
                p[13].Value = documentBody.ItemGroupId;
                p[14] = new SqliteParameter("@p_itemDescription", DbType.String);
                p[14].Value = documentBody.ItemDescription;
                p[14].Size = 40;
                p[15] = new SqliteParameter("@p_itemType", DbType.Int32);
                p[15].Value = documentBody.ItemType;
                p[16] = new SqliteParameter("@p_quantity", DbType.Decimal);
                p[16].Value = documentBody.Quantity;
                p[16].Size = 12;
                p[17] = new SqliteParameter("@p_retailPrice", DbType.Decimal);
                p[17].Value = documentBody.RetailPrice;
                p[17].Size = 12;
                p[18] = new SqliteParameter("@p_taxId", DbType.Int32);
                p[18].Value = documentBody.TaxId;
                p[19] = new SqliteParameter("@p_taxValue", DbType.Decimal);
                p[19].Value = documentBody.TaxValue;
                p[19].Size = 12;
                // Discount is bound as text, while the numeric discount goes separately through
                // DiscountValue.
                p[20] = new SqliteParameter("@p_discount", DbType.String);
                p[20].Value = documentBody.Discount;
                p[20].Size = 20;
                p[21] = new SqliteParameter("@p_discountValue", DbType.Decimal);
                p[21].Value = documentBody.DiscountValue;
                p[21].Size = 12;
                p[22] = new SqliteParameter("@p_totalIncome", DbType.Decimal);
                p[22].Value = documentBody.TotalIncome;
                p[22].Size = 12;
                p[23] = new SqliteParameter("@p_totalTaxes", DbType.Decimal);
                p[23].Value = documentBody.TotalTaxes;
                p[23].Size = 12;
                p[24] = new SqliteParameter("@p_totalDiscounts", DbType.Decimal);
                p[24].Value = documentBody.TotalDiscounts;
                p[24].Size = 12;
                p[25] = new SqliteParameter("@p_total", DbType.Decimal);
                p[25].Value = documentBody.Total;
                p[25].Size = 12;
                p[26] = new SqliteParameter("@p_paymentType", DbType.Int32);
                p[26].Value = documentBody.PaymentType;
                p[27] = new SqliteParameter("@p_deleted", DbType.Boolean);
                // Deleted is passed as a Boolean parameter, so its stored form depends on the
                // provider's handling of DbType.Boolean.
                p[27].Value = documentBody.Deleted;
                p[28] = new SqliteParameter("@p_orderNumber", DbType.Int32);
                p[28].Value = documentBody.OrderNumber;
                p[29] = new SqliteParameter("@p_creationDate", DbType.DateTime);
                p[29].Value = documentBody.CreationDate;
                p[30] = new SqliteParameter("@p_closeDate", DbType.DateTime);
                // The property is ClosedDate, but it feeds the @p_closeDate placeholder and the
                // CloseDate column. Renaming either side needs care.
                p[30].Value = documentBody.ClosedDate;
                p[31] = new SqliteParameter("@p_deletedDate", DbType.DateTime);
                p[31].Value = documentBody.DeletedDate;
                p[32] = new SqliteParameter("@p_terminal", DbType.Int32);
                p[32].Value = documentBody.Terminal;
                p[33] = new SqliteParameter("@p_numDocCX", DbType.Int32);
                p[33].Value = documentBody.NumDocCX;
                p[34] = new SqliteParameter("@p_bar", DbType.Int32);
                p[34].Value = documentBody.Bar;
                p[35] = new SqliteParameter("@p_documentTypeId", DbType.Int32);
                p[35].Value = documentBody.DocumentTypeId;
                p[36] = new SqliteParameter("@p_idShop", DbType.Int32);
                p[36].Value = documentBody.IdShop;
                p[37] = new SqliteParameter("@p_reasonsCancellation", DbType.Int32);
                p[37].Value = documentBody.ReasonsCancellation;
                p[38] = new SqliteParameter("@p_observation", DbType.String);
                p[38].Value = documentBody.Observation;
                p[39] = new SqliteParameter("@p_isOffer", DbType.Int32);
                // The explicit int cast turns IsOffer into its integer value to match the Int32
                // parameter type.
                p[39].Value = (int)documentBody.IsOffer;
                p[40] = new SqliteParameter("@p_sortKey", DbType.Int32);
                p[40].Value = documentBody.SortKey;
                p[41] = new SqliteParameter("@p_holdingTaxValue", DbType.Decimal);
                p[41].Value = documentBody.HoldingTaxValue;
                p[42] = new SqliteParameter("@p_totalHoldingTaxes", DbType.Decimal);
                p[42].Value = documentBody.TotalHoldingTaxes;
                p[43] = new SqliteParameter("@p_currencyId", DbType.Int32);
                p[43].Value = documentBody.CurrencyId;
                p[44] = new SqliteParameter("@p_currencyRate", DbType.Decimal);
                p[44].Value = documentBody.CurrencyRate;
                p[45] = new SqliteParameter("@p_paymentDivisionDiscount", DbType.Decimal);
                p[45].Value = documentBody.PaymentDivisionDiscount;
                p[46] = new SqliteParameter("@p_serviceTaxValue", DbType.Decimal);
                p[46].Value = documentBody.ServiceTaxValue;
                p[47] = new SqliteParameter("@p_serviceTaxUserId", DbType.Int32);
                p[47].Value = documentBody.ServiceTaxUserId;
                // DocumentGuid, Guid and ParentGuid are all bound as DbType.String, so they are
                // stored in their text form.
                p[48] = new SqliteParameter("@p_documentGuid", DbType.String);
                p[48].Value = documentBody.DocumentGuid;
                p[49] = new SqliteParameter("@p_guid", DbType.String);
                p[49].Value = documentBody.Guid;
                p[50] = new SqliteParameter("@p_parentGuid", DbType.String);
                p[50].Value = documentBody.ParentGuid;
                p[51] = new SqliteParameter("@p_netPrice", DbType.Decimal);
                p[51].Value = documentBody.NetPrice;
                p[52] = new SqliteParameter("@p_originWarehouse", DbType.Int32);
                p[52].Value = documentBody.OriginWarehouse;
                p[53] = new SqliteParameter("@p_destinationWarehouse", DbType.Int32);
                p[53].Value = documentBody.DestinationWarehouse;
                p[54] = new SqliteParameter("@p_discountPercent1", DbType.Decimal);
                p[54].Value = documentBody.DiscountPercent1;
                p[55] = new SqliteParameter("@p_discountPercent2", DbType.Decimal);
                p[55].Value = documentBody.DiscountPercent2;
                p[56] = new SqliteParameter("@p_discountPercent3", DbType.Decimal);
                p[56].Value = documentBody.DiscountPercent3;
                p[57] = new SqliteParameter("@p_totalNetAmount", DbType.Decimal);
                p[57].Value = documentBody.TotalNetAmount;
                p[58] = new SqliteParameter("@p_totalTaxAmount", DbType.Decimal);
                p[58].Value = documentBody.TotalTaxAmount;
                p[59] = new SqliteParameter("@p_totalAmount", DbType.Decimal);
                p[59].Value = documentBody.TotalAmount;
                p[60] = new SqliteParameter("@p_taxPointDate", DbType.DateTime);
                p[60].Value = documentBody.TaxPointDate;
                p[61] = new SqliteParameter("@p_headerDiscountAmount", DbType.Decimal);
                p[61].Value = documentBody.HeaderDiscountAmount;
                p[62] = new SqliteParameter("@p_commission", DbType.Int32);
                p[62].Value = documentBody.Commission;
                p[63] = new SqliteParameter("@p_stockFlow", DbType.Int32);
                p[63].Value = documentBody.StockFlow;
                p[64] = new SqliteParameter("@p_stockBehavior", DbType.Int32);
                p[64].Value = documentBody.StockBehavior;
                p[65] = new SqliteParameter("@p_lastCostPrice", DbType.Decimal);
                p[65].Value = documentBody.LastCostPrice;
                p[66] = new SqliteParameter("@p_averageCostPrice", DbType.Decimal);
                p[66].Value = documentBody.AverageCostPrice;
                p[67] = new SqliteParameter("@p_taxAmount", DbType.Decimal);
                p[67].Value = documentBody.TaxAmount;
                p[67].Size = 12;
                p[68] = new SqliteParameter("@p_secondTaxAmount", DbType.Decimal);
                p[68].Value = documentBody.SecondTaxAmount;
                p[68].Size = 12;
                p[69] = new SqliteParameter("@p_secondTaxId", DbType.Int32);
                p[69].Value = documentBody.SecondTaxId;
                p[70] = new SqliteParameter("@p_secondTaxValue", DbType.Decimal);
                p[70].Value = documentBody.SecondTaxValue;
                p[70].Size = 12;
                p[71] = new SqliteParameter("@p_measure1", DbType.Decimal);
                p[71].Value = documentBody.Measure1;
                p[71].Size = 12;
                p[72] = new SqliteParameter("@p_measure2", DbType.Decimal);
                p[72].Value = documentBody.Measure2;
                p[72].Size = 12;
                p[73] = new SqliteParameter("@p_measure3", DbType.Decimal);
                p[73].Value = documentBody.Measure3;
                p[73].Size = 12;

                // The insert and the select run as one command text with the full parameter array.
                // The returned row is expected to carry the Id column from the select.
                DataRow dr = GetDataRow(cmd, p);
                // The first column goes through ToString and then Convert.ToInt32, so a stored 42
                // becomes "42" and then 42. A value beyond the int range raises OverflowException,
                // and a non-numeric one raises FormatException; both are logged and rethrown by
                // the catch below.
                documentBody.Id = Convert.ToInt32(dr[0].ToString());
                // The result is always 0 on success, so callers must read the new identifier from
                // documentBody.Id instead of from the return value.
                return 0;
            }
            catch (Exception ex)
            {
                // The failure is recorded first, and then the same exception object is thrown
                // again so the caller still sees the insert fail.
                Log.Write(ex);
                throw ex;
            }
        }
        #endregion DocumentBodyInsert
    }
}
