/*
 * Checks one session day's accounting documents for inconsistencies and mails a report when it
 * finds any. The constructor reads the session date once and builds four SQL queries with that day
 * embedded in them. Validate runs the queries in a fixed order: header/body total differences,
 * negative headers, negative bodies, then headers without bodies. For each query that returns rows
 * it appends a titled section to emailBody. If anything was appended, Validate starts a thread
 * running SendEmail, which puts an installation and licence header in front of the text and sends
 * it over SMTP. Nothing clears the report fields, so a second Validate call on the same instance
 * appends to the earlier text.
 */
using System;
using RalnoRa.Data;
using RalnoRa.Utils;
using System.Net.Mail;
using System.Data;
using System.Net;
using System.Threading;

namespace RalnoRa.Business {

    public class AccountingValidatorBO
    {

        /// <summary>
        /// The four SQL texts are built once in the constructor with the session day written into
        /// them as a literal, so they keep that day for the life of the instance.
        /// </summary>
        string sqlDifference;
        string sqlMissing;
        string sqlNegativeBodies;
        string sqlNegativeHeaders;
        /// <summary>
        /// Validate appends the report text here; if it is still empty after every query has run,
        /// no mail is sent.
        /// </summary>
        string emailBody = "";
        /// <summary>
        /// BuildEmailHeader fills this only on the sending thread, just before the header is put in
        /// front of emailBody.
        /// </summary>
        string emailHeader = "";
        /// <summary>
        /// Read once at construction; it sets the day the queries check and the date shown in the
        /// mail header and subject.
        /// </summary>
        DateTime sessionDate;

        public AccountingValidatorBO() {

            sessionDate = DbUtil.GetSessionDateTime();

            // Year-month-day form; each query wraps it and the stored timestamp in date(), so rows
            // match on the calendar day whatever their time of day.
            var sessionDay = sessionDate.ToString("yyyy-MM-dd");

            // Sums the body totalAmount per header on the session close day and keeps groups where
            // header and sum differ by more than 0.01. For example, a header Total of 100.00
            // against bodies summing to 99.98 gives 0.02 and is reported, while 99.995 gives 0.005
            // and is not. A header with no bodies gets a NULL Subtotal, so ABS yields NULL, HAVING
            // drops it, and only sqlMissing reports it.
            sqlDifference = @"SELECT dh.closedate AS Date,
				               dh.Total AS Total,
				               db.number AS Number,
				               db.serieid AS serie,
				               db.documenttypeid AS documenttypeid,				               
						       sum( db.totalAmount ) AS Subtotal
				      FROM documentsheaders AS dh
				           LEFT JOIN documentsbodys AS db
				                  ON dh.number = db.number 
						           AND
						           dh.serieid = db.serieid 
						           AND
						           dh.documenttypeid = db.documenttypeid

					 WHERE date( dh.CloseDate ) = date( '" + sessionDay + @"' ) 
				     GROUP BY db.number,
				              db.documenttypeid,
				              db.serieid 
				     HAVING ABS( DH.Total - Subtotal ) > 0.01 ";

            // Finds headers with no matching body, by number, series and type, in the current,
            // canceled and manual table pairs, filtered on creation day. The LEFT JOIN plus
            // "db.Number IS NULL" keeps only the unmatched headers. The InvoiceType <> tests also
            // drop headers whose type has no row in xconfigdocumentstypes, because comparing NULL
            // yields NULL.
            sqlMissing = @"SELECT 
                                    DH.Id AS Id, 
                                    DH.Number AS Number, 
                                    DH.SerieId AS Serie, 
                                    DH.DocumentTypeId AS DocumentTypeId, 
                                    DH.entitykeyid, 
                                    DH.Creationdate, 
                                    DH.Total 
                                FROM DocumentsHeaders DH 
                                    LEFT JOIN 
                                DocumentsBodys AS db ON db.Number = dh.number AND db.serieid = dh.serieid AND db.DocumentTypeId = dh.DocumentTypeId 
                                    LEFT JOIN 
                                xconfigdocumentstypes AS xdt ON xdt.id = dh.documenttypeid 
                                WHERE db.Number IS NULL  
                                    AND date(DH.CreationDate) = date( '" + sessionDay + @"' ) 
                                    AND xdt.InvoiceType <> 'RE'
                                    AND xdt.InvoiceType <> 'REF'
                                    AND xdt.InvoiceType <> 'DCP'
                                UNION ALL 
                                SELECT 
                                    DH.Id AS Id, 
                                    DH.Number AS Number, 
                                    DH.SerieId AS Serie, 
                                    DH.DocumentTypeId AS DocumentTypeId, 
                                    DH.entitykeyid, 
                                    DH.Creationdate,
                                    DH.Total 
                                FROM DocHeadersCanceled DH
                                    LEFT JOIN 
                                DocBodysCanceled AS db ON db.Number = dh.number AND db.serieid = dh.serieid AND db.DocumentTypeId = dh.DocumentTypeId 
                                    LEFT JOIN 
                                xconfigdocumentstypes AS xdt ON xdt.id = dh.documenttypeid 
                                WHERE 
                                    db.Number IS NULL  
                                    AND date(DH.CreationDate) = date( '" + sessionDay + @"' ) 
                                    AND xdt.InvoiceType <> 'RE'
                                    AND xdt.InvoiceType <> 'REF'
                                    AND xdt.InvoiceType <> 'DCP'
                                UNION ALL 
                                SELECT 
                                    DH.Id AS Id, 
                                    DH.Number AS Number, 
                                    DH.SerieId AS Serie, 
                                    DH.DocumentTypeId AS DocumentTypeId, 
                                    DH.entitykeyid, 
                                    DH.Creationdate,
                                    DH.Total 
                                FROM 
                                    DocHeadersManual DH 
                                LEFT JOIN 
                                    DocBodysManual AS db ON db.Number = dh.number AND db.serieid = dh.serieid AND db.DocumentTypeId = dh.DocumentTypeId 
                                LEFT JOIN 
                                    xconfigdocumentstypes AS xdt ON xdt.id = dh.documenttypeid 
                                WHERE 
                                    db.Number IS NULL  
                                    AND date(DH.CreationDate) = date('"+sessionDay+@"')
                                    AND xdt.InvoiceType <> 'RE' 
                                    AND xdt.InvoiceType <> 'DCP'
                                    AND xdt.InvoiceType <> 'REF';";


            // Collects body lines closed on the session day where any money column is below zero,
            // from four body tables. Each row carries its source table name in Tabela, but
            // Validate prints only number, series, type and total.
            sqlNegativeBodies = @"
					select * from (
					select
						'DocumentsBodys' as Tabela,
						ifnull(CloseDate,'1900-01-01') as CloseDate,
						DocumentTypeId,
						SerieId,
						Number,
						Quantity,
						RetailPrice,
						TotalIncome,
						TotalTaxes,
						TotalDiscounts,
						Total
			        from 
                        DocumentsBodys
                    where
						(RetailPrice < 0 or TotalIncome < 0 or TotalTaxes < 0 or TotalDiscounts < 0 or Total < 0) and
						date(CloseDate) = date('"+sessionDay+@"')
					union all
					select
						'DocumentsBodysSub' as Tabela,
						ifnull(CloseDate,'1900-01-01') as CloseDate,
						DocumentTypeId,
						SerieId,
						Number,
						Quantity,
						RetailPrice,
						TotalIncome,
						TotalTaxes,
						TotalDiscounts,
						Total
				    from 
                        DocumentsBodysSub
                    where
						(RetailPrice < 0 or TotalIncome < 0 or TotalTaxes < 0 or TotalDiscounts < 0 or Total < 0) and
						date(CloseDate) = date('"+sessionDay+@"')
						union all
					select
						'DocBodysManual' as Tabela,
						ifnull(CloseDate,'1900-01-01') as CloseDate,
						DocumentTypeId,
						SerieId,
						Number,
						Quantity,
						RetailPrice,
						TotalIncome,
						TotalTaxes,
						TotalDiscounts,
						Total
						from DocBodysManual
                    where
						(RetailPrice < 0 or TotalIncome < 0 or TotalTaxes < 0 or TotalDiscounts < 0 or Total < 0) and
						date(CloseDate) = date('"+sessionDay+@"')
						union all
					select
						'DocBodysCanceled' as Tabela,
						ifnull(CloseDate,'1900-01-01') as CloseDate,
						DocumentTypeId,
						SerieId,
						Number,
						Quantity,
						RetailPrice,
						TotalIncome,
						TotalTaxes,
						TotalDiscounts,
						Total
				    from 
                        DocBodysCanceled
                    where
						(RetailPrice < 0 or TotalIncome < 0 or TotalTaxes < 0 or TotalDiscounts < 0 or Total < 0) and
						date(CloseDate) = date('"+sessionDay+@"')) Tabx;";


            // Collects headers created on the session day with a negative Total from the current,
            // canceled and sub header tables, sorted by type, series and number. Only the four
            // outer columns reach the report, so the DocumentIsCanceled flag and the joined type
            // columns are not printed.
            sqlNegativeHeaders = @"
						select
							DocumentTypeId,
							SerieId,
							Number,
							Total

							from (
									select
										OsDate,
										CreationDate,
										DocumentTypeId,
										SerieId,
										Number,
										SignatureHashPT,
										SignatureStampPT,
										Total,
										0 as DocumentIsCanceled
									from 
                                        DocumentsHeaders
                                    where
							        date(CreationDate) = date('" + sessionDay + @"') and Total < 0
										union all
									select
										OsDate,
										CreationDate,
										DocumentTypeId,
										SerieId,
										Number,
										SignatureHashPT,
										SignatureStampPT,
										Total,
										1 as DocumentIsCanceled
								    from 
                                        DocHeadersCanceled
                                    where
							        date(CreationDate) = date('" + sessionDay + @"') and Total < 0
										union all
									select
										OsDate,
										CreationDate,
										DocumentTypeId,
										SerieId,
										Number,
										SignatureHashPT,
										SignatureStampPT,
										Total,
										0 as DocumentIsCanceled
									from 
                                        DocumentsHeadersSub
                                    where
							        date(CreationDate) = date('" + sessionDay + @"') and Total < 0
							) Tabx
							left join XConfigDocumentsTypes on
								Tabx.DocumentTypeId = XConfigDocumentsTypes.Id
							Order by
								DocumentTypeId,
								SerieId,
								Number;";
        }

        /// <summary>
        /// Each section is written only when its query returns a non-null table with rows, so an
        /// empty day leaves emailBody empty and sends nothing. Sending runs on a separate thread,
        /// and Validate returns without waiting for it.
        /// </summary>
        public void Validate(){

            // Column lookups such as "Serie" and "subtotal" match the aliases "serie" and
            // "Subtotal" because DataRow name lookup falls back to a case-insensitive match.
            DataTable dbTableDif = Db.CurrentDatabase.GetDataTable(sqlDifference);

            if (dbTableDif != null && dbTableDif.Rows.Count > 0)
            {
                emailBody += "\n\n\n";
                emailBody += "=================================\n";
                emailBody += "DIFERENÇAS ENTRE HEADERS E BODIES\n";
                emailBody += "=================================\n";
                string str = String.Empty;
                for (int i = 0; i < dbTableDif.Rows.Count; i++)
                {
                    DataRow dr = dbTableDif.Rows[i];

                    if (!dr.IsNull("Number"))
                    {
                        str += "NUMERO DOC: "  + dr["Number"].ToString();
                    }
                    if (!dr.IsNull("Serie"))
                    {
                        // PadLeft(20) pads with leading spaces. " NUMERO SERIE: " is 15
                        // characters, so it gets 5 spaces; " DOC TYPE: " is 11, so it gets 9. This
                        // keeps the fields roughly aligned.
                        str += " NUMERO SERIE: ".PadLeft(20) + dr["Serie"].ToString();
                    }
                    if (!dr.IsNull("DocumenttypeId"))
                    {
                        str += " DOC TYPE: ".PadLeft(20) + dr["DocumenttypeId"].ToString();
                    }
                    if (!dr.IsNull("subtotal"))
                    {
                        str += " TOTAL BODIES: ".PadLeft(20) + dr["subtotal"].ToString();
                    }
                    if (!dr.IsNull("Total"))
                    {
                        // The line break is appended only with Total, so a row with a null Total
                        // runs into the next row on the same line.
                        str += " TOTAL HEADER: ".PadLeft(20) + dr["Total"].ToString() + "\n";
                    }

                    emailBody += str;
                    str = String.Empty;
                }
            }

            // Unlike the difference section, these labels have no leading space before padding.
            // "TOTAL: " (7 characters) therefore becomes 13 spaces plus the label.
            DataTable dtSqlNegativHeaders = Db.CurrentDatabase.GetDataTable(sqlNegativeHeaders);

            if (dtSqlNegativHeaders != null && dtSqlNegativHeaders.Rows.Count > 0)
            {
                emailBody += "\n\n\n";
                emailBody += "=================================\n";
                emailBody += "HEADERS NEGATIVOS                \n";
                emailBody += "=================================\n";
                string str = String.Empty;
                for (int i = 0; i < dtSqlNegativHeaders.Rows.Count; i++)
                {
                    DataRow dr = dtSqlNegativHeaders.Rows[i];

                    if (!dr.IsNull("Number"))
                    {
                        str += "NUMERO DOC: " + dr["Number"].ToString();
                    }
                    if (!dr.IsNull("SerieId"))
                    {
                        str += " NUMERO SERIE: ".PadLeft(20) + dr["SerieId"].ToString();
                    }
                    if (!dr.IsNull("DocumenttypeId"))
                    {
                        str += "DOC TYPE: ".PadLeft(20) + dr["DocumenttypeId"].ToString();
                    }
                    if (!dr.IsNull("Total"))
                    {
                        str += "TOTAL: ".PadLeft(20) + dr["Total"].ToString() + "\n";
                    }

                    emailBody += str;
                    str = String.Empty;
                }
            }

            // The same four fields are printed as for negative headers, so a body table row shows
            // no quantity or price columns, and several lines of one document appear as repeated
            // entries.
            DataTable dbTableNegativeBodies = Db.CurrentDatabase.GetDataTable(sqlNegativeBodies);

            if (dbTableNegativeBodies != null && dbTableNegativeBodies.Rows.Count > 0)
            {
                emailBody += "\n\n\n";
                emailBody += "=================================\n";
                emailBody += "BODIES NEGATIVOS                 \n";
                emailBody += "=================================\n";
                string str = String.Empty;
                for (int i = 0; i < dbTableNegativeBodies.Rows.Count; i++)
                {
                    DataRow dr = dbTableNegativeBodies.Rows[i];

                    if (!dr.IsNull("Number"))
                    {
                        str += "NUMERO DOC: " + dr["Number"].ToString();
                    }
                    if (!dr.IsNull("SerieId"))
                    {
                        str += "NUMERO SERIE: ".PadLeft(20) + dr["SerieId"].ToString();
                    }
                    if (!dr.IsNull("DocumenttypeId"))
                    {
                        str += "DOC TYPE: ".PadLeft(20) + dr["DocumenttypeId"].ToString();
                    }
                    if (!dr.IsNull("Total"))
                    {
                        str += "TOTAL: ".PadLeft(20) + dr["Total"].ToString() + "\n";
                    }

                    emailBody += str;
                    str = String.Empty;

                }
            }

            // Rows come from all three header tables, which are not told apart in the output. A
            // document number found in more than one table is printed once per table.
            DataTable dbMissingBody = Db.CurrentDatabase.GetDataTable(sqlMissing);

            if (dbMissingBody != null && dbMissingBody.Rows.Count > 0)
            {
                emailBody += "\n\n\n";
                emailBody += "=================================\n";
                emailBody += "BODIES EM FALTA                  \n";
                emailBody += "=================================\n";

                string str = String.Empty;
                for (int i = 0; i < dbMissingBody.Rows.Count; i++)
                {
                    DataRow dr = dbMissingBody.Rows[i];

                    if (!dr.IsNull("Number"))
                    {
                        // Unlike the other sections, this label has no space after the colon.
                        str += "NUMERO DOC:" + dr["Number"].ToString();
                    }
                    if (!dr.IsNull("Serie"))
                    {
                        str += "NUMERO SERIE: ".PadLeft(20) + dr["Serie"].ToString();
                    }
                    if (!dr.IsNull("DocumenttypeId"))
                    {
                        str += "DOC TYPE: ".PadLeft(20) + dr["DocumenttypeId"].ToString();
                    }
                    if (!dr.IsNull("Total")) {
                        str += "TOTAL: ".PadLeft(20) + dr["Total"].ToString() + "\n";
                    }

                    emailBody += str;
                    str = String.Empty;
                }
            }
            // The thread reads emailBody after Validate has returned. Any exception from creating
            // or starting the thread is swallowed, so Validate itself does not fail on sending.
            if (!String.IsNullOrEmpty( emailBody))
            {
                try
                {
                    ThreadStart ts = new ThreadStart(SendEmail);
                    Thread th = new Thread(ts);
                    th.Start();
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Appends to emailHeader rather than replacing it, so calling it twice on one instance
        /// repeats the header block.
        /// </summary>
        private void BuildEmailHeader() {

            emailHeader += "=================================\n";
            emailHeader += "DETALHES DA INSTALAÇÂO           \n";
            emailHeader += "=================================\n";
            emailHeader += "SESSION DATE: " + sessionDate.ToString("dd/MM/yyyy - HH:mm:ss") + "\n";
            emailHeader += "PROGRAM VERSION: " + RalnoRa.Utils.Constant.ApplicationVersion + "\n";
            // Only MySql and Sqlite produce a database line; any other DbType value leaves this
            // line out.
            if (IniFile.DbType == (int)IniFile.DatabaseType.MySql)
            {
                emailHeader += "PROGRAM DATABASE: MySQL\n";
            }
            if (IniFile.DbType == (int)IniFile.DatabaseType.Sqlite)
            {
                emailHeader += "PROGRAM DATABASE: Sqlite\n";
            }

            emailHeader += "LICENCE NUMBER: " + XDLicence.Number + "\n";
            emailHeader += "LICENCE NAME: " + XDLicence.ClientComercialName + "\n";
            emailHeader += "LICENCE VAT: " + XDLicence.ClientVat + "\n";
            emailHeader += "LICENCE VERSION: " + XDLicence.XDProgram.ToString() + " " + XDLicence.XDProgramLine.ToString() + "\n";

        } 


        /// <summary>
        /// Runs on the thread started by Validate. Every failure, from building the header to the
        /// SMTP send, is caught here and dropped, so no error reaches the caller.
        /// </summary>
        private void SendEmail()
        {
            try
            {
                BuildEmailHeader();

                // emailBody is replaced by header plus body, so the header stays in the field
                // after sending.
                emailBody = emailHeader + emailBody;

                // The server comes from the AlertSmtpServer app setting, with a fixed host when it
                // is absent; the password has no fallback and may be null.
                String smtpServer = System.Configuration.ConfigurationManager.AppSettings["AlertSmtpServer"] ?? "mail.alerts.example";
                String from = "alert@alerts.example";
                String to = "alert@support.example";
                String username = "alert@alerts.example";
                String pass = System.Configuration.ConfigurationManager.AppSettings["AlertSmtpPassword"];
                int port = 25;
                
                MailMessage mailMessage = new MailMessage();
                SmtpClient smtp = new SmtpClient(smtpServer);
                mailMessage.From = new MailAddress(from);
                mailMessage.To.Add(to);
                // The subject packs the application version, licence number, session day and OS
                // version after a fixed code, so a mailbox list can tell reports apart without
                // opening them.
                mailMessage.Subject = "ID001"
                    + " V:" + RalnoRa.Utils.Constant.ApplicationVersion
                    + " Lic:" + XDLicence.Number + " D:"
                    + sessionDate.ToString("yyyy/MM/dd") + " OS:"
                    + Environment.OSVersion?.ToString()
                    ;
                mailMessage.Body = emailBody;
                // The port is fixed at 25 and is not read from configuration, unlike the server
                // and password.
                smtp.Port = port;
                smtp.Credentials = new NetworkCredential(username, pass);
                // Send is synchronous, so the background thread blocks until the server accepts
                // the message or throws.
                smtp.Send(mailMessage);
            }
            catch (Exception) { }

        }
        
    }

}
