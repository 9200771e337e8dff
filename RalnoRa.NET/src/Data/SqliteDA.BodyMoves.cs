/*
 * Moves document body rows between SQLite tables and recalculates their amounts. Most methods fill
 * an SQL template by replacing <<...>> markers with string.Replace, bind the remaining values
 * through SqliteParameter arrays, and run the result as one batch through
 * Db.CurrentDatabase.ExecuteCommand or the class's own ExecuteCommand. Rows for an open table or
 * board sit in TmpDocumentsTables, keyed by SaleZoneAreaObjectId. From there they are copied to a
 * final table, to DocumentsBodysOpen or to a per-terminal TmpDocumentsBodys table, and each copy
 * is followed by a delete of the source rows. The rounding, menu and holding-tax methods update
 * rows in place, matched by document number, serie and type or by board.
 */
using Mono.Data.Sqlite;
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;

using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    public partial class SqliteDA : ISqlDA
    {
        /// <summary>
        /// Copies the body rows of one table number from TmpDocumentsTables into destinationTable
        /// as lines of doc. In the same batch it then deletes those rows from TmpDocumentsTables
        /// and from the terminal's TmpDocumentsBodys table. Header fields such as type, serie,
        /// number, close user, payment type, entity and dates are taken from doc rather than from
        /// the temporary rows. Stock flow and behaviour come from docType. No exception is caught
        /// here, so a failure in any replacement or in the command reaches the caller.
        /// </summary>
        public bool MoveBodysToFinalTable(DocumentHeaderBE doc, string destinationTable, XConfigBE xconfig, XConfigDocumentsTypesBE docType)
        {
            // The markers are filled in below, and string.Replace substitutes every occurrence:
            // <<CLOSEDATE>> appears twice and <<TABLENUMBER>> four times. The document Guid,
            // StockFlow and StockBehaviour are concatenated straight into the text. SortNumber
            // falls back to 999999 when the group has no positive DocumentsPrintingOrder or no
            // ItemsGroups row matches, because the left join then yields NULL and the CASE takes
            // its ELSE. TaxPointDate is kept only when it compares greater than '1900-01-01';
            // otherwise, including NULL, the close date is used. Rows with the three listed item
            // keys or the three excluded item types are not copied, but the deletes still remove
            // them.
            string cmd = @"insert into <<DESTINATIONTABLE>> (
     Terminal, NumDocCx, Session, Shift, SaleZoneAreaObjectId,
     DocumentTypeId, SerieId,Number,OrderNumber,SessionDate,CreationUserId,CreationDate,
     CloseUserId, CloseDate, SortLevel, EntityKeyId, ItemKeyId,
     ItemGroupId, ItemDescription, ItemType, Quantity, RetailPrice, TaxId,
     TaxValue, Discount, DiscountValue, TotalIncome, TotalTaxes, TotalDiscounts,
     Total, PaymentType, Deleted, DeletedDate, Bar, SortNumber, IdShop, 	 ReasonsCancellation, Observation, IsOffer, SortKey, HoldingTaxValue, TotalHoldingTaxes,
    CurrencyId, CurrencyRate, PaymentDivisionDiscount, ServiceTaxValue, ServiceTaxUserId,
     DocumentGuid, Guid, ParentGuid, NetPrice, OriginWarehouse, DestinationWarehouse, DiscountPercent1, DiscountPercent2, DiscountPercent3, TotalNetAmount, TotalTaxAmount, TotalAmount,
     TaxPointDate, HeaderDiscountAmount, StockFlow, StockBehavior, TaxAmount, SecondTaxAmount, SecondTaxId, SecondTaxValue
  )
      select
     TmpDocumentsTables.Terminal,
     TmpDocumentsTables.NumDocCx,
     TmpDocumentsTables.Session,
     TmpDocumentsTables.Shift,
     <<TABLENUMBER>> as SaleZoneAreaObjectId, 	 <<DOCUMENTTYPEID>> as DocumentTypeId,
     <<SERIE>> as SerieId,
     <<DOCUMENTNUMBER>> as Number,
     ifnull(OrderNumber,0)as OrderNumber,
     <<SESSIONDATE>> as SessionDate,
     TmpDocumentsTables.CreationUserId,
     <<CREATIONDATE>> as CreationDate,
     <<EMPLOYEE>> as CloseUserId,
     <<CLOSEDATE>> as CloseDate,
     TmpDocumentsTables.SortLevel as SortLevel,
     @p_entityKeyId as EntityKeyId,
     TmpDocumentsTables.ItemKeyId,
     TmpDocumentsTables.ItemGroupId,
     TmpDocumentsTables.ItemDescription,
     TmpDocumentsTables.ItemType,
     TmpDocumentsTables.Quantity,
     TmpDocumentsTables.RetailPrice,
     TmpDocumentsTables.TaxId,
     TmpDocumentsTables.TaxValue,
     TmpDocumentsTables.Discount,
     TmpDocumentsTables.DiscountValue,
     TmpDocumentsTables.TotalIncome,
     TmpDocumentsTables.TotalTaxes,
     TmpDocumentsTables.TotalDiscounts,
     TmpDocumentsTables.Total,
     <<PAYMENTTYPE>> as PaymentType,
     0 as Deleted,
     '0001-01-01' as DeletedDate,
     TmpDocumentsTables.Bar,
     case when ItemsGroups.DocumentsPrintingOrder > 0 then
         ItemsGroups.DocumentsPrintingOrder
     else
         999999
     end as SortNumber, 	 IdShop, 	 ReasonsCancellation, 	 Observation,
     IsOffer,
     SortKey,
     HoldingTaxValue,
     TotalHoldingTaxes,
     CurrencyId,
     CurrencyRate,
    PaymentDivisionDiscount,
     ServiceTaxValue,
     ServiceTaxUserId,'" + doc.Guid.ToString() + @"' as DocumentGuid,
     Guid,
     ParentGuid,
     NetPrice,
     OriginWarehouse,
     DestinationWarehouse,
     DiscountPercent1,
     DiscountPercent2,
     DiscountPercent3,
     TotalNetAmount,
     TotalTaxAmount,
     TotalAmount,
     Case When TaxPointDate > '1900-01-01' Then TaxPointDate Else <<CLOSEDATE>> End as TaxPointDate,
     HeaderDiscountAmount, " + docType.StockFlow.ToString() + @"    as StockFlow, " + docType.StockBehaviour.ToString() + @"    as StockBehavior,
     TaxAmount,
     SecondTaxAmount,
     SecondTaxId,
     SecondTaxValue     from TmpDocumentsTables      left join ItemsGroups on         TmpDocumentsTables.ItemGroupId = ItemsGroups.Id     left join Items on         TmpDocumentsTables.ItemKeyId = Items.KeyId     where         TmpDocumentsTables.SaleZoneAreaObjectId = <<TABLENUMBER>>         AND TmpDocumentsTables.ItemKeyId <> '9011'         AND TmpDocumentsTables.ItemKeyId <> '9012'         AND TmpDocumentsTables.ItemKeyId <> '9017'         AND TmpDocumentsTables.ItemType <> " + ((int)RalnoRaEnums.ItemTypes.InvisibleItemFromCombo) + @"        AND TmpDocumentsTables.ItemType <> " + ((int)RalnoRaEnums.ItemTypes.NutritionalInformation) + @"        AND TmpDocumentsTables.ItemType <> " + ((int)RalnoRaEnums.ItemTypes.InformativeEcotax) + @"    Order by         <<SORTMODE>>;    delete from TmpDocumentsTables where TmpDocumentsTables.SaleZoneAreaObjectId = <<TABLENUMBER>>;     delete from TmpDocumentsBodys<<TERMINAL>> where TmpDocumentsBodys<<TERMINAL>>.SaleZoneAreaObjectId = <<TABLENUMBER>>;";

            // DocumentSortMode 0 orders the inserted rows by SortNumber, then ItemDescription. Any
            // other value orders them by SortNumber, then the temporary row Id. Only the insertion
            // order changes; the stored SortNumber is computed separately from ItemsGroups.
            if (IniFile.TerminalConfiguration.DocumentSortMode == 0)
                cmd = cmd.Replace("<<SORTMODE>>", "TmpDocumentsTables.SortNumber, TmpDocumentsTables.ItemDescription");
            else
                cmd = cmd.Replace("<<SORTMODE>>", "TmpDocumentsTables.SortNumber, TmpDocumentsTables.Id ");

            // The destination table name is placed verbatim into the INSERT.
            cmd = cmd.Replace("<<DESTINATIONTABLE>>", destinationTable);
            cmd = cmd.Replace("<<SESSIONNUMBER>>", doc.Session.ToString());
            // This one replacement sets the selected SaleZoneAreaObjectId value, the WHERE filter
            // and both deletes, so copying and deleting act on the same table number.
            cmd = cmd.Replace("<<TABLENUMBER>>", doc.SaleZoneAreaObjectId.ToString());
            cmd = cmd.Replace("<<DOCUMENTTYPEID>>", doc.DocumentTypeId.ToString());
            cmd = cmd.Replace("<<SERIE>>", doc.SerieId.ToString());
            cmd = cmd.Replace("<<DOCUMENTNUMBER>>", doc.Number.ToString());
            cmd = cmd.Replace("<<EMPLOYEE>>", doc.CloseUserId.ToString());
            cmd = cmd.Replace("<<PAYMENTTYPE>>", doc.PaymentType.ToString());
            // The entity key is the only value bound as a parameter. A null key is stored as an
            // empty string rather than NULL.
            SqliteParameter[] p = new SqliteParameter[1];
            p[0] = new SqliteParameter("@p_entityKeyId", DbType.String);
            p[0].Value = doc.EntityKeyId ?? string.Empty;
            // Builds the per-terminal table name for the last delete; with IniFile.Terminal equal
            // to 3 it targets TmpDocumentsBodys3.
            cmd = cmd.Replace("<<TERMINAL>>", IniFile.Terminal.ToString());

            //é externo entao deverá ter datas de criaçao síncronas com a origem
            if (doc.ExternalDocumentPrimaryKey.IsValid)
                if (!string.IsNullOrEmpty(doc.ExternalDocumentPrimaryKey.SourceBilling))
                    if(doc.ExternalDocumentPrimaryKey.SourceBilling.Equals("M") || doc.ExternalDocumentPrimaryKey.SourceBilling.Equals("D"))
                        {
                            // Creation and close date both take the external document's creation
                            // date in yyyy-MM-dd HH:mm:ss form, while the session date stays as
                            // stored in each temporary row. Replace consumes the markers, so the
                            // re-edit and current-date branches below find nothing left to replace
                            // and these external dates take precedence. This applies only when
                            // SourceBilling is exactly "M" or "D".
                            cmd = cmd.Replace("<<CREATIONDATE>>", "'" + Convert.ToDateTime(doc.ExternalDocumentPrimaryKey.CreationDate).ToString("yyyy-MM-dd HH:mm:ss") + "'");
                            cmd = cmd.Replace("<<CLOSEDATE>>", "'" + Convert.ToDateTime(doc.ExternalDocumentPrimaryKey.CreationDate).ToString("yyyy-MM-dd HH:mm:ss") + "'");
                            cmd = cmd.Replace("<<SESSIONDATE>>", "TmpDocumentsTables.SessionDate");
                        }
            // While a document is being re-edited, all three dates get the day of
            // GlobalReEditCloseDate joined to the current clock time from DateTime.Now.
            if (GlobalVars.GlobalReEditDocumentNumber > 0)
            {
                cmd = cmd.Replace("<<CREATIONDATE>>", "'" + GlobalVars.GlobalReEditCloseDate.ToString("yyyy-MM-dd") + " " + DateTime.Now.ToString("HH:mm:ss") + "'");
                cmd = cmd.Replace("<<SESSIONDATE>>", "'" + GlobalVars.GlobalReEditCloseDate.ToString("yyyy-MM-dd") + " " + DateTime.Now.ToString("HH:mm:ss") + "'");
                cmd = cmd.Replace("<<CLOSEDATE>>", "'" + GlobalVars.GlobalReEditCloseDate.ToString("yyyy-MM-dd") + " " + DateTime.Now.ToString("HH:mm:ss") + "'");
            }
            else if (GlobalVars.GlobalCurrentDocumentDate != DateTime.MinValue)
            {
                cmd = cmd.Replace("<<CREATIONDATE>>", "'" + GlobalVars.GlobalCurrentDocumentDate.ToString("yyyy-MM-dd") + " " + DateTime.Now.ToString("HH:mm:ss")+ "'");
                cmd = cmd.Replace("<<SESSIONDATE>>", "'" + GlobalVars.GlobalCurrentDocumentDate.ToString("yyyy-MM-dd") + " " + DateTime.Now.ToString("HH:mm:ss") + "'");
                cmd = cmd.Replace("<<CLOSEDATE>>", "'" + GlobalVars.GlobalCurrentDocumentDate.ToString("yyyy-MM-dd") + " " + DateTime.Now.ToString("HH:mm:ss") + "'");
            }
            else
            {
                // In the default case, creation and session dates are kept per row from
                // TmpDocumentsTables. Only the close date, including the TaxPointDate fallback,
                // comes from the header's CreationDate with its time.
                cmd = cmd.Replace("<<CREATIONDATE>>", "TmpDocumentsTables.CreationDate");
                cmd = cmd.Replace("<<SESSIONDATE>>", "TmpDocumentsTables.SessionDate");
                cmd = cmd.Replace("<<CLOSEDATE>>", "'" + doc.CreationDate.ToString("yyyy-MM-dd HH:mm:ss") + "'");
            }

            // The insert and both deletes run as one command string, and the method reports true
            // only when ExecuteCommand returns a count above zero.
            return Db.CurrentDatabase.ExecuteCommand(cmd, p) > 0;
        }

        /// <summary>
        /// Spreads per-tax rounding differences onto the stored body lines of a document, so that
        /// the line totals match the rounded figures in taxValueList. For each tax it first tries
        /// to subtract the whole NetRoundValue and TotalRoundValue from a single line with that
        /// TaxId. If no line can absorb them, it moves the difference one smallest currency unit at
        /// a time, changing the round values on the passed TaxValue objects as it goes. Returns
        /// false only when an exception was caught and logged.
        /// </summary>
        public bool AdjustMatchDocumentBody(DocumentHeaderBE header, List<RalnoRa.Entities.TaxValue> taxValueList, string tableName)
        {
            try
            {
                // KeyIds of informative eco-tax items are joined with "','", so wrapping the
                // result in ('…') gives an SQL list. For example, keys A and B become A','B and
                // the clause reads NOT IN ('A','B'). With no such items the clause is left out.
                string informativeEcotaxKeyIds = String.Join("','",
              GlobalVars.GlobalListItemBE.Where(item => item.IsInformativeEcoTax()).Select(item => item.KeyId).ToArray());

                SqliteParameter[] p;
                // Each execution changes at most one row. The inner SELECT picks, with LIMIT 1 and
                // no ORDER BY, a line of the document with the given TaxId. That line's adjusted
                // net and total must both stay above zero, with net not exceeding total, and item
                // key '9017' and informative eco-tax items are skipped. When no line qualifies,
                // the UPDATE affects zero rows, and the code below uses that as its signal.
                string cmd = @" UPDATE <<TABLENAME>> 
                                        SET  
                ";


                // In an SQLite UPDATE, every right-hand column refers to the row's value before
                // the update, so the derived columns are computed from the old totals minus the
                // parameters and rounded to the currency's decimal places. With two decimals,
                // TotalAmount 10.00, TotalNetAmount 8.13, @p_totalAmount 0.01 and
                // @p_totalNetamount 0.02 give TotalAmount 9.99, TotalNetAmount 8.11,
                // TotalTaxAmount 1.88, and TaxAmount equal to 1.88 minus SecondTaxAmount.
                // HeaderDiscountAmount becomes Total minus the new TotalAmount, and TotalDiscounts
                // swaps the old header discount for that new one.
                cmd += $@"	TotalAmount = TotalAmount - (@p_totalAmount), 	TotalNetAmount = TotalNetAmount - (@p_totalNetamount), 	TotalTaxAmount = Round((TotalAmount - (@p_totalAmount)) - (TotalNetAmount - (@p_totalNetamount))," + header.OriginalCurrency.DecimalPlaces + $@"),
 	
                                              TaxAmount = Round(((TotalAmount - (@p_totalAmount)) - (TotalNetAmount - (@p_totalNetamount)) - SecondTaxAmount)," + header.OriginalCurrency.DecimalPlaces + $@"),

 	
                                                        HeaderDiscountAmount = Total - (TotalAmount - (@p_totalAmount)),
 	           TotalDiscounts = (TotalDiscounts - HeaderDiscountAmount) + Total - (TotalAmount - (@p_totalAmount))
 
                                                 WHERE id =
                                    (
                                                    SELECT id 
                                                    FROM <<TABLENAME>> 
                                               WHERE 
                                                DocumentTypeId = @p_documentTypeId
                                                and SerieId = @p_serieId
 	                                            and Number = @p_number
 	                                            and TaxId = @p_taxId
 	                                            and TotalNetAmount - (@p_totalNetamount) > 0
 	                                            and TotalAmount - (@p_totalAmount) > 0
                                        and TotalNetAmount - (@p_totalNetamount) <= TotalAmount - (@p_totalAmount)
                                        and ItemKeyId <> '9017'" +
                                        (string.IsNullOrWhiteSpace(informativeEcotaxKeyIds) ? "" : " and ItemKeyId NOT IN ('" + informativeEcotaxKeyIds + "') ") +
                                        @"   LIMIT 1);";
                // The same text is reused for every tax; only the bound parameters change per
                // execution.
                cmd = cmd.Replace("<<TABLENAME>>", tableName);

                foreach (RalnoRa.Entities.TaxValue taxValue in taxValueList)
                {
                    // Taxes with no rounding difference in either amount are skipped entirely.
                    if (Math.Abs(taxValue.NetRoundValue) > 0 || Math.Abs(taxValue.TotalRoundValue) > 0)
                    {
                        // A fresh parameter array per tax binds document type, serie, number and
                        // tax id, plus the two differences to subtract.
                        p = new SqliteParameter[6];
                        p[0] = new SqliteParameter("@p_documentTypeId", DbType.Int32);
                        p[0].Value = header.DocumentTypeId;
                        p[1] = new SqliteParameter("@p_serieId", DbType.Int32);
                        p[1].Value = header.SerieId;
                        p[2] = new SqliteParameter("@p_number", DbType.Int32);
                        p[2].Value = header.Number;
                        p[3] = new SqliteParameter("@p_taxId", DbType.Int32);
                        p[3].Value = taxValue.Id;
                        p[4] = new SqliteParameter("@p_totalNetamount", DbType.Decimal);
                        p[4].Value = taxValue.NetRoundValue;
                        p[5] = new SqliteParameter("@p_totalAmount", DbType.Decimal);
                        p[5].Value = taxValue.TotalRoundValue;

                        // Zero affected rows means no single line could take the whole difference
                        // and stay positive with net not above total, so the difference is applied
                        // in small steps instead.
                        if (Db.CurrentDatabase.ExecuteCommand(cmd, p) == 0)
                        {
                            // The step is one unit of the last currency decimal: 2 decimal places
                            // give 10^-2 = 0.01. Each step carries the sign of its difference, so
                            // a difference of -0.03 moves as -0.01 at a time.
                            decimal decimalPlaces = (decimal)Math.Pow(10, -1 * header.OriginalCurrency.DecimalPlaces); //decimal representation of first x decimals
                            decimal movingVariableNet = taxValue.NetRoundValue > 0 ? decimalPlaces : -1 * decimalPlaces;
                            decimal movingVariableTotal = taxValue.TotalRoundValue > 0 ? decimalPlaces : -1 * decimalPlaces;

                            bool retry = false;

                            if (Math.Abs(taxValue.NetRoundValue) > 0 || Math.Abs(taxValue.TotalRoundValue) > 0)
                                retry = true;

                            // Each pass takes one step off every nonzero remaining difference,
                            // then runs the update with those steps, so successive passes can land
                            // on different lines. The remaining value is reduced before the update
                            // runs, so a step that finds no line is still deducted from the
                            // TaxValue. For example, NetRoundValue 0.03 and TotalRoundValue 0 with
                            // 0.01 steps take three successful passes and end at 0.
                            while (retry)
                            {
                                if (Math.Abs(taxValue.NetRoundValue) > 0)
                                {
                                    p[4] = new SqliteParameter("@p_totalNetamount", movingVariableNet);
                                    taxValue.NetRoundValue = taxValue.NetRoundValue - movingVariableNet;
                                }
                                else
                                {
                                    // A difference already used up is bound as 0, so the update
                                    // leaves that amount unchanged while the other amount still
                                    // moves.
                                    p[4] = new SqliteParameter("@p_totalNetamount", DbType.Decimal);
                                    p[4].Value = 0m;
                                }
                                if (Math.Abs(taxValue.TotalRoundValue) > 0)
                                {
                                    p[5] = new SqliteParameter("@p_totalAmount", movingVariableTotal);
                                    taxValue.TotalRoundValue = taxValue.TotalRoundValue - movingVariableTotal;
                                }
                                else
                                {
                                    p[5] = new SqliteParameter("@p_totalAmount", DbType.Decimal);
                                    p[5].Value = 0m;
                                }

                                int affectedRows = Db.CurrentDatabase.ExecuteCommand(cmd, p);

                                // The loop ends when both differences reach zero or when an update
                                // touches no row. In the second case whatever remains stays
                                // unapplied.
                                if ((Math.Abs(taxValue.NetRoundValue) <= 0 && Math.Abs(taxValue.TotalRoundValue) <= 0) || affectedRows <= 0)
                                    retry = false;
                            }
                        }
                    }
                }

                // Reached even when a remainder could not be placed on any line, so true does not
                // mean every difference was applied.
                return true;
            }
            catch (Exception ex)
            {
                // A failure is logged and reported as false. Updates already executed for earlier
                // taxes are not reverted by this method.
                Log.Write(ex);

                return false;
            }
        }

        /// <summary>
        /// Moves one document's body rows from fromTableName to toTableName, or only deletes them
        /// when toTableName is null or empty. Rows are matched by document type, serie, number and
        /// Guid from doc. Columns are read from the source table without Id, so the destination
        /// needs each other column under the same name and assigns its own Id. Errors are logged
        /// and rethrown.
        /// </summary>
        public bool RollBackDocumentsBodys(string fromTableName, DocumentHeaderBE doc, string toTableName)
        {
            try
            {
                var cols = GetTableColumns(fromTableName);

                string fromAllFields = string.Empty;

                // Builds a comma-separated list of the source columns that leaves out Id; for
                // columns Id, A, B the result is A,B.
                for (int i = 0; i < cols.Count; i++)
                {
                    if (cols[i] != "Id")
                    {
                        fromAllFields += cols[i];
                        if (i < (cols.Count - 1))
                        {
                            fromAllFields += ",";
                        }
                    }
                }

                // The insert matches on type, serie, number and Guid, while the delete that
                // follows in the same batch matches on the Guid alone.
                string cmd = @"INSERT INTO <<TOTABLENAME>> ( <<BODYFILDS>> ) SELECT <<BODYFILDS>> FROM <<FROMTABLENAME>> WHERE DocumentTypeId = @p_documentTypeId and SerieId = @p_serieId and Number = @p_number and DocumentGuid = @p_documentGuid;DELETE FROM <<FROMTABLENAME>> WHERE DocumentGuid = @p_documentGuid and DocumentGuid = @p_documentGuid;";

                // Without a destination table the batch is only a delete, filtered by all four
                // values.
                if (string.IsNullOrEmpty(toTableName))
                    cmd = @"DELETE FROM <<FROMTABLENAME>> WHERE DocumentTypeId = @p_documentTypeId and SerieId = @p_serieId and Number = @p_number and DocumentGuid = @p_documentGuid;";

                // The same list fills both the INSERT column list and the SELECT list, so values
                // line up with their columns by position.
                cmd = cmd.Replace("<<BODYFILDS>>", fromAllFields);
                cmd = cmd.Replace("<<TOTABLENAME>>", toTableName);
                cmd = cmd.Replace("<<FROMTABLENAME>>", fromTableName);

                SqliteParameter[] p = new SqliteParameter[4];

                p[0] = new SqliteParameter("@p_documentTypeId", DbType.Int32);
                p[0].Value = doc.DocumentTypeId;
                p[1] = new SqliteParameter("@p_serieId", DbType.Int32);
                p[1].Value = doc.SerieId;
                p[2] = new SqliteParameter("@p_number", DbType.Int32);
                p[2].Value = doc.Number;
                p[3] = new SqliteParameter("@p_documentGuid", DbType.String);
                p[3].Value = doc.Guid.ToString();

                // True when ExecuteCommand reports a positive count for the batch.
                return Db.CurrentDatabase.ExecuteCommand(cmd, p) > 0;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Copies every row of TmpDocumentsTables, including its Id, into DocumentsBodysOpen, then
        /// empties TmpDocumentsTables. The two statements run as separate commands. If the insert
        /// throws, the exception is logged, the delete is skipped and the temporary rows stay.
        /// Nothing is returned, so callers cannot see a failure.
        /// </summary>
        public void MoveToDocumentsBodysOpen()
        {
            try
            {
                // Unlike the final-table move, this list includes Id and the three Measure
                // columns, so DocumentsBodysOpen rows keep the temporary Ids and measures.
                string allfields = "Id,  Session,  Shift,  Terminal,  NumDocCX,  SaleZoneAreaObjectId,  SerieId,  Number,  OrderNumber,  SessionDate,  CreationUserId,  CreationDate,  CloseUserId,  CloseDate,  SortNumber,  SortLevel,  EntityKeyId,  ItemKeyId,  ItemGroupId,  ItemDescription,  ItemType,  Quantity,  RetailPrice,  TaxId,  TaxValue,  Discount,  DiscountValue,  TotalIncome,  TotalTaxes,  TotalDiscounts,  Total,  PaymentType,  Deleted,  DeletedDate,  Bar,  DocumentTypeId,  IdShop,  ReasonsCancellation,  Observation,  IsOffer,  SortKey,  HoldingTaxValue,  TotalHoldingTaxes,  CurrencyId,  CurrencyRate, PaymentDivisionDiscount,  ServiceTaxValue,  ServiceTaxUserId,  DocumentGuid,  Guid,  ParentGuid,  NetPrice,  OriginWarehouse,  DestinationWarehouse,  DiscountPercent1,  DiscountPercent2,  DiscountPercent3,  TotalNetAmount,  TotalTaxAmount,  TotalAmount,  TaxPointDate,  HeaderDiscountAmount,  StockFlow,  StockBehavior,  TaxAmount,  SecondTaxAmount,  SecondTaxId,  SecondTaxValue,  Measure1,  Measure2,  Measure3 ";


                string cmd = @"INSERT INTO DocumentsBodysOpen ( <<BODYFILDS>> ) SELECT <<BODYFILDS>> FROM TmpDocumentsTables;";
                cmd = cmd.Replace("<<BODYFILDS>>", allfields);
                Db.CurrentDatabase.ExecuteCommand(cmd);

                // The delete has no filter, so rows of every table number are removed, matching
                // the unfiltered copy above.
                string cmd2 = @"DELETE FROM TmpDocumentsTables";
                Db.CurrentDatabase.ExecuteCommand(cmd2);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }

        /// <summary>
        /// Copies the rows of TmpDocumentsTables whose SaleZoneAreaObjectId equals IniFile.Terminal
        /// into the TmpDocumentsBodys table named by the terminal argument. It then deletes from
        /// TmpDocumentsTables the rows whose SaleZoneAreaObjectId equals that argument. Id is left
        /// out of the column list, so the destination assigns new Ids. Failures are logged and not
        /// rethrown, and a failed insert also skips the delete.
        /// </summary>
        public void MoveFromTablesToTmp(int terminal)
        {
            try
            {
                string allfields = "  Session,  Shift,  Terminal,  NumDocCX,  SaleZoneAreaObjectId,  SerieId,  Number,  OrderNumber,  SessionDate,  CreationUserId,  CreationDate,  CloseUserId,  CloseDate,  SortNumber,  SortLevel,  EntityKeyId,  ItemKeyId,  ItemGroupId,  ItemDescription,  ItemType,  Quantity,  RetailPrice,  TaxId,  TaxValue,  Discount,  DiscountValue,  TotalIncome,  TotalTaxes,  TotalDiscounts,  Total,  PaymentType,  Deleted,  DeletedDate,  Bar,  DocumentTypeId,  IdShop,  ReasonsCancellation,  Observation,  IsOffer,  SortKey,  HoldingTaxValue,  TotalHoldingTaxes,  CurrencyId,  CurrencyRate, PaymentDivisionDiscount,  ServiceTaxValue,  ServiceTaxUserId,  DocumentGuid,  Guid,  ParentGuid,  NetPrice,  OriginWarehouse,  DestinationWarehouse,  DiscountPercent1,  DiscountPercent2,  DiscountPercent3,  TotalNetAmount,  TotalTaxAmount,  TotalAmount,  TaxPointDate,  HeaderDiscountAmount,  StockFlow,  StockBehavior,  TaxAmount,  SecondTaxAmount,  SecondTaxId,  SecondTaxValue,  Measure1,  Measure2,  Measure3 ";



                // The target name is built by appending the number, so terminal 2 gives
                // TmpDocumentsBodys2, and that table must already exist for the insert to run.
                string cmd = @"INSERT INTO TmpDocumentsBodys" + terminal + @"  ( <<BODYFILDS>> ) SELECT <<BODYFILDS>> FROM TmpDocumentsTables Where SaleZoneAreaObjectId = " + IniFile.Terminal + @";";
                cmd = cmd.Replace("<<BODYFILDS>>", allfields);
                Db.CurrentDatabase.ExecuteCommand(cmd);

                string cmd2 = @"DELETE FROM TmpDocumentsTables Where SaleZoneAreaObjectId = " + terminal + @";";
                Db.CurrentDatabase.ExecuteCommand(cmd2);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }



        /// <summary>
        /// Recomputes the ItemType 4 rows on one board (SaleZoneAreaObjectId) at SortLevel above 1,
        /// subtracting the amounts of the other-type rows that share their SortLevel. It then
        /// copies each such row's DiscountValue onto those sibling rows. DowngradeDocumentsMenu
        /// applies the same formulas with the sibling sums added instead. The board number is
        /// concatenated into the text. Returns the ExecuteCommand count, or 0 after logging an
        /// exception.
        /// </summary>
        public int UpdateDocumentsMenu(int boardNumber)
        {
            try
            {
                // Right-hand references use pre-update values, so RetailPrice inside the later
                // formulas is the old price P. S is the sibling RetailPrice sum and D the sibling
                // TotalDiscounts sum, each 0 via ifnull when there are no siblings; rate is
                // (TaxValue + SecondTaxValue) / 100. The price becomes P - S, and Total = Q*P - S
                // - (TotalDiscounts - D). With gross G = (P - S)*Q, TotalTaxes = G - G/(1+rate)
                // and TotalIncome = (Q*P - S) - TotalTaxes, both rounded to 6 places. Example: Q
                // 1, P 10, S 6 and rate 23% give price 4, TotalTaxes 0.747967 and TotalIncome
                // 3.252033.
                string cmd = @" UPDATE TmpDocumentsTables 
                                        SET 
    RetailPrice = RetailPrice - ifnull(
                                        (
                                                        SELECT 
                                                sum( RetailPrice )
                                        FROM 
                                                TmpDocumentsTables x
                                        WHERE 
                                                x.ItemType <> 4
                                        AND 
                                                x.SortLevel = TmpDocumentsTables.SortLevel and x.SaleZoneAreaObjectId = " + boardNumber + @"
                                        GROUP BY 
                                                SortLevel 
    ) , 0),
    Total = Quantity * RetailPrice -

            ifnull(
                        (
                                                        SELECT 
                                                sum( RetailPrice )
                                        FROM 
                                                TmpDocumentsTables x 
                                        WHERE 
                                                x.ItemType <> 4 
                                        AND 
                                                x.SortLevel = TmpDocumentsTables.SortLevel
                                        AND 
                                                x.SaleZoneAreaObjectId = " + boardNumber + @"
                                    GROUP BY 
                    SortLevel 
                ) ,0) -
            (TotalDiscounts - ifnull(
                                    (
                                                       SELECT 
                                                sum( TotalDiscounts )
                                        FROM 
                                                TmpDocumentsTables x
                                        WHERE 
                                                x.ItemType <> 4
                                        AND 
                                                x.SortLevel = TmpDocumentsTables.SortLevel
                                       AND 
                                                x.SaleZoneAreaObjectId = " + boardNumber + @"
                                GROUP BY 
                SortLevel 
            ),0)) ,
     TotalTaxes = round (

                        ((RetailPrice - ifnull
                                                    (
                                                        (
                                                        SELECT 
                                                                sum( RetailPrice )
                                                        FROM 
                                                                TmpDocumentsTables x
                                                        WHERE 
                                                                x.ItemType <> 4
                                                        AND 
                                                        x.SortLevel = TmpDocumentsTables.SortLevel and x.SaleZoneAreaObjectId = " + boardNumber + @"
                                                        GROUP BY 
                                                            SortLevel 
                                                    ),
                                                    0
                                                ))
                                    * 
                                                Quantity)
                            - (((RetailPrice - ifnull
                                                    (
                                                        (
                                                            SELECT 
                                                            sum( RetailPrice )
                                                        FROM 
                                                            TmpDocumentsTables x
                                                        WHERE 
                                                            x.ItemType <> 4                                                         
                                                        AND 
                                                            x.SortLevel = TmpDocumentsTables.SortLevel and x.SaleZoneAreaObjectId = " + boardNumber + @"
                                                        GROUP BY 
                                                            SortLevel 
                                                    ),
                                                0
                                                ))
                                            * 
                                            Quantity)  / (1+ ((TaxValue + SecondTaxValue) * 0.01)))
                            + 0.000000, 6),
 TotalIncome = round (

                        (Quantity * RetailPrice -

                                     ifnull
                                        (
                                            (
                                                    SELECT 
                                                        sum( RetailPrice )
                                                    FROM 
                                                        TmpDocumentsTables x
                                                    WHERE 
                                                        x.ItemType <> 4
                                                    AND 
                                                        x.SortLevel = TmpDocumentsTables.SortLevel and x.SaleZoneAreaObjectId = " + boardNumber + @"
                                                    GROUP BY 
                                                        SortLevel 
                                            ),0
                                        ))

                            - (((RetailPrice - ifnull
                                                    (
                                                        (
                                                                SELECT 
                                                                    sum( RetailPrice )
                                                                FROM 
                                                                    TmpDocumentsTables x
                                                                WHERE 
                                                                    x.ItemType <> 4
                                                                AND 
                                                                    x.SortLevel = TmpDocumentsTables.SortLevel and x.SaleZoneAreaObjectId = " + boardNumber + @"
                                                                GROUP BY 
                                                                    SortLevel 
                                                        ),
                                                    0
                                                    ))
                                                    * 
                                                        Quantity)

                                                - (((RetailPrice - ifnull
                                                                    (
                                                                        (
                                                                            SELECT 
                                                                                    sum( RetailPrice )
                                                                            FROM 
                                                                                    TmpDocumentsTables x
                                                                            WHERE 
                                                                                    x.ItemType <> 4
                                                                            AND 
                                                                                    x.SortLevel = TmpDocumentsTables.SortLevel and x.SaleZoneAreaObjectId = " + boardNumber + @"
                                                                            GROUP BY 
                                                                                    SortLevel 
                                                                        ),
                                                                0
                                                        )) 
                                                        * 
                                                            Quantity)

                                                / (1+ ((TaxValue + SecondTaxValue)* 0.01))))
                        + 0.000000, 6)

                WHERE 
                    SortLevel > 1 
                AND 
                    ItemType = 4 
                    AND 
                    SaleZoneAreaObjectId = " + boardNumber + @";


    UPDATE tmpdocumentstables
			SET
			discountvalue = ifnull((SELECT
			discountvalue
			FROM
			tmpdocumentstables x
			WHERE
			x.SortLevel = tmpdocumentstables.SortLevel
			AND ItemType = 4
			AND SalezoneAreaObjectId = " + boardNumber + @"),0)
			WHERE
			SalezoneAreaObjectId = " + boardNumber + @"
			 AND ItemType <> 4
			 AND SortLevel > 1; ";
                // The batch holds two statements. The second sets DiscountValue of every non-4 row
                // at SortLevel above 1 on the board to that of the ItemType 4 row at the same
                // SortLevel, or 0 when there is none. Unqualified columns inside its subquery
                // resolve to x.
                return Db.CurrentDatabase.ExecuteCommand(cmd);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return 0;
            }
        }

        /// <summary>
        /// Works on the same rows as UpdateDocumentsMenu in the reverse direction. Each ItemType 4
        /// row at SortLevel above 1 gets the sibling RetailPrice sum S added back, and Total
        /// becomes Q*P + S - (TotalDiscounts + D). The same second statement then copies its
        /// DiscountValue onto the siblings. Returns the ExecuteCommand count, or 0 after logging an
        /// exception.
        /// </summary>
        public int DowngradeDocumentsMenu(int boardNumber)
        {
            try
            {
                // Right-hand references again use old values. Continuing the earlier example, a
                // price of 4 with S 6 at rate 23% gives price 10 and gross 10, so TotalTaxes = 10
                // - 10/1.23 = 1.869919 and TotalIncome = 10 - 1.869919 = 8.130081.
                string cmd = @" UPDATE TmpDocumentsTables 
                                        SET 
    RetailPrice = RetailPrice + ifnull(
                                        (
                                                        SELECT 
                                                sum( RetailPrice )
                                        FROM 
                                                TmpDocumentsTables x
                                        WHERE 
                                                x.ItemType <> 4
                                        AND 
                                                x.SortLevel = TmpDocumentsTables.SortLevel and x.SaleZoneAreaObjectId = " + boardNumber + @"
                                        GROUP BY 
                                                SortLevel 
    ) , 0),
    Total = Quantity * RetailPrice +

            ifnull(
                        (
                                                        SELECT 
                                                sum( RetailPrice )
                                        FROM 
                                                TmpDocumentsTables x 
                                        WHERE 
                                                x.ItemType <> 4 
                                        AND 
                                                x.SortLevel = TmpDocumentsTables.SortLevel
                                        AND 
                                                x.SaleZoneAreaObjectId = " + boardNumber + @"
                                    GROUP BY 
                    SortLevel 
                ) ,0) -
            (TotalDiscounts + ifnull(
                                    (
                                                       SELECT 
                                                sum( TotalDiscounts )
                                        FROM 
                                                TmpDocumentsTables x
                                        WHERE 
                                                x.ItemType <> 4
                                        AND 
                                                x.SortLevel = TmpDocumentsTables.SortLevel
                                       AND 
                                                x.SaleZoneAreaObjectId = " + boardNumber + @"
                                GROUP BY 
                SortLevel 
            ),0)) ,
     TotalTaxes = round (

                        ((RetailPrice + ifnull
                                                    (
                                                        (
                                                        SELECT 
                                                                sum( RetailPrice )
                                                        FROM 
                                                                TmpDocumentsTables x
                                                        WHERE 
                                                                x.ItemType <> 4
                                                        AND 
                                                        x.SortLevel = TmpDocumentsTables.SortLevel and x.SaleZoneAreaObjectId = " + boardNumber + @"
                                                        GROUP BY 
                                                            SortLevel 
                                                    ),
                                                    0
                                                ))
                                    * 
                                                Quantity)
                            - (((RetailPrice + ifnull
                                                    (
                                                        (
                                                            SELECT 
                                                            sum( RetailPrice )
                                                        FROM 
                                                            TmpDocumentsTables x
                                                        WHERE 
                                                            x.ItemType <> 4                                                         
                                                        AND 
                                                            x.SortLevel = TmpDocumentsTables.SortLevel and x.SaleZoneAreaObjectId = " + boardNumber + @"
                                                        GROUP BY 
                                                            SortLevel 
                                                    ),
                                                0
                                                ))
                                            * 
                                            Quantity)  / (1+ ((TaxValue + SecondTaxValue) * 0.01)))
                            + 0.000000, 6),
 TotalIncome = round (

                        (Quantity * RetailPrice +

                                     ifnull
                                        (
                                            (
                                                    SELECT 
                                                        sum( RetailPrice )
                                                    FROM 
                                                        TmpDocumentsTables x
                                                    WHERE 
                                                        x.ItemType <> 4
                                                    AND 
                                                        x.SortLevel = TmpDocumentsTables.SortLevel and x.SaleZoneAreaObjectId = " + boardNumber + @"
                                                    GROUP BY 
                                                        SortLevel 
                                            ),0
                                        ))

                            - (((RetailPrice + ifnull
                                                    (
                                                        (
                                                                SELECT 
                                                                    sum( RetailPrice )
                                                                FROM 
                                                                    TmpDocumentsTables x
                                                                WHERE 
                                                                    x.ItemType <> 4
                                                                AND 
                                                                    x.SortLevel = TmpDocumentsTables.SortLevel and x.SaleZoneAreaObjectId = " + boardNumber + @"
                                                                GROUP BY 
                                                                    SortLevel 
                                                        ),
                                                    0
                                                    ))
                                                    * 
                                                        Quantity)

                                                - (((RetailPrice + ifnull
                                                                    (
                                                                        (
                                                                            SELECT 
                                                                                    sum( RetailPrice )
                                                                            FROM 
                                                                                    TmpDocumentsTables x
                                                                            WHERE 
                                                                                    x.ItemType <> 4
                                                                            AND 
                                                                                    x.SortLevel = TmpDocumentsTables.SortLevel and x.SaleZoneAreaObjectId = " + boardNumber + @"
                                                                            GROUP BY 
                                                                                    SortLevel 
                                                                        ),
                                                                0
                                                        )) 
                                                        * 
                                                            Quantity)

                                                / (1+ ((TaxValue + SecondTaxValue) * 0.01))))
                        + 0.000000, 6)

                WHERE 
                    SortLevel > 1 
                AND 
                    ItemType = 4 
                    AND 
                    SaleZoneAreaObjectId = " + boardNumber + @";


    UPDATE tmpdocumentstables
			SET
			discountvalue = ifnull((SELECT
			discountvalue
			FROM
			tmpdocumentstables x
			WHERE
			x.SortLevel = tmpdocumentstables.SortLevel
			AND ItemType = 4
			AND SalezoneAreaObjectId = " + boardNumber + @"),0)
			WHERE
			SalezoneAreaObjectId = " + boardNumber + @"
			 AND ItemType <> 4
			 AND SortLevel > 1; ";
                return Db.CurrentDatabase.ExecuteCommand(cmd);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return 0;
            }
        }

        /// <summary>
        /// Sets the holding tax rate and amount on the document's ItemType 5 rows in tableName.
        /// TotalHoldingTaxes is TotalIncome times the rate over 100, so TotalIncome 200 with rate
        /// 15 gives 30. The + 0.000000 and 100.000000 make SQLite divide in floating point, since
        /// an integer rate such as 15 divided by integer 100 would give 0. Runs through the class's
        /// own ExecuteCommand, and errors are logged and rethrown.
        /// </summary>
        public void UpdateHoldingTaxes(DocumentHeaderBE document, string tableName)
        {
            string cmd = @"update <<TABLENAME>>  set  
	HoldingTaxValue = @p_taxValue, 
	TotalHoldingTaxes =  TotalIncome * (((@p_taxValue) + 0.000000) / 100.000000)
 where 
	Number = @p_number and 
	SerieId = @p_serieId and 
	DocumentTypeId = @p_documentTypeId and 
	ItemType = 5; ";

            // The table name is placed verbatim; the rate and document keys are bound as
            // parameters below.
            cmd = cmd.Replace("<<TABLENAME>>", tableName);

            SqliteParameter[] p = new SqliteParameter[4];
            p[0] = new SqliteParameter("@p_taxValue", (object)document.HoldingTaxValue);
            p[1] = new SqliteParameter("@p_number", (object)document.Number);
            p[2] = new SqliteParameter("@p_serieId", (object)document.SerieId);
            p[3] = new SqliteParameter("@p_documentTypeId", (object)document.DocumentTypeId);
            try
            {
                ExecuteCommand(cmd, p);
            }
            catch (Exception ex)
            {
                Log.Write(ex); throw ex;
            }
        }
    }
}
