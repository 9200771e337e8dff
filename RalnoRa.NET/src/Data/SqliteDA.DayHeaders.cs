/*
 * Reads the document headers of the current session day from SQLite and checks whether a document
 * number is already used. GetAllDayDocumentHeader builds a query over a caller-named table,
 * filtered to the session date from configuration and optionally to one sale zone. It then copies
 * each row, column by column, into a DocumentHeaderBE, and a NULL column leaves its property
 * unset. DocumentAlreadyExistsInDatabase maps a table name to a header/body table pair and runs a
 * parameterized UNION query over both. Exceptions raised inside either method's try block are
 * logged through Log.Write and replaced by a fallback result: null for the header list, true for
 * the existence check.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Mono.Data.Sqlite;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    public partial class SqliteDA : ISqlDA
    {
        /// <summary>
        /// Obter cabeçalhos dos documentos do dia, independentemente do terminal
        /// </summary>
        public List<DocumentHeaderBE> GetAllDayDocumentHeader(string tableName, int boardNumber)
        {
            // Any failure in querying or converting, including one bad value in a single row, ends
            // in the catch below, so the caller gets null rather than a partial list.
            try
            {
                // The configuration supplies SessionDate, so documents are selected by the
                // configured session day rather than by today's date.
                XConfigProvider xConfig = new XConfigProvider();
                DataTable db;

                // A boardNumber of 0 selects documents from every sale zone; any other value,
                // negative included, is matched against SaleZoneAreaObjectId.
                if (boardNumber == 0)
                {
                    // SQLite's date() reduces CreationDate to its YYYY-MM-DD part when the stored
                    // value is in a form it understands, and SessionDate is formatted the same way
                    // so the two strings compare equal; a CreationDate stored with a time of 14:30
                    // still matches its day. Every returned row shares that one date, so the first
                    // ORDER BY key ties everywhere and rows come out by Number, highest first. The
                    // table name is placed into the SQL text as given, so it must name a table
                    // that has the columns read below.
                    db = Db.CurrentDatabase.GetDataTable("SELECT * FROM " + tableName
                       + " WHERE (date(CreationDate) = '" + xConfig.Get(IniFile.ConfigID).SessionDate.ToString("yyyy-MM-dd") + "') ORDER BY date(CreationDate) DESC, Number DESC;");
                }
                else
                {
                    // This is the same query with one extra condition; boardNumber is an int, so
                    // its ToString yields only an optional minus sign and digits.
                    db = Db.CurrentDatabase.GetDataTable("SELECT * FROM " + tableName
                       + " WHERE (date(CreationDate) = '" + xConfig.Get(IniFile.ConfigID).SessionDate.ToString("yyyy-MM-dd") + "') and SaleZoneAreaObjectId = "
                       + boardNumber.ToString() + " ORDER BY date(CreationDate) DESC, Number DESC;");
                }
                // When no rows match the day, the result is this empty list, not null.
                List<DocumentHeaderBE> documentsHeader = new List<DocumentHeaderBE>();

                // Rows are mapped in the order the query sorted them, so the list keeps the
                // highest Number first.
                for (int i = 0; i < db.Rows.Count; i++)
                {
                    if (db != null)
                    {
                        DataRow row = db.Rows[i];
                        DocumentHeaderBE header;
                        {
                            header = new DocumentHeaderBE();

                            // Each column is tested with IsNull before use, so a NULL leaves the
                            // property at whatever DocumentHeaderBE initializes it to; the column
                            // must still exist, because IsNull with an unknown column name throws.
                            if (!row.IsNull("Id"))
                            {
                                // Integer columns are read as text and parsed with
                                // Convert.ToInt32; text with a decimal point or other non-digit
                                // characters throws FormatException, and the whole call then
                                // returns null.
                                header.Id = Convert.ToInt32(row["Id"].ToString());
                            }

                            if (!row.IsNull("Terminal"))
                            {
                                header.Terminal = Convert.ToInt32(row["Terminal"].ToString());
                            }

                            if (!row.IsNull("Session"))
                            {
                                header.Session = Convert.ToInt32(row["Session"].ToString());
                            }

                            if (!row.IsNull("Shift"))
                            {
                                header.Shift = Convert.ToInt32(row["Shift"].ToString());
                            }

                            // This is the column that the boardNumber filter above compares
                            // against.
                            if (!row.IsNull("SaleZoneAreaObjectId"))
                            {
                                header.SaleZoneAreaObjectId = Convert.ToInt32(row["SaleZoneAreaObjectId"].ToString());
                            }

                            if (!row.IsNull("SerieId"))
                            {
                                header.SerieId = Convert.ToInt32(row["SerieId"].ToString());
                            }

                            if (!row.IsNull("Number"))
                            {
                                header.Number = Convert.ToInt32(row["Number"].ToString());
                            }

                            if (!row.IsNull("OsDate"))
                            {
                                // Date columns are converted through their text form by
                                // Convert.ToDateTime, which parses with the current culture's
                                // rules.
                                header.OsDate = Convert.ToDateTime(row["OsDate"].ToString());
                            }

                            if (!row.IsNull("CreationDate"))
                            {
                                header.CreationDate = Convert.ToDateTime(row["CreationDate"].ToString());
                            }

                            if (!row.IsNull("CreationUserId"))
                            {
                                header.CreationUserId = Convert.ToInt32(row["CreationUserId"].ToString());
                            }

                            if (!row.IsNull("CloseUserId"))
                            {
                                header.CloseUserId = Convert.ToInt32(row["CloseUserId"].ToString());
                            }

                            if (!row.IsNull("CloseDate"))
                            {
                                header.CloseDate = Convert.ToDateTime(row["CloseDate"].ToString());
                            }

                            if (!row.IsNull("EntityKeyId"))
                            {
                                // Text columns are copied as their string form, with no trimming
                                // or parsing.
                                header.EntityKeyId = row["EntityKeyId"].ToString();
                            }

                            if (!row.IsNull("EntityDescription"))
                            {
                                header.EntityDescription = row["EntityDescription"].ToString();
                            }

                            if (!row.IsNull("EntityAddress"))
                            {
                                header.EntityAddress = row["EntityAddress"].ToString();
                            }

                            if (!row.IsNull("EntityPostalCode"))
                            {
                                header.EntityPostalCode = row["EntityPostalCode"].ToString();
                            }

                            if (!row.IsNull("EntityCity"))
                            {
                                header.EntityCity = row["EntityCity"].ToString();
                            }

                            if (!row.IsNull("EntityState"))
                            {
                                header.EntityState = row["EntityState"].ToString();
                            }

                            if (!row.IsNull("EntityVat"))
                            {
                                header.EntityVat = row["EntityVat"].ToString();
                            }

                            if (!row.IsNull("CurrencyId"))
                            {
                                header.CurrencyId = Convert.ToInt32(row["CurrencyId"].ToString());
                            }

                            if (!row.IsNull("CurrencyRate"))
                            {
                                // Decimal amounts are converted from the column's text form by
                                // StringUtils.StringToDecimal.
                                header.CurrencyRate = StringUtils.StringToDecimal(row["CurrencyRate"].ToString());
                            }

                            if (!row.IsNull("Discount"))
                            {
                                header.Discount = row["Discount"].ToString();
                            }

                            if (!row.IsNull("DiscountValue"))
                            {
                                header.DiscountValue = StringUtils.StringToDecimal(row["DiscountValue"].ToString());
                            }

                            if (!row.IsNull("RoundValue"))
                            {
                                header.RoundValue = StringUtils.StringToDecimal(row["RoundValue"].ToString());
                            }

                            if (!row.IsNull("TotalIncome"))
                            {
                                header.TotalIncome = StringUtils.StringToDecimal(row["TotalIncome"].ToString());
                            }

                            if (!row.IsNull("TotalTaxes"))
                            {
                                header.TotalTaxes = StringUtils.StringToDecimal(row["TotalTaxes"].ToString());
                            }

                            if (!row.IsNull("TotalDiscounts"))
                            {
                                header.TotalDiscounts = StringUtils.StringToDecimal(row["TotalDiscounts"].ToString());
                            }

                            if (!row.IsNull("Total"))
                            {
                                header.Total = StringUtils.StringToDecimal(row["Total"].ToString());
                            }

                            if (!row.IsNull("PaymentType"))
                            {
                                header.PaymentType = Convert.ToInt32(row["PaymentType"].ToString());
                            }

                            if (!row.IsNull("DocumentCopy"))
                            {
                                // Convert.ToBoolean on a string accepts only "True" or "False" in
                                // any letter case, with surrounding whitespace allowed; other text
                                // such as "1" throws and sends the call to the catch.
                                header.DocumentCopy = Convert.ToBoolean(row["DocumentCopy"].ToString());
                            }

                            if (!row.IsNull("Deleted"))
                            {
                                header.Deleted = Convert.ToBoolean(row["Deleted"].ToString());
                            }

                            if (!row.IsNull("TotalCustomers"))
                            {
                                header.TotalCustomers = Convert.ToInt32(row["TotalCustomers"].ToString());
                            }

                            if (!row.IsNull("SignatureHashPT"))
                            {
                                header.SignatureHashPT = row["SignatureHashPT"].ToString();
                            }

                            if (!row.IsNull("SignatureVersionPT"))
                            {
                                header.SignatureVersionPT = Convert.ToInt32(row["SignatureVersionPT"].ToString());
                            }

                            if (!row.IsNull("SignatureStampPT"))
                            {
                                header.SignatureStampPT = row["SignatureStampPT"].ToString();
                            }

                            if (!row.IsNull("NumDocCX"))
                            {
                                header.NumDocCX = Convert.ToInt32(row["NumDocCX"].ToString());
                            }

                            if (!row.IsNull("SubTotalReference"))
                            {
                                header.SubTotalReference = row["SubTotalReference"].ToString();
                            }

                            if (!row.IsNull("DocReference"))
                            {
                                header.DocReference = row["DocReference"].ToString();
                            }

                            if (!row.IsNull("DocumentTypeId"))
                            {
                                header.DocumentTypeId = Convert.ToInt32(row["DocumentTypeId"].ToString());
                            }

                            if (!row.IsNull("Obs"))
                            {
                                header.Obs = row["Obs"].ToString();
                            }

                            if (!row.IsNull("IdShop"))
                            {
                                header.IdShop = Convert.ToInt32(row["IdShop"].ToString());
                            }

                            if (!row.IsNull("DueDate"))
                            {
                                header.DueDate = Convert.ToDateTime(row["DueDate"].ToString());
                            }

                            if (!row.IsNull("NumberPersons"))
                            {
                                header.NumberPersons = Convert.ToInt32(row["NumberPersons"].ToString());
                            }

                            if (!row.IsNull("HoldingTaxValue"))
                            {
                                header.HoldingTaxValue = StringUtils.StringToDecimal(row["HoldingTaxValue"].ToString());
                            }

                            if (!row.IsNull("TotalHoldingTaxes"))
                            {
                                header.TotalHoldingTaxes = StringUtils.StringToDecimal(row["TotalHoldingTaxes"].ToString());
                            }

                            if (!row.IsNull("DueValue"))
                            {
                                header.DueValue = StringUtils.StringToDecimal(row["DueValue"].ToString());
                            }

                            if (!row.IsNull("ATDocCodeId"))
                            {
                                header.ATDocCodeId = row["ATDocCodeId"].ToString();
                            }

                            if (!row.IsNull("StatusReason"))
                            {
                                header.StatusReason = row["StatusReason"].ToString();
                            }

                            if (!row.IsNull("EmissionReason"))
                            {
                                header.EmissionReason = row["EmissionReason"].ToString();
                            }

                            // NumberCopies is parsed with TryParse instead of Convert, so text
                            // that cannot be parsed gives 0 rather than failing the whole list.
                            int NumberCopies = 0;

                            if (!row.IsNull("NumberCopies"))
                            {
                                int.TryParse(row["NumberCopies"].ToString(), out NumberCopies);
                            }
                            header.NumberCopies = NumberCopies;

                            // PaymentModeId has no IsNull test: a NULL field's ToString is an
                            // empty string, TryParse fails on it and yields 0, so NULL and
                            // unparsable text both map to 0.
                            int PaymentModeId = 0;
                            int.TryParse(row["PaymentModeId"].ToString(), out PaymentModeId);
                            header.PaymentModeId = PaymentModeId;

                            if (!row.IsNull("PaymentDivisionDiscount"))
                            {
                                header.PaymentDivisionDiscount = StringUtils.StringToDecimal(row["PaymentDivisionDiscount"].ToString());
                            }

                            if (!row.IsNull("TotalServiceTax"))
                            {
                                header.TotalServiceTax = StringUtils.StringToDecimal(row["TotalServiceTax"].ToString());
                            }

                            // NULL and an empty string both leave Guid unset; any other text must
                            // be in a valid Guid format, or the constructor throws FormatException
                            // and the method returns null.
                            if (!row.IsNull("Guid") && !string.IsNullOrEmpty(row["Guid"].ToString()))
                            {
                                header.Guid = new Guid(row["Guid"].ToString());
                            }

                            // The same text-to-boolean rule described for DocumentCopy applies
                            // here.
                            if (!row.IsNull("HasTaxIncludedPrices"))
                            {
                                header.HasTaxIncludedPrices = Convert.ToBoolean(row["HasTaxIncludedPrices"].ToString());
                            }

                            if (!row.IsNull("DiscountPercent1"))
                            {
                                header.DiscountPercent1 = StringUtils.StringToDecimal(row["DiscountPercent1"].ToString());
                            }

                            if (!row.IsNull("DiscountPercent2"))
                            {
                                header.DiscountPercent2 = StringUtils.StringToDecimal(row["DiscountPercent2"].ToString());
                            }

                            if (!row.IsNull("DiscountPercent3"))
                            {
                                header.DiscountPercent3 = StringUtils.StringToDecimal(row["DiscountPercent3"].ToString());
                            }

                            if (!row.IsNull("LineDiscountAmount"))
                            {
                                header.LineDiscountAmount = StringUtils.StringToDecimal(row["LineDiscountAmount"].ToString());
                            }

                            if (!row.IsNull("PaidAmount"))
                            {
                                header.PaidAmount = StringUtils.StringToDecimal(row["PaidAmount"].ToString());
                            }

                            if (!row.IsNull("AdvancementAmount"))
                            {
                                header.AdvancementAmount = StringUtils.StringToDecimal(row["AdvancementAmount"].ToString());
                            }

                            if (!row.IsNull("TotalNetAmount"))
                            {
                                header.TotalNetAmount = StringUtils.StringToDecimal(row["TotalNetAmount"].ToString());
                            }

                            if (!row.IsNull("TotalTaxAmount"))
                            {
                                header.TotalTaxAmount = StringUtils.StringToDecimal(row["TotalTaxAmount"].ToString());
                            }

                            if (!row.IsNull("EntityAddressId"))
                            {
                                header.EntityAddressId = Convert.ToInt32(row["EntityAddressId"].ToString());
                            }

                            if (!row.IsNull("EntityCountry"))
                            {
                                header.EntityCountry = row["EntityCountry"].ToString();
                            }

                            if (!row.IsNull("ExtraDocReference"))
                            {
                                header.ExtraDocReference = row["ExtraDocReference"].ToString();
                            }

                            if (!row.IsNull("CashierFlow"))
                            {
                                header.CashierFlow = Convert.ToInt32(row["CashierFlow"].ToString());
                            }

                            if (!row.IsNull("DocumentKeyId"))
                            {
                                header.DocumentKeyId = row["DocumentKeyId"].ToString();
                            }

                            if (!row.IsNull("InvoiceType"))
                            {
                                header.InvoiceType = row["InvoiceType"].ToString();
                            }

                            // A NULL TaxRegionId is not left untouched like the other nullable
                            // columns; the else branch below sets it to 1.
                            if (!row.IsNull("TaxRegionId"))
                            {
                                header.TaxRegionId = Convert.ToInt32(row["TaxRegionId"].ToString());
                            }
                            else
                            {
                                header.TaxRegionId = 1;
                            }

                            if (!row.IsNull("CheckingAccountFlow"))
                            {
                                header.CheckingAccountFlow = Convert.ToInt32(row["CheckingAccountFlow"].ToString());
                            }

                            if (!row.IsNull("PublicRelationsId"))
                            {
                                header.PublicRelationsId = Convert.ToInt32(row["PublicRelationsId"].ToString());
                            }

                            if (!row.IsNull("Points"))
                            {
                                header.Points = StringUtils.StringToDecimal(row["Points"].ToString());
                            }

                            if (!row.IsNull("ClientVat"))
                            {
                                header.ClientVat = row["ClientVat"].ToString();
                            }

                            if (!row.IsNull("CheckSum"))
                            {
                                header.CheckSum = row["CheckSum"].ToString();
                            }

                            if (!row.IsNull("QeroDiscountAmount"))
                            {
                                header.QeroDiscountAmount = StringUtils.StringToDecimal(row["QeroDiscountAmount"].ToString());
                            }
                        }
                        // One header is added for each row of the result, so the list length
                        // equals the number of matching rows.
                        documentsHeader.Add(header);
                    }
                }


                return documentsHeader;
            }
            catch (Exception ex)
            {
                // The exception is logged and null is returned, so callers must tell null
                // (failure) apart from an empty list (no documents that day).
                Log.Write(ex);
                return null;
            }
        }

        /// <summary>
        /// Reports whether a document with the given type, series and number already appears in a
        /// header table or its matching body table. tableName picks the pair by a case-insensitive
        /// name, and any name not recognized uses DocumentsHeaders and DocumentsBodys. tableName
        /// must not be null, because ToUpper runs before the try block.
        /// </summary>
        public bool DocumentAlreadyExistsInDatabase(int documentTypeId, int serieId, int number, string tableName)
        {
            // This default pair is used when tableName matches none of the names checked below.
            string tableHeaders = "DocumentsHeaders";
            string tableBodys = "DocumentsBodys";

            // The comparison goes through ToUpper, so "docheadersmanual" and "DocHeadersManual"
            // pick the same pair.
            if (tableName.ToUpper() == "DOCHEADERSMANUAL")
            {
                tableHeaders = "DocHeadersManual";
                tableBodys = "DocBodysManual";
            }

            // The checks are separate ifs, but the names differ, so at most one of them can match.
            if (tableName.ToUpper() == "DOCHEADERSCANCELED")
            {
                tableHeaders = "DocHeadersCanceled";
                tableBodys = "DocBodysCanceled";
            }

            if (tableName.ToUpper() == "DOCUMENTSHEADERSSUB")
            {
                tableHeaders = "DocumentsHeadersSub";
                tableBodys = "DocumentsBodysSub";
            }

            // Receipt headers are never looked up; they are reported as not existing without
            // querying the database.
            if (tableName.ToUpper() == "RECEIPTSHEADERS")
            {
                return false;
            }

            DataTable db;
            // The three values are bound by parameter name, so their order in the array does not
            // have to follow their order in the SQL.
            SqliteParameter[] parametros = new SqliteParameter[3];

            // Each SELECT returns the constant 1 when its table has a matching row, and UNION
            // drops the duplicate, so the result has zero or one row. For example, a number
            // present only in the body table still yields one row.
            string query = @" select  distinct 1  from " + tableHeaders + "   where  "
                + "  (  <<TABLEHEADERS>>.Number = @p_number and  <<TABLEHEADERS>>.DocumentTypeid = @p_documentTypeId and  <<TABLEHEADERS>>.SerieId = @p_serieId  )  union  "
                + "  select  distinct 1  from " + tableBodys + "   where  "
                + "  (  <<TABLEBODYS>>.Number = @p_number and  <<TABLEBODYS>>.DocumentTypeid = @p_documentTypeId and  <<TABLEBODYS>>.SerieId = @p_serieId  ); ";


            // The placeholders qualify the column names with the real table names, and they must
            // be replaced before the query is sent, because the literal markers are not valid SQL.
            query = query.Replace("<<TABLEHEADERS>>", tableHeaders);
            query = query.Replace("<<TABLEBODYS>>", tableBodys);

            parametros[0] = new SqliteParameter("@p_documentTypeId", (object)documentTypeId);
            parametros[1] = new SqliteParameter("@p_serieId", (object)serieId);
            parametros[2] = new SqliteParameter("@p_number", (object)number);

            try
            {
                // This query goes through GetDataTable with bound parameters rather than through
                // Db.CurrentDatabase with concatenated values.
                db = GetDataTable(query, parametros);

                if (db != null)
                {
                    // Any row means this type, series and number combination is already in use.
                    if (db.Rows.Count > 0)
                    {
                        return true;
                    }

                    return false;
                }

                // A null table is treated as if the document exists, so the only way to get false
                // from a query is a successful empty result.
                return true;
            }
            catch (Exception ex)
            {
                // Errors are logged and also report existence, so a database failure never reports
                // a number as free.
                Log.Write(ex);
                return true;
            }
        }
    }
}
