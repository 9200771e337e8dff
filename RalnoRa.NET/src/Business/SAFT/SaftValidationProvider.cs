/*
 * Runs a set of SQL checks over the documents created between two dates and returns each check's
 * findings as a three-column error table. Queries are assembled per dialect: SQLite joins text
 * with ||, any other database type uses concat(). Most checks go through Check, which binds the
 * two period parameters, copies rows and turns a failure into one error row. IntegrityCheck
 * ignores the period and inspects storage instead. InvalidVats filters in SQL but validates the
 * number in C#.
 */
using System;
using System.Data;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.Utils;

namespace RalnoRa.Business.SAFT
{
    /// <summary>
    /// The database checks run before a SAF-T file is exported, for the documents created in a
    /// date range. Each check returns the problems it finds as rows of DocumentIdentifier (the
    /// document, as "KEY serie/number", or the table), ErrorType and ErrorDescription, the columns
    /// SaftValidationManager merges.
    /// </summary>
    public class SaftValidationProvider
    {
        /// <summary>
        /// Used both to pick the SQL dialect through DbType and to run every query.
        /// </summary>
        private readonly DbUniversal _context;
        /// <summary>
        /// Only the date part of the two bounds reaches SQL, so both ends are inclusive whole days.
        /// </summary>
        private readonly DateTime _initialDate;
        private readonly DateTime _finalDate;

        public SaftValidationProvider(DbUniversal context, DateTime initialDate, DateTime finalDate)
        {
            _context = context;
            _initialDate = initialDate;
            _finalDate = finalDate;
        }

        /// <summary>
        /// Read on every call, so the dialect follows the context. Anything that is not SQLite
        /// takes the concat() branch.
        /// </summary>
        private bool IsSqlite
        {
            get { return _context.DbType == (int)IniFile.DatabaseType.SQLite; }
        }

        /// <summary>SQL naming a document as "KEY serie/number" from the columns of the given alias.</summary>
        private string Identifier(string alias)
        {
            // For alias DH, SQLite gets DH.DocumentKeyId || ' ' || DH.SerieId || '/' || DH.Number.
            // In both dialects a NULL column makes the whole identifier NULL, which later reads as
            // an empty string.
            return IsSqlite
                ? alias + ".DocumentKeyId || ' ' || " + alias + ".SerieId || '/' || " + alias + ".Number"
                : "concat(" + alias + ".DocumentKeyId, ' ', " + alias + ".SerieId, '/', " + alias + ".Number)";
        }

        /// <summary>
        /// A fresh pair is built for each query. The values use yyyy-MM-dd, the same text that SQL
        /// date() yields, so the text comparisons against date(CreationDate) order chronologically.
        /// </summary>
        private IDbDataParameter[] Period()
        {
            return new IDbDataParameter[]
            {
                _context.CreateParameter("@p_initialDate", _initialDate.ToString("yyyy-MM-dd")),
                _context.CreateParameter("@p_finalDate", _finalDate.ToString("yyyy-MM-dd"))
            };
        }

        /// <summary>
        /// Check and the other methods add values by position, so this column order must not
        /// change.
        /// </summary>
        private static DataTable NewErrorTable()
        {
            var table = new DataTable();
            table.Columns.Add("DocumentIdentifier", typeof(string));
            table.Columns.Add("ErrorType", typeof(string));
            table.Columns.Add("ErrorDescription", typeof(string));
            return table;
        }

        /// <summary>
        /// Runs a query that selects DocumentIdentifier and ErrorDescription and gives every row
        /// the same error type. A failing query becomes one row that says so.
        /// </summary>
        private DataTable Check(string errorType, string sql)
        {
            // The query must alias its columns DocumentIdentifier and ErrorDescription. A missing
            // alias throws inside the loop and ends up as the error row.
            DataTable errors = NewErrorTable();
            try
            {
                // A null result gives an empty table. If a row fails partway, the rows already
                // copied stay and the exception row is added after them.
                DataTable found = _context.GetDataTable(sql, Period());
                if (found != null)
                {
                    foreach (DataRow row in found.Rows)
                        errors.Rows.Add(row["DocumentIdentifier"].ToString(), errorType, row["ErrorDescription"].ToString());
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                // No document is known here, so the identifier is left empty.
                errors.Rows.Add(string.Empty, errorType, ex.Message);
            }
            return errors;
        }

        /// <summary>
        /// The storage check of the document tables: CHECK TABLE on MySQL, integrity_check on
        /// SQLite. Only reported problems become rows.
        /// </summary>
        public DataTable IntegrityCheck()
        {
            DataTable errors = NewErrorTable();
            try
            {
                // Neither branch binds the period, so the whole database or tables are checked,
                // not the date range.
                if (IsSqlite)
                {
                    // SQLite answers with a single row "ok" when sound, otherwise with one row per
                    // problem found.
                    DataTable result = _context.GetDataTable("PRAGMA integrity_check;");
                    if (result != null)
                    {
                        foreach (DataRow row in result.Rows)
                        {
                            string message = row[0].ToString();
                            if (!message.Equals("ok", StringComparison.OrdinalIgnoreCase))
                                errors.Rows.Add(_context.Database, "Integridade", message);
                        }
                    }
                }
                else
                {
                    // Each result row carries Table, Msg_type and Msg_text. Error rows are always
                    // kept, status rows only when their text is not OK, and other message types
                    // are skipped.
                    DataTable result = _context.GetDataTable("CHECK TABLE DocumentsHeaders, DocumentsBodys, DocumentsReferences, Items, XConfigTaxes;");
                    if (result != null)
                    {
                        foreach (DataRow row in result.Rows)
                        {
                            string type = row["Msg_type"].ToString();
                            string text = row["Msg_text"].ToString();
                            if (type.Equals("error", StringComparison.OrdinalIgnoreCase) ||
                                (type.Equals("status", StringComparison.OrdinalIgnoreCase) && !text.Equals("OK", StringComparison.OrdinalIgnoreCase)))
                                errors.Rows.Add(row["Table"].ToString(), "Integridade", text);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                // With no table known, the database name stands as the identifier.
                errors.Rows.Add(_context.Database, "Integridade", ex.Message);
            }
            return errors;
        }

        /// <summary>Documents of the period that have no lines.</summary>
        public DataTable HeaderWithoutLines()
        {
            return Check("Cabeçalho sem linhas",
                "SELECT " + Identifier("DH") + @" AS DocumentIdentifier, 'Documento sem linhas' AS ErrorDescription
                  FROM DocumentsHeaders DH
                  WHERE date(DH.CreationDate) >= @p_initialDate AND date(DH.CreationDate) <= @p_finalDate
                    AND NOT EXISTS (SELECT 1 FROM DocumentsBodys DB WHERE DB.DocumentGuid = DH.Guid)
                  ORDER BY DH.DocumentTypeId, DH.SerieId, DH.Number;");
        }

        /// <summary>Lines of the period whose document does not exist.</summary>
        public DataTable LinesWithoutHeader()
        {
            // No header exists to join, so the identifier is built from the line's own
            // DocumentTypeId, SerieId and Number. The period is taken from the line's creation
            // date, and the line Guid makes each row distinct.
            return Check("Linha sem cabeçalho",
                (IsSqlite
                    ? "SELECT DB.DocumentTypeId || ' ' || DB.SerieId || '/' || DB.Number AS DocumentIdentifier, 'Linha ' || DB.Guid || ' sem documento'"
                    : "SELECT concat(DB.DocumentTypeId, ' ', DB.SerieId, '/', DB.Number) AS DocumentIdentifier, concat('Linha ', DB.Guid, ' sem documento')") +
                @" AS ErrorDescription
                  FROM DocumentsBodys DB
                  WHERE date(DB.CreationDate) >= @p_initialDate AND date(DB.CreationDate) <= @p_finalDate
                    AND NOT EXISTS (SELECT 1 FROM DocumentsHeaders DH WHERE DH.Guid = DB.DocumentGuid)
                  ORDER BY DB.DocumentTypeId, DB.SerieId, DB.Number;");
        }

        /// <summary>Lines of the period whose item no longer exists.</summary>
        public DataTable MissingItems()
        {
            // Lines with a null or empty item key are left out, so only a key that points nowhere
            // counts. One row per line, so a document can appear several times.
            return Check("Artigo em falta",
                "SELECT " + Identifier("DH") + " AS DocumentIdentifier, " +
                (IsSqlite ? "'Artigo ' || DB.ItemKeyId || ' não existe'" : "concat('Artigo ', DB.ItemKeyId, ' não existe')") + @" AS ErrorDescription
                  FROM DocumentsBodys DB
                  INNER JOIN DocumentsHeaders DH ON DH.Guid = DB.DocumentGuid
                  WHERE date(DH.CreationDate) >= @p_initialDate AND date(DH.CreationDate) <= @p_finalDate
                    AND IFNULL(DB.ItemKeyId, '') <> ''
                    AND NOT EXISTS (SELECT 1 FROM Items I WHERE I.KeyId = DB.ItemKeyId)
                  ORDER BY DH.DocumentTypeId, DH.SerieId, DH.Number;");
        }

        /// <summary>Lines of the period without a description, on the line or on its item.</summary>
        public DataTable LinesWithoutDescription()
        {
            // The LEFT JOIN keeps lines whose item is missing, giving a NULL description that
            // counts as blank. Both texts must be blank after TRIM for the line to be reported.
            return Check("Linha sem descrição",
                "SELECT " + Identifier("DH") + " AS DocumentIdentifier, " +
                (IsSqlite ? "'Artigo ' || IFNULL(DB.ItemKeyId, '') || ' sem descrição'" : "concat('Artigo ', IFNULL(DB.ItemKeyId, ''), ' sem descrição')") + @" AS ErrorDescription
                  FROM DocumentsBodys DB
                  INNER JOIN DocumentsHeaders DH ON DH.Guid = DB.DocumentGuid
                  LEFT JOIN Items I ON I.KeyId = DB.ItemKeyId
                  WHERE date(DH.CreationDate) >= @p_initialDate AND date(DH.CreationDate) <= @p_finalDate
                    AND TRIM(IFNULL(DB.ItemDescription, '')) = '' AND TRIM(IFNULL(I.Description, '')) = ''
                  ORDER BY DH.DocumentTypeId, DH.SerieId, DH.Number;");
        }

        /// <summary>
        /// Lines of the period whose tax does not exist, or whose rate differs from the rate of
        /// the tax they name.
        /// </summary>
        public DataTable LinesWithoutMatchTax()
        {
            // NULL rates count as 0, and differences up to 0.001 pass. For example, a line at
            // 23.0005 against a tax at 23 passes, while a line at 22 is reported. A TaxId absent
            // from XConfigTaxes leaves T.Id NULL and is reported as well.
            return Check("Taxa inválida",
                "SELECT " + Identifier("DH") + " AS DocumentIdentifier, " +
                (IsSqlite
                    ? "'Artigo ' || IFNULL(DB.ItemKeyId, '') || ': taxa ' || DB.TaxId || ' (' || DB.TaxValue || ') sem correspondência'"
                    : "concat('Artigo ', IFNULL(DB.ItemKeyId, ''), ': taxa ', DB.TaxId, ' (', DB.TaxValue, ') sem correspondência')") + @" AS ErrorDescription
                  FROM DocumentsBodys DB
                  INNER JOIN DocumentsHeaders DH ON DH.Guid = DB.DocumentGuid
                  LEFT JOIN XConfigTaxes T ON T.Id = DB.TaxId
                  WHERE date(DH.CreationDate) >= @p_initialDate AND date(DH.CreationDate) <= @p_finalDate
                    AND IFNULL(DB.ItemKeyId, '') <> ''
                    AND (T.Id IS NULL OR ABS(IFNULL(T.Tax, 0) - IFNULL(DB.TaxValue, 0)) > 0.001)
                  ORDER BY DH.DocumentTypeId, DH.SerieId, DH.Number;");
        }

        /// <summary>Lines of the period with a zero rate whose tax has no exemption reason.</summary>
        public DataTable TaxesWithoutExemptionCode()
        {
            // The test is on the line's rate, not the tax's. The INNER JOIN drops tax ids that do
            // not exist. GROUP BY yields one row per document and tax, however many lines share
            // it.
            return Check("Isenção em falta",
                "SELECT " + Identifier("DH") + " AS DocumentIdentifier, " +
                (IsSqlite
                    ? "'Taxa ' || IFNULL(T.Description, DB.TaxId) || ' isenta sem motivo de isenção'"
                    : "concat('Taxa ', IFNULL(T.Description, DB.TaxId), ' isenta sem motivo de isenção')") + @" AS ErrorDescription
                  FROM DocumentsBodys DB
                  INNER JOIN DocumentsHeaders DH ON DH.Guid = DB.DocumentGuid
                  INNER JOIN XConfigTaxes T ON T.Id = DB.TaxId
                  WHERE date(DH.CreationDate) >= @p_initialDate AND date(DH.CreationDate) <= @p_finalDate
                    AND IFNULL(DB.ItemKeyId, '') <> '' AND IFNULL(DB.TaxValue, 0) = 0
                    AND TRIM(IFNULL(T.ExemptionKeyId, '')) = ''
                  GROUP BY DH.Guid, T.Id
                  ORDER BY DH.DocumentTypeId, DH.SerieId, DH.Number;");
        }

        /// <summary>
        /// Portuguese documents of the period whose customer VAT number is not a valid NIF (nine
        /// digits whose last one is the modulo-11 check digit of the others). Documents without a
        /// VAT number, or of a foreign customer, are not checked.
        /// </summary>
        public DataTable InvalidVats()
        {
            DataTable errors = NewErrorTable();
            try
            {
                // A NULL country is treated as PT, and an empty country is accepted too. Only
                // non-blank VAT numbers are fetched.
                DataTable found = _context.GetDataTable(
                    "SELECT " + Identifier("DH") + @" AS DocumentIdentifier, DH.EntityVat
                      FROM DocumentsHeaders DH
                      WHERE date(DH.CreationDate) >= @p_initialDate AND date(DH.CreationDate) <= @p_finalDate
                        AND TRIM(IFNULL(DH.EntityVat, '')) <> '' AND UPPER(IFNULL(DH.EntityCountry, 'PT')) IN ('PT', '')
                      ORDER BY DH.DocumentTypeId, DH.SerieId, DH.Number;", Period());
                if (found != null)
                {
                    foreach (DataRow row in found.Rows)
                    {
                        string vat = row["EntityVat"].ToString().Trim();
                        // A PT prefix in any case is removed before validation, but the message
                        // shows the value as stored.
                        if (vat.StartsWith("PT", StringComparison.OrdinalIgnoreCase))
                            vat = vat.Substring(2);
                        if (!IsValidPortugueseVat(vat))
                            errors.Rows.Add(row["DocumentIdentifier"].ToString(), "Contribuinte inválido", "Contribuinte " + row["EntityVat"] + " inválido");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                // Rows found before the failure stay in the table.
                errors.Rows.Add(string.Empty, "Contribuinte inválido", ex.Message);
            }
            return errors;
        }

        /// <summary>
        /// Weights 9 down to 2 apply to the first eight digits. For 123456789 the sum is
        /// 9+16+21+24+25+24+21+16 = 156, and 156 % 11 = 2. That gives check digit 11 - 2 = 9, which
        /// matches the last digit.
        /// </summary>
        private static bool IsValidPortugueseVat(string vat)
        {
            // Spaces, dashes or any length other than nine fail before the arithmetic runs.
            if (vat.Length != 9 || !vat.All(char.IsDigit))
                return false;

            int sum = 0;
            for (int i = 0; i < 8; i++)
                sum += (vat[i] - '0') * (9 - i);

            int check = 11 - sum % 11;
            // A remainder of 0 or 1 gives 11 or 10, and both map to check digit 0.
            if (check >= 10)
                check = 0;
            return check == vat[8] - '0';
        }

        /// <summary>
        /// References made by documents of the period to a document (or a line) that no longer
        /// exists.
        /// </summary>
        public DataTable CheckSubtotalReferences()
        {
            // References are selected by the date of the destination document. A blank origin is
            // skipped, and GROUP BY yields one row per document and missing origin.
            return Check("Referência inválida",
                "SELECT " + Identifier("DH") + " AS DocumentIdentifier, " +
                (IsSqlite
                    ? "'Referência a documento inexistente (' || DR.OriginDocumentGuid || ')'"
                    : "concat('Referência a documento inexistente (', DR.OriginDocumentGuid, ')')") + @" AS ErrorDescription
                  FROM DocumentsReferences DR
                  INNER JOIN DocumentsHeaders DH ON DH.Guid = DR.DestinationDocumentGuid
                  WHERE date(DH.CreationDate) >= @p_initialDate AND date(DH.CreationDate) <= @p_finalDate
                    AND IFNULL(DR.OriginDocumentGuid, '') <> ''
                    AND NOT EXISTS (SELECT 1 FROM DocumentsHeaders O WHERE O.Guid = DR.OriginDocumentGuid)
                  GROUP BY DH.Guid, DR.OriginDocumentGuid
                  ORDER BY DH.DocumentTypeId, DH.SerieId, DH.Number;");
        }

        /// <summary>
        /// Subtotals (table consultations, CM) of the period that no document references, that is
        /// that were never turned into a sale.
        /// </summary>
        public DataTable CheckSubtotalWithoutReference()
        {
            // A NULL Deleted counts as not deleted. Any reference to the subtotal clears it,
            // whatever the referencing document is.
            return Check("Subtotal sem referência",
                "SELECT " + Identifier("DH") + @" AS DocumentIdentifier, 'Consulta de mesa sem documento de venda' AS ErrorDescription
                  FROM DocumentsHeaders DH
                  WHERE date(DH.CreationDate) >= @p_initialDate AND date(DH.CreationDate) <= @p_finalDate
                    AND DH.InvoiceType = 'CM' AND IFNULL(DH.Deleted, 0) = 0
                    AND NOT EXISTS (SELECT 1 FROM DocumentsReferences DR WHERE DR.OriginDocumentGuid = DH.Guid)
                  ORDER BY DH.DocumentTypeId, DH.SerieId, DH.Number;");
        }
    }
}
