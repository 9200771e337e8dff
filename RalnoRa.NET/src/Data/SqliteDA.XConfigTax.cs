/*
 * Reads and writes the tax configuration tables in SQLite: regions, tax exemptions and the links
 * between tax groups. It also loads one day's cashier-flow document headers into entity objects.
 * Each region and exemption method builds a SqliteParameter array whose names match the @p_
 * placeholders in its SQL, then passes both to the class's ExecuteCommand, GetDataRow or
 * GetDataTable helper. Those methods log any exception with Log.Write and rethrow it, while
 * XConfigTaxGroupMakeLinks catches nothing and GetDayDocumentHeader logs and returns null instead.
 * Regions are addressed by numeric Id and exemptions by KeyId, and deleting a region first queries
 * XConfigTaxesGroups so that a region still referenced there is not removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;
using Mono.Data.Sqlite;
using Dapper;


namespace RalnoRa.Data
{
    public partial class SqliteDA : ISqlDA
    {
        #region XConfigTax

        #region Region

        /// <summary>
        /// Writes KeyId, CountryId and Description as a new row and passes the int from
        /// ExecuteCommand straight back. Nothing here looks for an existing region with the same
        /// KeyId and CountryId, so whether a duplicate pair is rejected depends on the table
        /// itself. If a duplicate is accepted, the key-pair overload of XConfigRegionSelect returns
        /// only a single row for that pair.
        /// </summary>
        public int XConfigRegionInsert(XConfigRegionBE region)
        {
            // The array holds exactly four parameters, and every slot is filled below before the
            // call, so no null element reaches ExecuteCommand.
            SqliteParameter[] spParams = new SqliteParameter[4];
            string sql = @"insert into xconfigregions
                              (
                    KeyId, CountryId, Description
                              )
                              values
                              (
                    @p_keyId, @p_countryId, @p_description
                              )";
            try
            {
                // The @p_id and extra parameters are bound even though the statement does not use
                // them; only KeyId, CountryId and Description are written, and Id is left to the
                // database.
                spParams[0] = new SqliteParameter("@p_id", region.Id);
                // Each parameter name must match its placeholder in the SQL text, including the
                // @p_ prefix, for the value to be bound to that position.
                spParams[1] = new SqliteParameter("@p_keyId", region.KeyId);
                spParams[2] = new SqliteParameter("@p_countryId", region.CountryId);
                spParams[3] = new SqliteParameter("@p_description", region.Description);

                // The result of ExecuteCommand is returned unchanged; no further check is made on
                // it here.
                return ExecuteCommand(sql, spParams);
            }
            catch (Exception ex)
            {
                // The exception is written to the log before it leaves this method, so a caller
                // that logs as well records the same failure a second time.
                Log.Write(ex);
                // throw ex resets the stack trace to this line, so the logged exception is the
                // only record of the original origin.
                throw ex;
            }
        }

        /// <summary>
        /// Changes the Description of the row whose Id equals region.Id. An Id that matches no row
        /// raises no exception here; ExecuteCommand's result for that statement is returned as is,
        /// so a caller that needs to know whether anything changed must inspect it.
        /// </summary>
        public int XConfigRegionUpdate(XConfigRegionBE region)
        {
            SqliteParameter[] spParams = new SqliteParameter[4];
            // Only Description is changed; KeyId and CountryId are bound but ignored, so a region
            // cannot be moved to another key or country through this method.
            string sql = @"update xconfigregions
                    set
                    Description = @p_description
                      Where Id = @p_id;";
            try
            {
                spParams[0] = new SqliteParameter("@p_id", region.Id);
                spParams[1] = new SqliteParameter("@p_keyId", region.KeyId);
                spParams[2] = new SqliteParameter("@p_countryId", region.CountryId);
                spParams[3] = new SqliteParameter("@p_description", region.Description);

                return ExecuteCommand(sql, spParams);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Two separate statements without a transaction: a tax group referencing this region could
        /// be added between the check and the delete.
        /// </summary>
        public int XConfigRegionDelete(XConfigRegionBE region)
        {
            // This single Id parameter serves only the in-use query; the delete further down
            // builds its own array carrying the same value.
            SqliteParameter[] spParams = new SqliteParameter[1];
            spParams[0] = new SqliteParameter("@p_id", region.Id);

            // Check whether it is in use first
            try
            {
                // A region referenced by any tax group must not be deleted; this check runs before
                // the delete and aborts it by throwing.
                string sql = "select 1 from XConfigTaxesGroups where RegionId = @p_id;";
                IDbDataParameter[] parms = spParams;
                // GetDataTable is used only to test for existence. The query returns one row per
                // tax group that names this region, so a region used by three groups yields three
                // rows, and any count above zero stops the delete.
                DataTable result = GetDataTable(sql, parms);

                // A null table is treated the same as an empty one, meaning the region is not in
                // use, and the delete goes ahead.
                if (null != result && result.Rows.Count > 0)
                {
                    // This exception is raised inside the try, so it is logged by the catch below
                    // before being rethrown to the caller.
                    throw new Exception("Region in Use.");
                }
            }
            catch (Exception err)
            {
                // A failed query and the in-use exception both end here and are rethrown, so
                // control never reaches the delete statement in either case.
                Log.Write(err);
                throw err;
            }

            // proceed

            spParams = new SqliteParameter[1];
            // A new parameter array is built for the delete instead of reusing the array bound to
            // the check query.
            string sqlDelete = @"delete from xconfigregions
                    Where Id = @p_id;";
            try
            {
                spParams[0] = new SqliteParameter("@p_id", region.Id);

                string sql = sqlDelete;
                IDbDataParameter[] parms = spParams;
                // Removes only the row with this Id; the return value is whatever ExecuteCommand
                // reports for the delete.
                return ExecuteCommand(sql, parms);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// The returned region has no Id set; callers that need it must keep the id they passed in.
        /// </summary>
        public XConfigRegionBE XConfigRegionSelect(int id)
        {
            SqliteParameter[] spParams = new SqliteParameter[1];
            string sql = @"select 
                    KeyId, CountryId, Description
                              from xconfigregions
                              Where Id = @p_id;";
            try
            {
                // The Id is bound as a parameter, so its value never becomes part of the SQL text.
                spParams[0] = new SqliteParameter("@p_id", id);

                IDbDataParameter[] parms = spParams;

                // The null branch below relies on GetDataRow giving null when no region has this
                // Id.
                DataRow result = GetDataRow(sql, parms);

                if (null != result)
                {
                    XConfigRegionBE region = new XConfigRegionBE();
                    // A NULL KeyId becomes an empty string here, since the text form of DBNull is
                    // empty.
                    region.KeyId = result["KeyId"].ToString();
                    // CountryId has no null check, so a NULL value makes Convert.ToInt32 on an
                    // empty string throw.
                    region.CountryId = Convert.ToInt32(result["CountryId"].ToString());
                    // IsNull checks the column for DBNull before reading, so only a stored value
                    // is copied as text.
                    if (!result.IsNull("Description"))
                    {
                        region.Description = result["Description"].ToString();
                    }
                    else
                    {
                        // A NULL Description is returned as an empty string, so callers never see
                        // null for this field.
                        region.Description = "";
                    }

                    // The region is a new object filled only from the selected row; changing it
                    // alters nothing in the database.
                    return region;
                }
                else
                {
                    // Callers get null for an unknown Id and must test for it before using the
                    // result.
                    return null;
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Looks a region up by its natural key pair; returns null when no row matches, and if
        /// several rows match, the one GetDataRow returns is used.
        /// </summary>
        public XConfigRegionBE XConfigRegionSelect(string keyId, int countryId)
        {
            // Both parts of the key are bound, so the WHERE clause matches only on the pair. For
            // example, a KeyId stored under CountryId 2 is not found when the lookup passes
            // CountryId 1.
            SqliteParameter[] spParams = new SqliteParameter[2];
            string sql = @"select 
                    Id, Description
                              from xconfigregions
                              Where KeyId = @p_keyId and CountryId = @p_countryId;";
            try
            {
                spParams[0] = new SqliteParameter("@p_keyId", keyId);
                spParams[1] = new SqliteParameter("@p_countryId", countryId);

                IDbDataParameter[] parms = spParams;

                DataRow result = GetDataRow(sql, parms);

                if (null != result)
                {
                    XConfigRegionBE region = new XConfigRegionBE();
                    // When Id is NULL the property keeps whatever default XConfigRegionBE gives
                    // it, so a returned region does not by itself prove that a stored Id was read.
                    if (!result.IsNull("Id"))
                    {
                        // Id is converted from its text form, so a stored value that is not a
                        // whole number throws and is logged and rethrown by the catch below.
                        region.Id = Convert.ToInt32(result["Id"].ToString());
                    }
                    // KeyId and CountryId are copied from the arguments, not read back from the
                    // row.
                    region.KeyId = keyId;
                    region.CountryId = countryId;
                    if (!result.IsNull("Description"))
                    {
                        region.Description = result["Description"].ToString();
                    }
                    else
                    {
                        region.Description = "";
                    }

                    return region;
                }
                else
                {
                    // No row for the pair gives null rather than an empty region object.
                    return null;
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        #endregion Region

        #region TaxExemptions

        /// <summary>
        /// Adds an exemption identified by KeyId, the column that the update, delete and select
        /// below all match on. No duplicate check is made. If the table accepts a second row with
        /// the same KeyId, the update and delete act on every such row, while the select returns
        /// only one of them.
        /// </summary>
        public int XConfigTaxExemptionInsert(XConfigTaxExemptionBE taxExemption)
        {
            // Three slots, one for each column written; exemptions carry no numeric Id parameter.
            SqliteParameter[] spParams = new SqliteParameter[3];
            string sql = @"insert into xconfigtaxesexemptions
                              (
                    KeyId, Description, DocumentDescription
                              )
                              values
                              (
                    @p_keyId, @p_description, @p_documentDescription
                              )";
            try
            {
                spParams[0] = new SqliteParameter("@p_keyId", taxExemption.KeyId);
                spParams[1] = new SqliteParameter("@p_description", taxExemption.Description);
                spParams[2] = new SqliteParameter("@p_documentDescription", taxExemption.DocumentDescription);

                return ExecuteCommand(sql, spParams);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Both text columns are replaced together, so a caller changing only one of them must pass
        /// the current value of the other, for example as read through XConfigTaxExemptionSelect.
        /// </summary>
        public int XConfigTaxExemptionUpdate(XConfigTaxExemptionBE taxExemption)
        {
            SqliteParameter[] spParams = new SqliteParameter[3];
            // Exemptions are keyed by KeyId, not by a numeric Id; an unknown KeyId updates zero
            // rows and the 0 is returned without an error.
            string sql = @"update xconfigtaxesexemptions
                    set
                    Description = @p_description, DocumentDescription = @p_documentDescription
                    Where KeyId = @p_keyId;";
            try
            {
                // KeyId serves only as the match condition; this method never changes the stored
                // key itself.
                spParams[0] = new SqliteParameter("@p_keyId", taxExemption.KeyId);
                spParams[1] = new SqliteParameter("@p_description", taxExemption.Description);
                spParams[2] = new SqliteParameter("@p_documentDescription", taxExemption.DocumentDescription);

                return ExecuteCommand(sql, spParams);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Removes every row whose KeyId matches and returns the int from ExecuteCommand; an
        /// unknown KeyId raises no exception here.
        /// </summary>
        public int XConfigTaxExemptionDelete(XConfigTaxExemptionBE taxExemption)
        {
            SqliteParameter[] spParams = new SqliteParameter[1];
            // No in-use check is made before deleting an exemption, unlike region delete.
            string sql = @"delete from xconfigtaxesexemptions
          Where KeyId = @p_keyId;";

            try
            {
                spParams[0] = new SqliteParameter("@p_keyId", taxExemption.KeyId);

                return ExecuteCommand(sql, spParams);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Returns null when no exemption has this KeyId; NULL text columns come back as empty
        /// strings.
        /// </summary>
        public XConfigTaxExemptionBE XConfigTaxExemptionSelect(string keyId)
        {
            SqliteParameter[] spParams = new SqliteParameter[1];
            string sql = @"select 
                    Description, DocumentDescription
                              from xconfigtaxesexemptions
                              Where KeyId = @p_keyId;";
            try
            {
                spParams[0] = new SqliteParameter("@p_keyId", keyId);

                IDbDataParameter[] parms = spParams;

                // When no row has this KeyId, the null from GetDataRow leads to the null return
                // further down.
                DataRow result = GetDataRow(sql, parms);

                if (null != result)
                {
                    XConfigTaxExemptionBE taxExemption = new XConfigTaxExemptionBE();
                    // KeyId is taken from the argument, since the query reads back only the two
                    // description columns.
                    taxExemption.KeyId = keyId;
                    if (!result.IsNull("Description"))
                    {
                        taxExemption.Description = result["Description"].ToString();
                    }
                    else
                    {
                        taxExemption.Description = "";
                    }
                    if (!result.IsNull("DocumentDescription"))
                    {
                        taxExemption.DocumentDescription = result["DocumentDescription"].ToString();
                    }
                    else
                    {
                        taxExemption.DocumentDescription = "";
                    }

                    // The returned exemption has KeyId from the argument, and neither description
                    // is null.
                    return taxExemption;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        #endregion TaxExemptions

        #region TaxGroupLinks

        /// <summary>
        /// Builds link rows from the current tax groups in a single insert-select statement. It has
        /// no try/catch and binds no parameters, so any database failure reaches the caller without
        /// being logged here. The order by TaxId makes the new rows go in following tax group
        /// order.
        /// </summary>
        public void XConfigTaxGroupMakeLinks()
        {
            // Inserts one link for each tax group whose (TaxCodeKeyId, TaxTypeKeyId) pair has no
            // existing link row; running it again adds nothing for pairs already linked. If two
            // groups share a pair that is not yet linked, both rows are inserted in the same pass,
            // since the join only sees links present before the statement.
            string sql = @"
                insert into XConfigTaxesLinks (TaxCodeKeyId, TaxTypeKeyId)    
                select
                    XConfigTaxesGroups.TaxCodeKeyId,
                    XConfigTaxesGroups.TaxTypeKeyId
                    from XConfigTaxesGroups
                    left join XConfigTaxesLinks on
                        XConfigTaxesGroups.TaxCodeKeyId = XConfigTaxesLinks.TaxCodeKeyId and
                        XConfigTaxesGroups.TaxTypeKeyId = XConfigTaxesLinks.TaxTypeKeyId 
                    where
                        XConfigTaxesLinks.Id is null
                    order by
                        XConfigTaxesGroups.TaxId
                    ;";
            // The affected-row count is discarded, so callers cannot tell how many links were
            // created.
            ExecuteCommand(sql);
        }
        #endregion TaxGroupLinks

        #endregion

        /// <summary>
        /// Loads the headers in tableName that were created on the session date in xconfig and
        /// whose document type has CashierFlow equal to 1, ordered by header Id. Each row is copied
        /// field by field into a DocumentHeaderBE, and NULL columns keep the entity's defaults
        /// except where a value is set explicitly below. An exception during the query or during
        /// the conversion of any row discards the partial list and yields null.
        /// </summary>
        public List<DocumentHeaderBE> GetDayDocumentHeader(
            string tableName,
            XConfigBE xconfig
        )
        {

            // Because the WHERE clause tests DocTypes.CashierFlow, a header with no matching
            // document type has NULL there and is left out, so the left join behaves like an inner
            // join. date(CreationDate) must be able to read the stored value; a value SQLite's
            // date() cannot parse gives NULL, and that row never matches the session date.
            try
            {



                // The table name and the session date are concatenated into the SQL text rather
                // than bound as parameters, so tableName must be a known table identifier supplied
                // by code; only the date is formatted here, as yyyy-MM-dd, to match SQLite's
                // date() output.
                string sql = 
                " SELECT *" +
                "    FROM " + tableName + " AS DH " +
                " \t   LEFT JOIN XConfigDocumentsTypes AS DocTypes " +
                " \t\t\t  ON DocTypes.Id = DH.DocumentTypeId " +
                "  WHERE date( CreationDate ) = date('" + xconfig.SessionDate.ToString("yyyy-MM-dd") + "') " +
                " \t   AND " +
                " \t   DocTypes.CashierFlow = 1 " +
                "  ORDER BY DH.Id; "
                ;

                // The query goes through Db.CurrentDatabase rather than this class's own
                // GetDataTable helper, and it passes no parameters, since every value is already
                // in the SQL text.
                System.Data.DataTable items = Db.CurrentDatabase.GetDataTable(sql);

                // The list is created before any row is read, so a table with no rows still yields
                // an empty list rather than null.
                List<DocumentHeaderBE> docHeaders = new List<DocumentHeaderBE>();

                // Only a missing table gives null here, which keeps "no table" apart from "no
                // documents that day" for callers.
                if (items != null)
                {

                    // Rows are visited in the order the query returned them, which is ascending
                    // header Id.
                    for (int r = 0; r < items.Rows.Count; r++)
                    {
                        DocumentHeaderBE docheader = new DocumentHeaderBE();

                        DataRow row = items.Rows[r];

                        // Id is read without a null check, so every row must carry a non-null Id
                        // or Convert.ToInt32 throws and the whole load returns null.
                        docheader.Id = System.Convert.ToInt32(row["Id"]);
                        // Each optional column follows one pattern: it is skipped when NULL so the
                        // property keeps its default, and otherwise its text is converted.
                        // Convert.ToInt32 throws on text that is not a whole number, such as
                        // "1.5", and that one row then makes the whole call return null.
                        if (!row.IsNull("Terminal"))
                        {
                        docheader.Terminal = Convert.ToInt32(row["Terminal"].ToString());
                        }
                        if (!row.IsNull("Session"))
                        {
                        docheader.Session = Convert.ToInt32(row["Session"].ToString());
                        }
                        if (!row.IsNull("Shift"))
                        {
                        docheader.Shift = Convert.ToInt32(row["Shift"].ToString());
                        }

                        if (!row.IsNull("SaleZoneAreaObjectId"))
                        {
                            docheader.SaleZoneAreaObjectId = Convert.ToInt32(row["SaleZoneAreaObjectId"].ToString());
                        }
                        if (!row.IsNull("SerieId"))
                        {
                        docheader.SerieId = Convert.ToInt32(row["SerieId"].ToString());
                        }
                        if (!row.IsNull("Number"))
                        {
                        docheader.Number = Convert.ToInt32(row["Number"].ToString());
                        }
                        if (!row.IsNull("OsDate"))
                        {
                        // Dates are parsed from their text form with the current culture, so the
                        // stored format must be one that culture can read.
                        docheader.OsDate = Convert.ToDateTime(row["OsDate"].ToString());
                        }
                        if (!row.IsNull("CreationDate"))
                        {
                        docheader.CreationDate = Convert.ToDateTime(row["CreationDate"].ToString());
                        }
                        if (!row.IsNull("CreationUserId"))
                        {
                            docheader.CreationUserId = Convert.ToInt32(row["CreationUserId"].ToString());
                        }
                        if (!row.IsNull("CloseUserId"))
                        {
                            docheader.CloseUserId = Convert.ToInt32(row["CloseUserId"].ToString());
                        }
                        if (!row.IsNull("CloseDate"))
                        {
                            docheader.CloseDate = Convert.ToDateTime(row["CloseDate"].ToString());
                        }
                        if (!row.IsNull("EntityKeyId"))
                        {
                            docheader.EntityKeyId = row["EntityKeyId"].ToString();
                        }
                        if (!row.IsNull("EntityDescription"))
                        {
                            docheader.EntityDescription = row["EntityDescription"].ToString();
                        }
                        if (!row.IsNull("EntityAddress"))
                        {
                            docheader.EntityAddress = row["EntityAddress"].ToString();
                        }

                        if (!row.IsNull("EntityPostalCode"))
                        {
                            docheader.EntityPostalCode = row["EntityPostalCode"].ToString();
                        }

                        if (!row.IsNull("EntityCity"))
                        {
                            docheader.EntityCity = row["EntityCity"].ToString();
                        }
                        if (!row.IsNull("EntityState"))
                        {
                            docheader.EntityState = row["EntityState"].ToString();
                        }
                        if (!row.IsNull("EntityVat"))
                        {
                            docheader.EntityVat = row["EntityVat"].ToString();
                        }
                        if (!row.IsNull("CurrencyId"))
                        {
                            docheader.CurrencyId = Convert.ToInt32(row["CurrencyId"].ToString());
                        }
                        if (!row.IsNull("CurrencyRate"))
                        {
                            // Decimal amounts are taken from their text form through
                            // StringUtils.StringToDecimal rather than by casting the column value.
                            docheader.CurrencyRate = StringUtils.StringToDecimal(row["CurrencyRate"].ToString());
                        }
                        if (!row.IsNull("Discount"))
                        {
                            // Discount is kept as text, while the numeric DiscountValue beside it
                            // is converted to decimal.
                            docheader.Discount = row["Discount"].ToString();
                        }
                        if (!row.IsNull("DiscountValue"))
                        {
                            docheader.DiscountValue = StringUtils.StringToDecimal(row["DiscountValue"].ToString());
                        }
                        if (!row.IsNull("RoundValue"))
                        {
                            docheader.RoundValue = StringUtils.StringToDecimal(row["RoundValue"].ToString());
                        }
                        if (!row.IsNull("TotalIncome"))
                        {
                            docheader.TotalIncome = StringUtils.StringToDecimal(row["TotalIncome"].ToString());
                        }
                        if (!row.IsNull("TotalTaxes"))
                        {
                            docheader.TotalTaxes = StringUtils.StringToDecimal(row["TotalTaxes"].ToString());
                        }
                        if (!row.IsNull("TotalDiscounts"))
                        {
                            docheader.TotalDiscounts = StringUtils.StringToDecimal(row["TotalDiscounts"].ToString());
                        }
                        if (!row.IsNull("Total"))
                        {
                            docheader.Total = StringUtils.StringToDecimal(row["Total"].ToString());
                        }
                        if (!row.IsNull("PaymentType"))
                        {
                            docheader.PaymentType = Convert.ToInt32(row["PaymentType"].ToString());
                        }
                        if (!row.IsNull("DocumentCopy"))
                        {
                            // Convert.ToBoolean on the text accepts only "True" or "False" (any
                            // case); a column stored as 0 or 1 would throw a FormatException here.
                            docheader.DocumentCopy = Convert.ToBoolean(row["DocumentCopy"].ToString());
                        }
                        if (!row.IsNull("Deleted"))
                        {
                            // The Deleted flag is copied but not used as a filter, so documents
                            // flagged as deleted on that day are in the returned list as well.
                            docheader.Deleted = Convert.ToBoolean(row["Deleted"].ToString());
                        }

                        if (!row.IsNull("TotalCustomers"))
                        {
                            docheader.TotalCustomers = Convert.ToInt32(row["TotalCustomers"].ToString());
                        }
                        if (!row.IsNull("SignatureHashPT"))
                        {
                            docheader.SignatureHashPT = row["SignatureHashPT"].ToString();
                        }
                        if (!row.IsNull("SignatureVersionPT"))
                        {
                            docheader.SignatureVersionPT = Convert.ToInt32(row["SignatureVersionPT"].ToString());
                        }
                        if (!row.IsNull("SignatureStampPT"))
                        {
                            docheader.SignatureStampPT = row["SignatureStampPT"].ToString();
                        }
                        if (!row.IsNull("NumDocCX"))
                        {
                            docheader.NumDocCX = Convert.ToInt32(row["NumDocCX"].ToString());
                        }
                        if (!row.IsNull("SubTotalReference"))
                        {
                            docheader.SubTotalReference = row["SubTotalReference"].ToString();
                        }
                        if (!row.IsNull("DocReference"))
                        {
                            docheader.DocReference = row["DocReference"].ToString();
                        }
                        if (!row.IsNull("DocumentTypeId"))
                        {
                            docheader.DocumentTypeId = Convert.ToInt32(row["DocumentTypeId"].ToString());
                        }
                        if (!row.IsNull("Obs"))
                        {
                            docheader.Obs = row["Obs"].ToString();
                        }
                        if (!row.IsNull("IdShop"))
                        {
                            docheader.IdShop = Convert.ToInt32(row["IdShop"].ToString());
                        }
                        if (!row.IsNull("DueDate"))
                        {
                            docheader.DueDate = Convert.ToDateTime(row["DueDate"].ToString());

                        }
                        if (!row.IsNull("NumberPersons"))
                        {
                            docheader.NumberPersons = Convert.ToInt32(row["NumberPersons"].ToString());

                        }


                        if (!row.IsNull("HoldingTaxValue"))
                        {
                            docheader.HoldingTaxValue = StringUtils.StringToDecimal(row["HoldingTaxValue"].ToString());
                        }

                        if (!row.IsNull("TotalHoldingTaxes"))
                        {
                            docheader.TotalHoldingTaxes = StringUtils.StringToDecimal(row["TotalHoldingTaxes"].ToString());
                        }

                        if (!row.IsNull("DueValue"))
                        {
                            docheader.DueValue = StringUtils.StringToDecimal(row["DueValue"].ToString());
                        }
                        if (!row.IsNull("ATDocCodeId"))
                        {
                            docheader.ATDocCodeId = row["ATDocCodeId"].ToString();
                        }
                        if (!row.IsNull("StatusReason"))
                        {
                            docheader.StatusReason = row["StatusReason"].ToString();
                        }
                        if (!row.IsNull("EmissionReason"))
                        {
                            docheader.EmissionReason = row["EmissionReason"].ToString();
                        }

                        // NumberCopies defaults to 0 both when the column is NULL and when its
                        // text cannot be parsed as an integer.
                        int numberCopies = 0;
                        if (!row.IsNull("NumberCopies"))
                        {
                            int.TryParse(row["NumberCopies"].ToString(), out numberCopies);
                        }
                        docheader.NumberCopies = numberCopies;

                        int paymentModeId;
                        // PaymentModeId is parsed without a null check; a NULL column gives an
                        // empty string, TryParse fails and the value falls back to 0, so 0 means
                        // "no payment mode" here.
                        int.TryParse(row["PaymentModeId"].ToString(), out paymentModeId);
                        docheader.PaymentModeId = paymentModeId;

                        if (!row.IsNull("PaymentDivisionDiscount"))
                        {
                            docheader.PaymentDivisionDiscount = StringUtils.StringToDecimal(row["PaymentDivisionDiscount"].ToString());
                        }

                        if (!row.IsNull("TotalServiceTax"))
                        {
                            docheader.TotalServiceTax = StringUtils.StringToDecimal(row["TotalServiceTax"].ToString());
                        }

                        // The empty-string check is needed because new Guid("") throws; a blank
                        // Guid column leaves docheader.Guid at its default.
                        if (!row.IsNull("Guid") && !string.IsNullOrEmpty(row["Guid"].ToString()))
                        {
                            // new Guid accepts only recognised GUID text forms, so any other
                            // non-empty value throws and the whole load returns null.
                            docheader.Guid = new Guid(row["Guid"].ToString());
                        }

                        if (!row.IsNull("HasTaxIncludedPrices"))
                        {
                            docheader.HasTaxIncludedPrices = Convert.ToBoolean(row["HasTaxIncludedPrices"].ToString());
                        }

                        if (!row.IsNull("DiscountPercent1"))
                        {
                            docheader.DiscountPercent1 = StringUtils.StringToDecimal(row["DiscountPercent1"].ToString());
                        }

                        if (!row.IsNull("DiscountPercent2"))
                        {
                            docheader.DiscountPercent2 = StringUtils.StringToDecimal(row["DiscountPercent2"].ToString());
                        }

                        if (!row.IsNull("DiscountPercent3"))
                        {
                            docheader.DiscountPercent3 = StringUtils.StringToDecimal(row["DiscountPercent3"].ToString());
                        }

                        if (!row.IsNull("LineDiscountAmount"))
                        {
                            docheader.LineDiscountAmount = StringUtils.StringToDecimal(row["LineDiscountAmount"].ToString());
                        }
                        if (!row.IsNull("PaidAmount"))
                        {
                            docheader.PaidAmount = StringUtils.StringToDecimal(row["PaidAmount"].ToString());
                        }

                        if (!row.IsNull("AdvancementAmount"))
                        {
                            docheader.AdvancementAmount = StringUtils.StringToDecimal(row["AdvancementAmount"].ToString());
                        }

                        if (!row.IsNull("TotalNetAmount"))
                        {
                            docheader.TotalNetAmount = StringUtils.StringToDecimal(row["TotalNetAmount"].ToString());
                        }

                        if (!row.IsNull("TotalTaxAmount"))
                        {
                            docheader.TotalTaxAmount = StringUtils.StringToDecimal(row["TotalTaxAmount"].ToString());
                        }

                        if (!row.IsNull("EntityAddressId"))
                        {
                            docheader.EntityAddressId = Convert.ToInt32(row["EntityAddressId"].ToString());
                        }

                        if (!row.IsNull("EntityCountry"))
                        {
                            docheader.EntityCountry = row["EntityCountry"].ToString();
                        }

                        if (!row.IsNull("ExtraDocReference"))
                        {
                            docheader.ExtraDocReference = row["ExtraDocReference"].ToString();
                        }

                        if (!row.IsNull("CashierFlow"))
                        {
                            docheader.CashierFlow = Convert.ToInt32(row["CashierFlow"].ToString());
                        }

                        if (!row.IsNull("DocumentKeyId"))
                        {
                            docheader.DocumentKeyId = row["DocumentKeyId"].ToString();
                        }

                        if (!row.IsNull("InvoiceType"))
                        {
                            docheader.InvoiceType = row["InvoiceType"].ToString();
                        }
                        if (!row.IsNull("TaxRegionId"))
                        {
                            docheader.TaxRegionId = Convert.ToInt32(row["TaxRegionId"].ToString());
                        }
                        else
                        {
                            // A missing tax region is mapped to region 1, so documents without a
                            // stored TaxRegionId are treated as belonging to that region rather
                            // than having none.
                            docheader.TaxRegionId = 1;
                        }

                        if (!row.IsNull("CheckingAccountFlow"))
                        {
                            docheader.CheckingAccountFlow = Convert.ToInt32(row["CheckingAccountFlow"].ToString());
                        }

                        if (!row.IsNull("PublicRelationsId"))
                        {
                            docheader.PublicRelationsId = Convert.ToInt32(row["PublicRelationsId"].ToString());
                        }

                        if (!row.IsNull("Points"))
                        {
                            docheader.Points = StringUtils.StringToDecimal(row["Points"].ToString());
                        }

                        if (!row.IsNull("ClientVat"))
                        {
                            docheader.ClientVat = row["ClientVat"].ToString();
                        }

                        if (!row.IsNull("CheckSum"))
                        {
                            docheader.CheckSum = row["CheckSum"].ToString();
                        }

                        if (!row.IsNull("QeroDiscountAmount"))
                        {
                            docheader.QeroDiscountAmount = StringUtils.StringToDecimal(row["QeroDiscountAmount"].ToString());
                        }


                        // A header is added only after all its fields have converted without
                        // error. A failure on a later row still discards every header added so
                        // far, because the catch returns null rather than the list.
                        docHeaders.Add(docheader);

                    }
                    
                    return docHeaders;
                }
                else
                {
                    // Reached only when GetDataTable gives no table at all.
                    return null;
                }


            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed here, unlike the tax methods that rethrow, so
                // a null result means either no table data or an error; callers must handle null
                // as well as an empty list.
                Log.Write(ex);
                return null;
            }
        }


    }
}
