/*
 * Adjusts and moves the line rows of documents in MySQL tables, and reads menu composition rows
 * back into DocumentBodyBE objects. AdjustMatchDocumentBody pushes per-tax rounding differences
 * onto one body line: it tries one update first and, if no line matches, moves one currency unit
 * at a time. RollBackDocumentsBodys, MoveToDocumentsBodysOpen and MoveFromTablesToTmp each build a
 * column list with GetTableColumns, leaving out Id, then copy rows with INSERT ... SELECT and
 * delete the source rows. GetMenuComposition maps each selected row field by field and leaves a
 * property unset when its column is NULL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalnoRa.Utils;
using System.Data;
using MySqlConnector;
using RalnoRa.Entities;

namespace RalnoRa.Data
{
    public partial class MySqlDA : ISqlDA
    {

        /// <summary>
        /// Applies each tax's rounded net and total differences to a body line of the document in
        /// tableName, matched by the header's DocumentTypeId, SerieId and Number. The TaxValue
        /// objects are mutated: in the fallback loop their NetRoundValue and TotalRoundValue are
        /// drawn down toward zero. Always returns true, so callers cannot tell from the result
        /// whether any update matched.
        /// </summary>
        public bool AdjustMatchDocumentBody(DocumentHeaderBE header, List<TaxValue> taxValueList, string tableName)
        {
            // Builds the NOT IN list of informative eco-tax item keys. Each key is escaped with
            // MySqlHelper.EscapeString, and a null key becomes empty. For example, keys A and B
            // join to A','B, and the next line wraps them as 'A','B'.
            var itemECOTAX = string.Join("','", GlobalVars.GlobalListItemBE.Where(item => item.IsInformativeEcoTax()).Select(item => MySqlHelper.EscapeString(item.KeyId ?? string.Empty)).ToArray() );
            itemECOTAX = "'" + itemECOTAX + "'" ;
            foreach (TaxValue taxValue in taxValueList)
            {
                // Tax entries whose net and total differences are both zero are skipped, so only
                // taxes with something to adjust issue updates.
                if (Math.Abs(taxValue.NetRoundValue) > Decimal.Zero || Math.Abs(taxValue.TotalRoundValue) > Decimal.Zero)
                {
                    MySqlParameter[] mySqlParameter = new MySqlParameter[6];

                    // MySQL evaluates single-table UPDATE assignments left to right, using
                    // already-updated values. TotalTaxAmount and TaxAmount therefore come from the
                    // new totals, and TotalDiscounts uses the old HeaderDiscountAmount before it
                    // is replaced. Example: TotalAmount 10.00 and TotalNetAmount 8.13, each
                    // reduced by 0.01, give 9.99 and 8.12, so TotalTaxAmount becomes 1.87. The
                    // WHERE clause keeps both amounts positive and net no larger than total. LIMIT
                    // 1 changes at most one line.
                    string sql = @" UPDATE <<TABLENAME>>  SET TotalAmount = TotalAmount -(@p_totalAmount),
    TotalNetAmount = TotalNetAmount -(@p_totalNetamount),
    TotalTaxAmount = TotalAmount - TotalNetAmount,
    TaxAmount = TotalTaxAmount - SecondTaxAmount,
    TotalDiscounts = (TotalDiscounts - HeaderDiscountAmount) + (Total - TotalAmount),
    HeaderDiscountAmount = Total - TotalAmount
 WHERE   DocumentTypeId = @p_documentTypeId
   and SerieId = @p_serieId
 	and Number = @p_number
 	and TaxId = @p_taxId
 	and TotalNetAmount - (@p_totalNetamount) > 0
 	and TotalAmount - (@p_totalAmount) > 0
   and TotalNetAmount - (@p_totalNetamount) <= TotalAmount - (@p_totalAmount)
   and ItemKeyId <> '9017'
 and ItemKeyId NOT IN (" + itemECOTAX + ") LIMIT 1; ";

                    // The table name is spliced in by text replacement because identifiers cannot
                    // be bound as parameters.
                    sql = sql.Replace("<<TABLENAME>>", tableName);
                    mySqlParameter[0] = new MySqlParameter("@p_documentTypeId", header.DocumentTypeId);
                    mySqlParameter[1] = new MySqlParameter("@p_serieId", header.SerieId);
                    mySqlParameter[2] = new MySqlParameter("@p_number", header.Number);
                    mySqlParameter[3] = new MySqlParameter("@p_taxId", taxValue.Id);
                    mySqlParameter[4] = new MySqlParameter("@p_totalNetamount", taxValue.NetRoundValue);
                    mySqlParameter[5] = new MySqlParameter("@p_totalAmount", taxValue.TotalRoundValue);

                    // A result of 0 means no line met the WHERE conditions for the full difference
                    // at once, which sends control to the stepwise fallback.
                    int resUpdate = Db.CurrentDatabase.ExecuteCommand(sql, mySqlParameter);
                    //# If we were not able to find a match, we should find a solution that
                    //# will adjust the values.
                    if (resUpdate == 0)
                    {
                        // One step equals the smallest unit of the document currency, for example
                        // 2 decimal places gives 10^-2 = 0.01. Math.Pow works in double, and the
                        // result is converted to decimal.
                        decimal resolution = Convert.ToDecimal(Math.Pow(10.00, -1 * header.OriginalCurrency.DecimalPlaces));
                        // The step carries the sign of the difference, for example NetRoundValue
                        // -0.03 gives iteratorNet -0.01. Subtracting the step then moves the
                        // difference toward zero.
                        decimal iteratorNet = taxValue.NetRoundValue > Decimal.Zero ? resolution : Decimal.MinusOne * resolution;
                        decimal iteratorTotal = taxValue.TotalRoundValue > Decimal.Zero ? resolution : Decimal.MinusOne * resolution;

                        // This block is only reached after the outer check passed, so the flag
                        // starts true. The loop below then stops when the flag is cleared.
                        bool changedAdjustTaxValues = false;
                        if(Math.Abs(taxValue.NetRoundValue) > Decimal.Zero || Math.Abs(taxValue.TotalRoundValue) > Decimal.Zero)
                            changedAdjustTaxValues = true;

                        // Continues while any difference remains and the previous step still
                        // updated a line.
                        while ((Math.Abs(taxValue.NetRoundValue) > Decimal.Zero || Math.Abs(taxValue.TotalRoundValue) > Decimal.Zero) && changedAdjustTaxValues)
                        {
                            //# We need to zero the parameter so that in half iterations one of the values doesnt
                            //# get calculated because already matched
                            if (Math.Abs(taxValue.NetRoundValue) > Decimal.Zero)
                            {
                                // Sends one step instead of the whole difference and subtracts it
                                // from what remains. For example, a 0.03 net difference with step
                                // 0.01 leaves 0.02, then 0.01, then 0.00 over three passes.
                                mySqlParameter[4] = new MySqlParameter("@p_totalNetamount", iteratorNet);
                                taxValue.NetRoundValue = taxValue.NetRoundValue - iteratorNet;
                            }
                            else
                            {
                                // With a zero parameter the UPDATE leaves TotalNetAmount unchanged
                                // on this pass, while the total side keeps moving.
                                mySqlParameter[4] = new MySqlParameter("@p_totalNetamount", DbType.Decimal);
                                mySqlParameter[4].Value = Decimal.Zero;
                            }
                            if (Math.Abs(taxValue.TotalRoundValue) > Decimal.Zero)
                            {
                                // Same stepping as the net side, applied to the total difference
                                // with its own sign.
                                mySqlParameter[5] = new MySqlParameter("@p_totalAmount", iteratorTotal);
                                taxValue.TotalRoundValue = taxValue.TotalRoundValue - iteratorTotal;
                            }
                            else
                            {
                                // Zero total step, so only the net column moves on this pass.
                                mySqlParameter[5] = new MySqlParameter("@p_totalAmount", DbType.Decimal);
                                mySqlParameter[5].Value = Decimal.Zero;
                            }

                            // Each step is a separate UPDATE with LIMIT 1, so consecutive steps
                            // may land on different matching lines.
                            resUpdate = Db.CurrentDatabase.ExecuteCommand(sql, mySqlParameter);

                            // Stops once both differences are used up or when a step matched no
                            // line. In the latter case the unapplied remainder stays in taxValue.
                            if ((Math.Abs(taxValue.NetRoundValue) <= Decimal.Zero && Math.Abs(taxValue.TotalRoundValue) <= Decimal.Zero) || resUpdate <= 0)
                                changedAdjustTaxValues = false;
                        }
                    }
                }
            }
            return true;
        }


        /// <summary>
        /// Copies a document's body rows, matched by type, serie, number and Guid, from
        /// fromTableName into toTableName, then deletes them from the source. A null or empty
        /// toTableName only deletes. Returns true when the command reports more than zero affected
        /// rows.
        /// </summary>
        public bool RollBackDocumentsBodys(string fromTableName, DocumentHeaderBE doc, string toTableName)
        {
            try
            {
                // The column list comes from the source table, and the same names are used for the
                // target table. Both tables must therefore have these columns.
                List<string> cols = GetTableColumns(fromTableName);
                string fields = String.Empty;
                // Id is left out so the target table assigns its own ids. A comma follows each
                // kept column that is not at the last index, so columns Id, A, B give A,B.
                for (int i = 0; i < cols.Count; i++)
                {
                    if (!cols[i].Equals("Id"))
                    {
                        fields += cols[i];
                        if (i < cols.Count - 1)
                        {
                            fields += ",";
                        }
                    }
                }
                // Both statements go in one command, with INSERT first so the rows are copied
                // before the DELETE removes them.
                string sql = "INSERT INTO <<TOTABLENAME>> ( <<BODYFILDS>> ) SELECT <<BODYFILDS>> FROM <<FROMTABLENAME>> WHERE DocumentTypeId = @p_documentTypeId and SerieId = @p_serieId and Number = @p_number and DocumentGuid = @p_documentGuid" +
                    ";DELETE FROM <<FROMTABLENAME>> WHERE DocumentTypeId = @p_documentTypeId and SerieId = @p_serieId and Number = @p_number and DocumentGuid = @p_documentGuid;";
                // Without a target table the copy is dropped and only the delete remains.
                if (String.IsNullOrEmpty(toTableName))
                {
                    sql = "DELETE FROM <<FROMTABLENAME>> WHERE DocumentTypeId = @p_documentTypeId and SerieId = @p_serieId and Number = @p_number and DocumentGuid = @p_documentGuid;";
                }
                
                // The same list fills both the INSERT columns and the SELECT columns, so values
                // line up by position.
                sql = sql.Replace("<<BODYFILDS>>", fields);
                sql = sql.Replace("<<TOTABLENAME>>", toTableName);
                sql = sql.Replace("<<FROMTABLENAME>>", fromTableName);

                MySqlParameter[] mySqlParameters = new MySqlParameter[4];
                mySqlParameters[0] = new MySqlParameter("@p_documentTypeId", doc.DocumentTypeId);
                mySqlParameters[1] = new MySqlParameter("@p_serieId", doc.SerieId);
                mySqlParameters[2] = new MySqlParameter("@p_number", doc.Number);
                // The Guid is sent as its string form to compare against DocumentGuid.
                mySqlParameters[3] = new MySqlParameter("@p_documentGuid", doc.Guid.ToString());

                return Db.CurrentDatabase.ExecuteCommand(sql,mySqlParameters) > 0;
            }
            catch (Exception ex)
            {
                // The error is logged and then raised again to the caller. The two move methods
                // below only log.
                Utils.Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Copies every row of TmpDocumentsTables into DocumentsBodysOpen and then empties
        /// TmpDocumentsTables. The column list is read from this terminal's TmpDocumentsBodys
        /// table, named with IniFile.Terminal.
        /// </summary>
        public void MoveToDocumentsBodysOpen()
        {
            try
            {
                List<string> cols = GetTableColumns("TmpDocumentsBodys" + IniFile.Terminal.ToString());
                string fields = String.Empty;
                for (int i = 0; i < cols.Count; i++)
                {
                    // Id is excluded so DocumentsBodysOpen numbers the copied rows itself.
                    if (!cols[i].Equals("Id"))
                    {
                        fields += cols[i];
                        if (i < cols.Count - 1)
                        {
                            fields += ",";
                        }
                    }
                }
                string sql = "INSERT INTO DocumentsBodysOpen ( <<BODYFILDS>> ) SELECT <<BODYFILDS>> FROM TmpDocumentsTables;";
                sql = sql.Replace("<<BODYFILDS>>", fields);
                // Insert and delete run as two separate commands, so an error between them leaves
                // the rows in both tables.
                Db.CurrentDatabase.ExecuteCommand(sql);
                string sqlDelete = "DELETE FROM TmpDocumentsTables;";
                Db.CurrentDatabase.ExecuteCommand(sqlDelete);
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so the caller gets no signal that the move
                // failed.
                Utils.Log.Write(ex);
            }
        }

        /// <summary>
        /// Moves the rows of TmpDocumentsTables whose SaleZoneAreaObjectId equals terminal into
        /// that terminal's table. For example, terminal 3 uses TmpDocumentsBodys3. The copied rows
        /// are then deleted from TmpDocumentsTables.
        /// </summary>
        public void MoveFromTablesToTmp(int terminal)
        {
            try
            {
                List<string> cols = GetTableColumns("TmpDocumentsBodys" + terminal.ToString());
                string fields = String.Empty;
                for (int i = 0; i < cols.Count; i++)
                {
                    if (!cols[i].Equals("Id"))
                    {
                        fields += cols[i];
                        if (i < cols.Count - 1)
                        {
                            fields += ",";
                        }
                    }
                }
                // The terminal number is an int, so concatenating it yields only digits in both
                // the table name and the filter.
                string sql = "INSERT INTO TmpDocumentsBodys" + terminal.ToString() + "  ( <<BODYFILDS>> ) SELECT <<BODYFILDS>> FROM TmpDocumentsTables Where SaleZoneAreaObjectId = "+terminal.ToString()+";";
                sql = sql.Replace("<<BODYFILDS>>", fields);
                Db.CurrentDatabase.ExecuteCommand(sql);
                // The delete uses the same filter as the copy, so rows of other terminals stay in
                // TmpDocumentsTables.
                string sqlDelete = "DELETE FROM TmpDocumentsTables Where SaleZoneAreaObjectId = " + terminal.ToString() + ";";
                Db.CurrentDatabase.ExecuteCommand(sqlDelete);
            }
            catch (Exception ex)
            {
                // As in MoveToDocumentsBodysOpen, failures are only logged.
                Utils.Log.Write(ex);
            }
        }

        /// <summary>
        /// Returns the lines in dataTable whose SortLevel equals menuId, excluding ItemType 4. The
        /// result is an empty list when nothing matches or no table comes back, and null when an
        /// exception occurs.
        /// </summary>
        public List<DocumentBodyBE> GetMenuComposition(string dataTable, Int32 menuId)
        {
            
                try
                {
                    String sql = "SELECT * FROM "+dataTable+" WHERE SortLevel = " + menuId.ToString() +" and ItemType <> 4;";
                    DataTable t = Db.CurrentDatabase.GetDataTable(sql);
                    List<DocumentBodyBE> composition = new List<DocumentBodyBE>();
                    if (t != null)
                    {
                        for (Int32 i = 0; i < t.Rows.Count; i++)
                        {
                            DocumentBodyBE doc = new DocumentBodyBE();
                            DataRow row = t.Rows[i];
                            // Id is read without a NULL check, so it must be present in every row.
                            doc.Id = Convert.ToInt32(row["Id"]);
                            // Integer columns go through ToString and Convert.ToInt32, and decimal
                            // columns through StringUtils.StringToDecimal. A NULL column leaves
                            // the property at its default.
                            if (!row.IsNull("Session")) { doc.Session = Convert.ToInt32(row["Session"].ToString()); };
                            if (!row.IsNull("Shift")) { doc.Shift = Convert.ToInt32(row["Shift"].ToString()); };
                            if (!row.IsNull("SaleZoneAreaObjectId")) { doc.SaleZoneAreaObjectId = Convert.ToInt32(row["SaleZoneAreaObjectId"].ToString()); };
                            if (!row.IsNull("DocumentTypeId")) { doc.DocumentTypeId = Convert.ToInt32(row["DocumentTypeId"].ToString()); };
                            if (!row.IsNull("SerieId")) { doc.SerieId = Convert.ToInt32(row["SerieId"].ToString()); };
                            if (!row.IsNull("Number")) { doc.Number = Convert.ToInt32(row["Number"].ToString()); };
                            if (!row.IsNull("SessionDate")) { doc.SessionDate = Convert.ToDateTime(row["SessionDate"].ToString()); };
                            if (!row.IsNull("CreationUserId")) { doc.CreationUserId = Convert.ToInt32(row["CreationUserId"].ToString()); };
                            if (!row.IsNull("CloseUserId")) { doc.CloseUserId = Convert.ToInt32(row["CloseUserId"].ToString()); };
                            if (!row.IsNull("SortNumber")) { doc.SortNumber = Convert.ToInt32(row["SortNumber"].ToString()); };
                            if (!row.IsNull("SortLevel")) { doc.SortLevel = Convert.ToInt32(row["SortLevel"].ToString()); };
                            if (!row.IsNull("EntityKeyId")) { doc.EntityKeyId = row["EntityKeyId"].ToString(); };
                            if (!row.IsNull("ItemKeyId")) { doc.ItemKeyId = row["ItemKeyId"].ToString(); };
                            if (!row.IsNull("ItemGroupId")) { doc.ItemGroupId = Convert.ToInt32(row["ItemGroupId"].ToString()); };
                            if (!row.IsNull("ItemDescription")) { doc.ItemDescription = row["ItemDescription"].ToString(); };
                            if (!row.IsNull("ItemType")) { doc.ItemType = Convert.ToInt32(row["ItemType"].ToString()); };
                            if (!row.IsNull("Quantity")) { doc.Quantity = Utils.StringUtils.StringToDecimal(row["Quantity"].ToString()); };
                            if (!row.IsNull("RetailPrice")) { doc.RetailPrice = Utils.StringUtils.StringToDecimal(row["RetailPrice"].ToString()); };
                            if (!row.IsNull("TaxId")) { doc.TaxId = Convert.ToInt32(row["TaxId"].ToString()); };
                            if (!row.IsNull("TaxValue")) { doc.TaxValue = Utils.StringUtils.StringToDecimal(row["TaxValue"].ToString()); };
                            if (!row.IsNull("Discount")) { doc.Discount = row["Discount"].ToString(); };
                            if (!row.IsNull("DiscountValue")) { doc.DiscountValue = Utils.StringUtils.StringToDecimal(row["DiscountValue"].ToString()); };
                            if (!row.IsNull("TotalIncome")) { doc.TotalIncome = Utils.StringUtils.StringToDecimal(row["TotalIncome"].ToString()); };
                            if (!row.IsNull("TotalTaxes")) { doc.TotalTaxes = Utils.StringUtils.StringToDecimal(row["TotalTaxes"].ToString()); };
                            if (!row.IsNull("TotalDiscounts")) { doc.TotalDiscounts = Utils.StringUtils.StringToDecimal(row["TotalDiscounts"].ToString()); };
                            if (!row.IsNull("Total")) { doc.Total = Utils.StringUtils.StringToDecimal(row["Total"].ToString()); };
                            if (!row.IsNull("PaymentType")) { doc.PaymentType = Convert.ToInt32(row["PaymentType"].ToString()); };
                            if (!row.IsNull("Deleted")) { doc.Deleted = DbUtil.GetBoolean(row["Deleted"]); };
                            if (!row.IsNull("OrderNumber")) { doc.OrderNumber = Convert.ToInt32(row["OrderNumber"].ToString()); };
                            if (!row.IsNull("CreationDate")) { doc.CreationDate = Convert.ToDateTime(row["CreationDate"].ToString()); };
                            // The CloseDate column fills the ClosedDate property.
                            if (!row.IsNull("CloseDate")) { doc.ClosedDate = Convert.ToDateTime(row["CloseDate"].ToString()); };
                            if (!row.IsNull("DeletedDate")) { doc.DeletedDate = Convert.ToDateTime(row["DeletedDate"].ToString()); };
                            if (!row.IsNull("Terminal")) { doc.Terminal = Convert.ToInt32(row["Terminal"].ToString()); };
                            if (!row.IsNull("NumDocCX")) { doc.NumDocCX = Convert.ToInt32(row["NumDocCX"].ToString()); };
                            if (!row.IsNull("Bar")) { doc.Bar = Convert.ToInt32(row["Bar"].ToString()); };
                            if (!row.IsNull("IdShop")) { doc.IdShop = Convert.ToInt32(row["IdShop"].ToString()); };
                            if (!row.IsNull("ReasonsCancellation")) { doc.ReasonsCancellation = Convert.ToInt32(row["ReasonsCancellation"].ToString()); };
                            if (!row.IsNull("Observation")) { doc.Observation = row["Observation"].ToString(); };
                            // IsOffer text "2" maps to Automatic and "1" to Manual. Any other
                            // value maps to None.
                            if (!row.IsNull("IsOffer")) { string v = row["IsOffer"].ToString(); if (v == "2") { doc.IsOffer = OfferMethod.Automatic; } else if (v == "1") { doc.IsOffer = OfferMethod.Manual; } else { doc.IsOffer = OfferMethod.None; } }
                            if (!row.IsNull("SortKey")) { doc.SortKey = Convert.ToInt32(row["SortKey"].ToString()); };
                            if (!row.IsNull("HoldingTaxValue")) { doc.HoldingTaxValue = Utils.StringUtils.StringToDecimal(row["HoldingTaxValue"].ToString()); };
                            if (!row.IsNull("TotalHoldingTaxes")) { doc.TotalHoldingTaxes = Utils.StringUtils.StringToDecimal(row["TotalHoldingTaxes"].ToString()); };
                            if (!row.IsNull("CurrencyId")) { doc.CurrencyId = Convert.ToInt32(row["CurrencyId"].ToString()); };
                            if (!row.IsNull("CurrencyRate")) { doc.CurrencyRate = Utils.StringUtils.StringToDecimal(row["CurrencyRate"].ToString()); };
                            if (!row.IsNull("PaymentDivisionDiscount")) { doc.PaymentDivisionDiscount = Utils.StringUtils.StringToDecimal(row["PaymentDivisionDiscount"].ToString()); };
                            if (!row.IsNull("ServiceTaxValue")) { doc.ServiceTaxValue = Utils.StringUtils.StringToDecimal(row["ServiceTaxValue"].ToString()); };
                            if (!row.IsNull("ServiceTaxUserId")) { doc.ServiceTaxUserId = Convert.ToInt32(row["ServiceTaxUserId"].ToString()); };
                            // Guid columns are parsed only when they are neither NULL nor empty
                            // text, because constructing a Guid from empty text would throw.
                            if (!row.IsNull("DocumentGuid") && !String.IsNullOrEmpty(row["DocumentGuid"].ToString())) { doc.DocumentGuid = new Guid(row["DocumentGuid"].ToString()); };
                            if (!row.IsNull("Guid") && !String.IsNullOrEmpty(row["Guid"].ToString())) { doc.Guid = new Guid(row["Guid"].ToString()); };
                            if (!row.IsNull("ParentGuid") && !String.IsNullOrEmpty(row["ParentGuid"].ToString())) { doc.ParentGuid = new Guid(row["ParentGuid"].ToString()); };
                            if (!row.IsNull("NetPrice")) { doc.NetPrice = Utils.StringUtils.StringToDecimal(row["NetPrice"].ToString()); };
                            if (!row.IsNull("OriginWarehouse")) { doc.OriginWarehouse = Convert.ToInt32(row["OriginWarehouse"].ToString()); };
                            if (!row.IsNull("DestinationWarehouse")) { doc.DestinationWarehouse = Convert.ToInt32(row["DestinationWarehouse"].ToString()); };
                            if (!row.IsNull("DiscountPercent1")) { doc.DiscountPercent1 = Utils.StringUtils.StringToDecimal(row["DiscountPercent1"].ToString()); };
                            if (!row.IsNull("DiscountPercent2")) { doc.DiscountPercent2 = Utils.StringUtils.StringToDecimal(row["DiscountPercent2"].ToString()); };
                            if (!row.IsNull("DiscountPercent3")) { doc.DiscountPercent3 = Utils.StringUtils.StringToDecimal(row["DiscountPercent3"].ToString()); };
                            if (!row.IsNull("TotalNetAmount")) { doc.TotalNetAmount = Utils.StringUtils.StringToDecimal(row["TotalNetAmount"].ToString()); };
                            if (!row.IsNull("TotalTaxAmount")) { doc.TotalTaxAmount = Utils.StringUtils.StringToDecimal(row["TotalTaxAmount"].ToString()); };
                            if (!row.IsNull("TotalAmount")) { doc.TotalAmount = Utils.StringUtils.StringToDecimal(row["TotalAmount"].ToString()); };
                            // Unlike the other dates, a NULL TaxPointDate gets the fixed default
                            // built here rather than being left unset.
                            if (!row.IsNull("TaxPointDate")) { doc.TaxPointDate = Convert.ToDateTime(row["TaxPointDate"].ToString()); } else { doc.TaxPointDate = new DateTime(1900, 1, 1); };
                            if (!row.IsNull("HeaderDiscountAmount")) { doc.HeaderDiscountAmount = Utils.StringUtils.StringToDecimal(row["HeaderDiscountAmount"].ToString()); };
                            if (!row.IsNull("Commission")) { doc.Commission = Utils.StringUtils.StringToDecimal(row["Commission"].ToString()); };
                            if (!row.IsNull("StockFlow")) { doc.StockFlow = Convert.ToInt32(row["StockFlow"].ToString()); };
                            if (!row.IsNull("StockBehavior")) { doc.StockBehavior = Convert.ToInt32(row["StockBehavior"].ToString()); };
                            if (!row.IsNull("LastCostPrice")) { doc.LastCostPrice = Utils.StringUtils.StringToDecimal(row["LastCostPrice"].ToString()); };
                            if (!row.IsNull("AverageCostPrice")) { doc.AverageCostPrice = Utils.StringUtils.StringToDecimal(row["AverageCostPrice"].ToString()); };
                            if (!row.IsNull("TaxAmount")) { doc.TaxAmount = Utils.StringUtils.StringToDecimal(row["TaxAmount"].ToString()); };
                            if (!row.IsNull("SecondTaxAmount")) { doc.SecondTaxAmount = Utils.StringUtils.StringToDecimal(row["SecondTaxAmount"].ToString()); };
                            if (!row.IsNull("SecondTaxId")) { doc.SecondTaxId = Convert.ToInt32(row["SecondTaxId"].ToString()); };
                            if (!row.IsNull("SecondTaxValue")) { doc.SecondTaxValue = Utils.StringUtils.StringToDecimal(row["SecondTaxValue"].ToString()); };
                            if (!row.IsNull("Measure1")) { doc.Measure1 = Utils.StringUtils.StringToDecimal(row["Measure1"].ToString()); };
                            if (!row.IsNull("Measure2")) { doc.Measure2 = Utils.StringUtils.StringToDecimal(row["Measure2"].ToString()); };
                            if (!row.IsNull("Measure3")) { doc.Measure3 = Utils.StringUtils.StringToDecimal(row["Measure3"].ToString()); };
                            composition.Add(doc);
                        }
                        // Both branches return the same list, which is empty when no table was
                        // returned.
                        return composition;
                    }
                    else
                    {
                        return composition;
                    }
                }
                catch (Exception ex)
                {
                    Utils.Log.Write(ex);
                    // Null on error lets callers tell a failure apart from an empty composition.
                    return null;
                }
        }
    }
}
