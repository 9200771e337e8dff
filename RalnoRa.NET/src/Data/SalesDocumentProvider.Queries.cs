/*
 * Reads sales documents from the database and returns them as header rows, lightweight summaries,
 * line details, or full documents of a caller-chosen type T. Every method works through the shared
 * _currentDb connection, either with its own SQL or through helper providers built on that
 * connection. Most queries start from document headers and then either load each document's lines
 * and pass both to BuildFromOldEntities, or build header-only documents by passing null lines. The
 * "unconverted" family turns a DocumentSelectionCriteria into an SQL condition string with
 * DocumentHeaderProvider.GetConditions and hands that string to the header or line queries. Error
 * handling differs by method: most log and return null, GetForCustomerKeyIdSimple returns the rows
 * built so far, GetInventoryCountHeaders rethrows, and GetUnconvertedDocuments and
 * GetUnconvertedDetails let exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Utils;
using RalnoRa.Data.Providers;
using System.Data.Common;
using CommonStructures = RalnoRa.Entities.CommonStructures;

namespace RalnoRa.Data
{
    /// <summary>
    /// The sales document provider.
    /// </summary>
    public partial class SalesDocumentProvider
    {
        /// <summary>
        /// Returns a list of objects of type T, where T is a subclass of ItemTransactionDocument, that are between the given dates.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="initialDate"></param>
        /// <param name="finalDate"></param>
        /// <returns></returns>
        public  List<T> GetBetween<T>(DateTime initialDate, DateTime finalDate) where T : ItemTransactionDocument, new()
        {
            List<T> retList = new List<T>();

            List<DocumentHeaderBE> docHeaders = new List<DocumentHeaderBE>();
           
            // The header provider shares this provider's _currentDb, so both query the same
            // database.
            DocumentHeaderProvider DBHeader=new DocumentHeaderProvider(_currentDb);
            try
            {
                // Loads every header whose dates fall in the given range; each header is then
                // expanded into a full document in the loop below.
                docHeaders = DBHeader.GetAllHeaders(initialDate, finalDate);
            }
            catch (Exception ex)
            {
                Log.Write(ex);              
                // A failed header query returns null rather than an empty list, so callers must
                // tell null (error) apart from an empty list (no documents in range).
                return null;
            }
           
            foreach (DocumentHeaderBE dh in docHeaders)
            {
                List<DocumentBodyBE> db = new List<DocumentBodyBE>();
                try
                {
                    // The lines come from the "DocumentsBodys" table, keyed by the header's type,
                    // series and number. Payment details are attached to the header before the
                    // build step, so BuildFromOldEntities receives them together with the header.
                    db=GetAllDocumentBodyOf(dh.DocumentTypeId, dh.SerieId, dh.Number, "DocumentsBodys");                
                    dh.InvoicePaymentDetailsList = new InvoicePaymentDetailProvider(_currentDb).GetAllForDocument(dh.Number, dh.SerieId, dh.DocumentTypeId);
                }
                catch (Exception ex)
                {
                    Log.Write(ex);                 
                    // If any single document fails to load, the whole call returns null, and the
                    // documents already built in earlier iterations are dropped.
                    return null;
                }

                T docBuilded = new T();
                try
                {
                    // Lines are passed in and the third flag is true, the same combination
                    // GetUnconvertedDocument uses when it supplies lines; the header-only callers
                    // pass null lines with false.
                    docBuilded = BuildFromOldEntities<T>(dh, db, true, false);
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                    return null;
                }
                // Documents are added in the order GetAllHeaders returned their headers.
                retList.Add(docBuilded);
            }

            return retList;
        }

        /// <summary>
        /// Gets all the document headers of the given customer
        /// </summary>
        /// <param name="customerId"></param>
        /// <returns></returns>
        public List<DocumentHeaderBE> GetAllDocumentHeaderByCustomer(string customerId)
        {
            // Passing null for the table makes the overload below fall back to "DocumentsHeaders".
            return GetAllDocumentHeaderByCustomer(customerId, null);
        }

        /// <summary>
        /// Gets all the document headers of the given customer from the given table
        /// </summary>
        /// <param name="customerId"></param>
        /// <param name="dataTable"></param>
        /// <returns></returns>
        public List<DocumentHeaderBE> GetAllDocumentHeaderByCustomer(string customerId, string dataTable)
        {
            try
            {
                // Default source table; a non-null dataTable argument replaces it, and the same
                // table name is then used both for the Id query and for reloading each header.
                string currentDbTable = "DocumentsHeaders";
                if(dataTable!=null)
                {
                    currentDbTable = dataTable;
                }

                var pList = new DbParameter[1];
                // Only the customer key is bound as a parameter. The table name is joined into the
                // SQL text, because SQL parameters cannot stand for identifiers.
                pList[0] = _currentDb.CreateParameter("@p_entityKeyId", customerId);

                // This query supplies only the row Ids and their order, newest CreationDate first.
                // The headers themselves are reloaded one by one below, so N matching rows cost N
                // + 1 queries.
                DataTable headerData = _currentDb.GetDataTable("SELECT * FROM "+ currentDbTable+ " WHERE EntityKeyId=@p_entityKeyId ORDER BY CreationDate DESC;", pList);
                List<DocumentHeaderBE> headers = new List<DocumentHeaderBE>();
                DocumentHeaderProvider headerProv = new DocumentHeaderProvider(_currentDb);

                for (int i = 0; i < headerData.Rows.Count; i++)
                {
                    // The Id goes through string conversion, so a non-numeric value throws and
                    // ends in the catch below. Rows are appended in query order, which keeps the
                    // descending date order.
                    DocumentHeaderBE header= headerProv.Get(Convert.ToInt32( headerData.Rows[i]["Id"].ToString()),currentDbTable);
                    headers.Add(header);
                }

                return headers;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                // Any failure, whether in the query or in reloading a single header, returns null
                // and discards headers already collected.
                return null;
            }
        }

      /// <summary>
      /// Gets a list of basic info sales docuements where T is a inherited class of SaledDocuemnt.
      ///  Basic infomation means: series, documenttype, createdate, customerkeyid, DiscountPercent1,DiscountPercent2,DiscountPercent3,TotalDiscounts, Total
      /// </summary>
      /// <param name="entityKeyid"></param>
      /// <returns></returns>
        public  List<T> GetForCustomerKeyIdSimple<T>(string entityKeyid) where T : ItemTransactionDocument, new()
        {
            List<T> retList = new List<T>();
            var pList = new DbParameter[1];
            // The single parameter appears twice in the WHERE clause, so one binding serves both
            // the header entity and the invoice entity match.
            pList[0] = _currentDb.CreateParameter("@p_entityKeyId", entityKeyid);

            // The query joins the document type to read its key, instances and e-mail/PDF flags.
            // The LEFT JOIN to the extra-data table lets a document match when either its own
            // EntityKeyId or ExtraData.InvoiceEntity equals the customer. Only types whose
            // DocumentType is 0 or 1 are included. Total is signed by CashierFlow: with a stored
            // total of 50, CashierFlow 1 gives 50, CashierFlow 2 gives -50, and any other value
            // gives 0.
            const string sql = @"SELECT 
                            dh.DocumentKeyId AS DocTypeKey,
                            DocType.Instances AS DocTypeInstances,
                            DocType.SendEmail AS DocTypeSendEmail,
                            DocType.KeepPDF AS DocTypeKeepPDF,
                            dh.Number,
                            dh.SerieId,
                            dh.DocumentTypeId,
                            dh.CreationDate,
                            dh.CreationUserId,
                            dh.DiscountPercent1,
                            dh.DiscountPercent2,
                            dh.DiscountPercent3,
                            dh.TotalDiscounts,
                            (CASE
                                WHEN dh.CashierFlow = 1 THEN dh.Total
                                WHEN dh.CashierFlow = 2 THEN -dh.Total
                                ELSE 0.000000
                            END) AS Total,
                            dh.Obs,
                            dh.Guid
                        FROM
                            DocumentsHeaders as dh
                            INNER JOIN XConfigDocumentsTypes AS DocType ON DocType.Id = dh.DocumentTypeId
                            LEFT JOIN documentsHeadersExtraData AS ExtraData ON dh.Guid = ExtraData.Guid
                        WHERE
                             (docType.DocumentType=0 or docType.DocumentType=1) and (dh.EntityKeyId = @p_entityKeyId or ExtraData.InvoiceEntity = @p_entityKeyId)
                        ORDER BY CreationDate DESC;";

            try
            {
                // Lines and payment details are not loaded; each document carries only the header
                // fields selected above.
                DataTable headerData = _currentDb.GetDataTable(sql, pList);

                for (int i = 0; i < headerData.Rows.Count; i++)
                {
                    // A fresh document with its own type entity is built for each row. Only KeyId,
                    // Instances, SendEmail and KeepPDF are set on that type entity.
                    T saledocument = new T();
                    
                    saledocument.TypeEntity = new XConfigDocumentsTypesBE();
                    saledocument.TypeEntity.KeyId = headerData.Rows[i]["DocTypeKey"].ToString();
                    saledocument.TypeEntity.Instances = Convert.ToInt32(headerData.Rows[i]["DocTypeInstances"].ToString());
                    // Booleans are read through DbUtil.GetBoolean with the database type, because
                    // their stored form depends on that type.
                    saledocument.TypeEntity.SendEmail = DbUtil.GetBoolean(_currentDb.DbType, headerData.Rows[i]["DocTypeSendEmail"]);
                    saledocument.TypeEntity.KeepPDF = DbUtil.GetBoolean(_currentDb.DbType, headerData.Rows[i]["DocTypeKeepPDF"]);

                    saledocument.Number = Convert.ToInt32(headerData.Rows[i]["Number"].ToString());
                    saledocument.Series = Convert.ToInt32(headerData.Rows[i]["SerieId"].ToString());
                    saledocument.Type = Convert.ToInt32(headerData.Rows[i]["DocumentTypeId"].ToString()); 
                    saledocument.CreateDate =   Convert.ToDateTime(headerData.Rows[i]["CreationDate"].ToString());
                    // The user who created the document is stored as SalesManId.
                    saledocument.SalesManId =   Convert.ToInt32(headerData.Rows[i]["CreationUserId"].ToString());
                    
                    // A null or malformed Guid column makes new Guid throw, which stops the loop
                    // at this row.
                    saledocument.Guid = new Guid(headerData.Rows[i]["Guid"].ToString());

                    // The three header percentages are built into one DiscountPercentage, which is
                    // then assigned to the document as a whole.
                    CommonStructures.DiscountPercentage per = new CommonStructures.DiscountPercentage();
                    per.Percentage1 = StringUtils.StringToDecimal(headerData.Rows[i]["DiscountPercent1"].ToString());
                    per.Percentage2 = StringUtils.StringToDecimal(headerData.Rows[i]["DiscountPercent2"].ToString());
                    per.Percentage3 = StringUtils.StringToDecimal(headerData.Rows[i]["DiscountPercent3"].ToString());
                    saledocument.HeaderDiscountPercentage = per;
                    saledocument.HeaderDiscountAmount = StringUtils.StringToDecimal(headerData.Rows[i]["TotalDiscounts"].ToString());
                    // TotalAmount receives the already-signed Total from the CASE expression, not
                    // the raw column.
                    saledocument.TotalAmount = StringUtils.StringToDecimal(headerData.Rows[i]["Total"].ToString());
                    saledocument.Observation = headerData.Rows[i]["Obs"].ToString();
                    retList.Add(saledocument);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown. The method then returns whatever rows
                // were added before the failure, so an error yields a partial or empty list, never
                // null.
                Log.Write(ex);
            }
            return retList;
        }

        /// <summary>
        /// Gets simplified details of a sales document without headers
        /// </summary>
        /// <param name="documentType"></param>
        /// <param name="documentSeries"></param>
        /// <param name="documentNumber"></param>
        /// <returns></returns>
        public ObservableCollection<SalesDocumentDetail> GetSimpleCrmDetailsForDoc(int documentType, int documentSeries, int documentNumber)
        {
            // The result is an ObservableCollection of light detail objects; the document header
            // is never read.
            ObservableCollection<SalesDocumentDetail> retList = new ObservableCollection<SalesDocumentDetail>();

            List<DocumentBodyBE> details = new List<DocumentBodyBE>();
            try
            {
                // Lines are read from the "DocumentsBodys" table for the given type, series and
                // number.
                details = GetAllDocumentBodyOf(documentType, documentSeries, documentNumber, "DocumentsBodys");
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                // Returns null if the lines cannot be loaded, and an empty collection if the
                // document has no lines.
                return null;
            }

            foreach (DocumentBodyBE detail in details)
            {
                // Each detail maps NetPrice to the net price and RetailPrice to the tax-included
                // price. Item starts as an empty ItemBE, so the description below has an object to
                // land on.
                var regDetails = new SalesDocumentDetail
                {
                    DiscountPercent = new CommonStructures.DiscountPercentage
                    {
                        Percentage1 = detail.DiscountPercent1,
						Percentage2 = detail.DiscountPercent2,
						Percentage3 = detail.DiscountPercent3,
                    },
                    Item = new ItemBE {  },
                    Price = new CommonStructures.Price
                    {
                        NetPrice = detail.NetPrice,
                        TaxIncludedPrice = detail.RetailPrice,
                    },
                    Quantity = detail.Quantity,
                    TotalAmount = detail.TotalAmount
                };

                // A textual line discount is used only when it is present, is not "0", and all
                // three percentages are zero. For example, Discount "10" with percentages 0, 0, 0
                // sets TotalPercentage to 10, while Percentage1 = 5 causes the text to be ignored.
                if (!string.IsNullOrEmpty(detail.Discount) && detail.Discount != "0" && (detail.DiscountPercent1 == decimal.Zero && detail.DiscountPercent2 == decimal.Zero && detail.DiscountPercent3 == decimal.Zero))
                {
                    decimal discount;
                    // The parse result is not checked, so discount keeps whatever TryGetDecimal
                    // writes to its out parameter.
                    StringUtils.TryGetDecimal(detail.Discount, out discount);
                    // The value is read into a local, changed and written back, so the change
                    // reaches regDetails whether DiscountPercentage is a struct or a class.
                    var percent = regDetails.DiscountPercent;
                    percent.TotalPercentage = discount;
                    regDetails.DiscountPercent = percent;
                }


                // If the line has no description, the item keeps the default Description of a new
                // ItemBE.
                if(detail.ItemDescription!=null)
                    regDetails.Item.Description = detail.ItemDescription;

                // The item key is set on the detail itself; Item carries only the description.
                regDetails.ItemKeyId = detail.ItemKeyId;
                retList.Add(regDetails);
            }

            return retList;
        }

        /// <summary>
        /// Returns a list of objects of type T based on the given criteria
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="criteria"></param>
        /// <param name="LoadFullData"></param>
        /// <returns></returns>
        public  List<T> GetForTypeAndSeries<T>(DocumentSelectionCriteria criteria, bool LoadFullData = false) where T : ItemTransactionDocument, new()
        {
            List<T> result = new List<T>();

            DocumentHeaderProvider DBHeader = new DocumentHeaderProvider(_currentDb);
            List<DocumentHeaderBE> docHeaders = new List<DocumentHeaderBE>();
            try
            {
                // Headers are selected by the criteria, with null as the second argument to
                // GetAllHeaders.
                docHeaders = DBHeader.GetAllHeaders(criteria, null);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return null;
            }

            foreach (DocumentHeaderBE dh in docHeaders)
            {
                T docBuilded = new T();
                try
                {
                    // Null lines mean the documents are built from their headers only, with no
                    // line items loaded.
                    docBuilded = BuildFromOldEntities<T>(dh, null, false, false);
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                    // A single failed build returns null for the whole call.
                    return null;
                }
                result.Add(docBuilded);
            }
            return result;
        }

        /// <summary>
        /// Copies one header row into a DocumentHeaderBE, column by column. DataRow.IsNull throws
        /// if a named column is missing, so the row must contain every column checked here; a
        /// SELECT of DH.* such as in GetInventoryCountHeaders satisfies this. A database null
        /// leaves the property at its default. Integers and dates go through string conversion and
        /// throw on unparseable text, decimals go through StringUtils.StringToDecimal, and booleans
        /// go through DbUtil.GetBoolean.
        /// </summary>
        internal DocumentHeaderBE GetHeaderFromDataRow(DataRow dr)
        {
            DocumentHeaderBE ret = new DocumentHeaderBE();
            if (!dr.IsNull("Id"))
            {
                ret.Id = Convert.ToInt32(dr["Id"].ToString());
            }
            if (!dr.IsNull("Terminal"))
            {
                ret.Terminal = Convert.ToInt32(dr["Terminal"].ToString());
            }
            if (!dr.IsNull("Session"))
            {
                ret.Session = Convert.ToInt32(dr["Session"].ToString());
            }
            if (!dr.IsNull("Shift"))
            {
                ret.Shift = Convert.ToInt32(dr["Shift"].ToString());
            }
            if (!dr.IsNull("SaleZoneAreaObjectId"))
            {
                ret.SaleZoneAreaObjectId = Convert.ToInt32(dr["SaleZoneAreaObjectId"].ToString());
            }
            if (!dr.IsNull("SerieId"))
            {
                ret.SerieId = Convert.ToInt32(dr["SerieId"].ToString());
            }
            if (!dr.IsNull("Number"))
            {
                ret.Number = Convert.ToInt32(dr["Number"].ToString());
            }
            if (!dr.IsNull("OsDate"))
            {
                ret.OsDate = Convert.ToDateTime(dr["OsDate"].ToString());
            }
            if (!dr.IsNull("CreationDate"))
            {
                ret.CreationDate = Convert.ToDateTime(dr["CreationDate"].ToString());
            }
            if (!dr.IsNull("CreationUserId"))
            {
                ret.CreationUserId = Convert.ToInt32(dr["CreationUserId"].ToString());
            }
            if (!dr.IsNull("CloseUserId"))
            {
                ret.CloseUserId = Convert.ToInt32(dr["CloseUserId"].ToString());
            }
            if (!dr.IsNull("CloseDate"))
            {
                ret.CloseDate = Convert.ToDateTime(dr["CloseDate"].ToString());
            }
            if (!dr.IsNull("EntityKeyId"))
            {
                ret.EntityKeyId = dr["EntityKeyId"].ToString();
            }
            if (!dr.IsNull("EntityDescription"))
            {
                ret.EntityDescription = dr["EntityDescription"].ToString();
            }
            if (!dr.IsNull("EntityAddress"))
            {
                ret.EntityAddress = dr["EntityAddress"].ToString();
            }
            if (!dr.IsNull("EntityPostalCode"))
            {
                ret.EntityPostalCode = dr["EntityPostalCode"].ToString();
            }
            if (!dr.IsNull("EntityCity"))
            {
                ret.EntityCity = dr["EntityCity"].ToString();
            }
            if (!dr.IsNull("EntityState"))
            {
                ret.EntityState = dr["EntityState"].ToString();
            }
            if (!dr.IsNull("EntityVat"))
            {
                ret.EntityVat = dr["EntityVat"].ToString();
            }
            if (!dr.IsNull("CurrencyId"))
            {
                ret.CurrencyId = Convert.ToInt32(dr["CurrencyId"].ToString());
            }
            if (!dr.IsNull("CurrencyRate"))
            {
                ret.CurrencyRate = StringUtils.StringToDecimal(dr["CurrencyRate"].ToString());
            }
            if (!dr.IsNull("Discount"))
            {
                ret.Discount = dr["Discount"].ToString();
            }
            if (!dr.IsNull("DiscountValue"))
            {
                ret.DiscountValue = StringUtils.StringToDecimal(dr["DiscountValue"].ToString());
            }
            if (!dr.IsNull("RoundValue"))
            {
                ret.RoundValue = StringUtils.StringToDecimal(dr["RoundValue"].ToString());
            }
            if (!dr.IsNull("TotalIncome"))
            {
                ret.TotalIncome = StringUtils.StringToDecimal(dr["TotalIncome"].ToString());
            }
            if (!dr.IsNull("TotalTaxes"))
            {
                ret.TotalTaxes = StringUtils.StringToDecimal(dr["TotalTaxes"].ToString());
            }
            if (!dr.IsNull("TotalDiscounts"))
            {
                ret.TotalDiscounts = StringUtils.StringToDecimal(dr["TotalDiscounts"].ToString());
            }
            if (!dr.IsNull("Total"))
            {
                ret.Total = StringUtils.StringToDecimal(dr["Total"].ToString());
            }
            if (!dr.IsNull("PaymentType"))
            {
                ret.PaymentType = Convert.ToInt32(dr["PaymentType"].ToString());
            }
            if (!dr.IsNull("DocumentCopy"))
            {
                // Flags are read through DbUtil.GetBoolean, because their stored form depends on
                // the database type.
                ret.DocumentCopy = DbUtil.GetBoolean(_currentDb.DbType, dr["DocumentCopy"]);
            }
            if (!dr.IsNull("Deleted"))
            {
                ret.Deleted = DbUtil.GetBoolean(_currentDb.DbType, dr["Deleted"]);
            }
            if (!dr.IsNull("TotalCustomers"))
            {
                ret.TotalCustomers = Convert.ToInt32(dr["TotalCustomers"].ToString());
            }
            if (!dr.IsNull("SignatureHashPT"))
            {
                ret.SignatureHashPT = dr["SignatureHashPT"].ToString();
            }
            if (!dr.IsNull("SignatureVersionPT"))
            {
                ret.SignatureVersionPT = Convert.ToInt32(dr["SignatureVersionPT"].ToString());
            }
            if (!dr.IsNull("SignatureStampPT"))
            {
                ret.SignatureStampPT = dr["SignatureStampPT"].ToString();
            }
            if (!dr.IsNull("NumDocCX"))
            {
                ret.NumDocCX = Convert.ToInt32(dr["NumDocCX"].ToString());
            }
            if (!dr.IsNull("SubTotalReference"))
            {
                ret.SubTotalReference = dr["SubTotalReference"].ToString();
            }
            if (!dr.IsNull("DocReference"))
            {
                ret.DocReference = dr["DocReference"].ToString();
            }
            if (!dr.IsNull("DocumentTypeId"))
            {
                ret.DocumentTypeId = Convert.ToInt32(dr["DocumentTypeId"].ToString());
            }
            if (!dr.IsNull("Obs"))
            {
                ret.Obs = dr["Obs"].ToString();
            }
            if (!dr.IsNull("IdShop"))
            {
                ret.IdShop = Convert.ToInt32(dr["IdShop"].ToString());
            }
            if (!dr.IsNull("DueDate"))
            {
                ret.DueDate = Convert.ToDateTime(dr["DueDate"].ToString());
            }
            if (!dr.IsNull("NumberPersons"))
            {
                ret.NumberPersons = Convert.ToInt32(dr["NumberPersons"].ToString());
            }
            if (!dr.IsNull("HoldingTaxValue"))
            {
                ret.HoldingTaxValue = StringUtils.StringToDecimal(dr["HoldingTaxValue"].ToString());
            }
            if (!dr.IsNull("TotalHoldingTaxes"))
            {
                ret.TotalHoldingTaxes = StringUtils.StringToDecimal(dr["TotalHoldingTaxes"].ToString());
            }
            if (!dr.IsNull("DueValue"))
            {
                ret.DueValue = StringUtils.StringToDecimal(dr["DueValue"].ToString());
            }
            if (!dr.IsNull("ATDocCodeId"))
            {
                ret.ATDocCodeId = dr["ATDocCodeId"].ToString();
            }

            if (!dr.IsNull("StatusReason"))
            {
				ret.StatusReason = dr["StatusReason"].ToString();
			}

            if (!dr.IsNull("EmissionReason"))
            {
				ret.EmissionReason = dr["EmissionReason"].ToString();
			}

			// Unlike the other integer columns, NumberCopies uses TryParse. A null or unparseable
			// value therefore gives 0 instead of throwing; for example "abc" yields 0.
			int numberCopies = 0;
            if (!dr.IsNull("NumberCopies"))
            {
                int.TryParse(dr["NumberCopies"].ToString(), out numberCopies);
            }            
			ret.NumberCopies = numberCopies;

            if (!dr.IsNull("PaymentDivisionDiscount"))
            {
                ret.PaymentDivisionDiscount = StringUtils.StringToDecimal(dr["PaymentDivisionDiscount"].ToString());
            }
            if (!dr.IsNull("TotalServiceTax"))
            {
                ret.TotalServiceTax = StringUtils.StringToDecimal(dr["TotalServiceTax"].ToString());
            }
            
            // The Guid is parsed only when the value is non-null and non-blank, so a blank column
            // leaves the default Guid. A malformed non-blank value still throws.
            if (!dr.IsNull("Guid") && !string.IsNullOrEmpty(dr["Guid"].ToString()))
            {
                ret.Guid = new Guid(dr["Guid"].ToString());
            }

            // A null column sets the flag explicitly to false rather than leaving the property
            // untouched.
            if (!dr.IsNull("HasTaxIncludedPrices"))
            {
                ret.HasTaxIncludedPrices = DbUtil.GetBoolean(_currentDb.DbType, dr["HasTaxIncludedPrices"]);
            }
            else
                ret.HasTaxIncludedPrices = false;

            if (!dr.IsNull("DiscountPercent1"))
            {
                ret.DiscountPercent1 = StringUtils.StringToDecimal(dr["DiscountPercent1"].ToString());
            }
            if (!dr.IsNull("DiscountPercent2"))
            {
                ret.DiscountPercent2 = StringUtils.StringToDecimal(dr["DiscountPercent2"].ToString());
            }
            if (!dr.IsNull("DiscountPercent3"))
            {
                ret.DiscountPercent3 = StringUtils.StringToDecimal(dr["DiscountPercent3"].ToString());
            }
            if (!dr.IsNull("LineDiscountAmount"))
            {
                ret.LineDiscountAmount = StringUtils.StringToDecimal(dr["LineDiscountAmount"].ToString());
            }
            if (!dr.IsNull("PaidAmount"))
            {
                ret.PaidAmount = StringUtils.StringToDecimal(dr["PaidAmount"].ToString());
            }
            if (!dr.IsNull("AdvancementAmount"))
            {
                ret.AdvancementAmount = StringUtils.StringToDecimal(dr["AdvancementAmount"].ToString());
            }
            if (!dr.IsNull("TotalNetAmount"))
            {
                ret.TotalNetAmount = StringUtils.StringToDecimal(dr["TotalNetAmount"].ToString());
            }
            if (!dr.IsNull("TotalTaxAmount"))
            {
                ret.TotalTaxAmount = StringUtils.StringToDecimal(dr["TotalTaxAmount"].ToString());
            }
            if (!dr.IsNull("EntityAddressId"))
            {
                ret.EntityAddressId = Convert.ToInt32(dr["EntityAddressId"].ToString());
            }
            if (!dr.IsNull("EntityCountry"))
            {
                ret.EntityCountry = dr["EntityCountry"].ToString();
            }
            if (!dr.IsNull("ExtraDocReference"))
            {
                ret.ExtraDocReference = dr["ExtraDocReference"].ToString();
            }
            if (!dr.IsNull("CashierFlow"))
            {
                ret.CashierFlow = Convert.ToInt32(dr["CashierFlow"].ToString());
            }
            if (!dr.IsNull("DocumentKeyId"))
            {
                ret.DocumentKeyId = dr["DocumentKeyId"].ToString();
            }
            if (!dr.IsNull("InvoiceType"))
            {
                ret.InvoiceType = dr["InvoiceType"].ToString();
            }
            // A null TaxRegionId falls back to 1. This is the only numeric column here, besides
            // NumberCopies, that receives an explicit fallback.
            if (!dr.IsNull("TaxRegionId"))
            {
                ret.TaxRegionId = Convert.ToInt32(dr["TaxRegionId"].ToString());
            }
            else
                ret.TaxRegionId =1;
            if(!dr.IsNull("CheckingAccountFlow"))
            {
                ret.CheckingAccountFlow = Convert.ToInt32(dr["CheckingAccountFlow"].ToString());
            }
            // The ATCUD column is stored in DocumentSeriesId, a property with a different name.
            if(!dr.IsNull("ATCUD"))
            {
                ret.DocumentSeriesId = dr["ATCUD"].ToString();
            }
            return ret;
        }

        /// <summary>
        /// Gets the headers of the inventory counts that were not yet referenced by another document.
        /// </summary>
        public List<DocumentHeaderBE> GetInventoryCountHeaders()
        {
            // The query selects count documents: their type's StockFlow must equal
            // StockFlow.Counting, with the enum's integer value written into the SQL text. The
            // LEFT JOIN to DocumentsReferences combined with "OriginDocumentGuid is null" keeps
            // only headers that are not the origin of any reference. The type-table condition in
            // WHERE drops rows that have no type match. Results are newest OsDate first.
            string sqlDocs = "select " +
                                "DH.* " +
                            "from " +
                                "DocumentsHeaders as DH " +
                                    "left join " +
                                "DocumentsReferences as DR ON DH.guid = DR.OriginDocumentGuid " +
                                    "left join " +
                                "xconfigdocumentstypes ON DH.DocumentTypeId = xconfigdocumentstypes.id " +
                            "where " +
                                "DR.OriginDocumentGuid is null and xconfigdocumentstypes.StockFlow = " + ((int)StockFlow.Counting).ToString() + " Order By dh.OsDate Desc;";
            
            List<DocumentHeaderBE> docList = new List<DocumentHeaderBE>();

            try
            {
                // The query selects DH.*, so every column GetHeaderFromDataRow reads is present.
                DataTable dataToLoad = _currentDb.GetDataTable(sqlDocs);

                // A null table gives an empty list rather than an error.
                if (dataToLoad != null)
                {
                    for (int i = 0; i < dataToLoad.Rows.Count; i++)
                    {
                        DocumentHeaderBE docBuilded = GetHeaderFromDataRow(dataToLoad.Rows[i]);
                        docList.Add(docBuilded);
                    }
                }

                return docList;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                // Unlike most methods in this class, this one logs and then rethrows, so callers
                // see the exception; GetOpenInventoryCounts catches it in its outer handler.
                throw ex;
            }
        }

        /// <summary>
        /// Gets the open inventory count documents from the database.
        /// </summary>
        public List<T> GetOpenInventoryCounts<T>() where T : ItemTransactionDocument, new()
        {
            List<T> retList = new List<T>();

            try
            {
                // An exception from the header query is rethrown by GetInventoryCountHeaders and
                // reaches the outer catch, which returns null.
                foreach (DocumentHeaderBE dh in GetInventoryCountHeaders())
                {
                    T docBuilded = new T();
                    try
                    {
                        // Count documents are built from their headers only, with null lines.
                        docBuilded = BuildFromOldEntities<T>(dh, null, false, false);
                    }
                    catch (Exception ex)
                    {
                        Log.Write(ex);
                        // One failed build returns null for the whole list.
                        return null;
                    }
                    retList.Add(docBuilded);
                }

                return retList;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return null;
            }
        }        
        
        /// <summary>
        /// Gets the headers of the unconverted documents that fit the criteria given
        /// </summary>
        /// <param name="criteria"></param>
        /// <returns></returns>
        public  List<DocumentHeaderBE> GetUnconvertedHeaders(DocumentSelectionCriteria criteria)
        {
            try
            {
                DocumentHeaderProvider DBHeader = new DocumentHeaderProvider(_currentDb);
                // The criteria are turned into an SQL condition string, which the
                // unconverted-header query applies.
                string condition = DBHeader.GetConditions(criteria);

                // The second argument is always true here, while GetUnconvertedDocuments lets the
                // caller choose ExcludePaid.
                return GetUnconvertedDocumentHeaders(condition, true);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                // Failures while building the condition or running the query return null.
                return null;
            }
        }

        /// <summary>
        /// Gets all the sale documents with given type (T) where T is inherited type of SalesDocument that where not transformed into
        /// other sales documents.
        /// </summary>
        /// <param name="criteria"></param>
        /// <param name="ExcludePaid"></param>
        /// <returns></returns>
        public  List<T> GetUnconvertedDocuments<T>(DocumentSelectionCriteria criteria, bool ExcludePaid) where T : ItemTransactionDocument, new()
        {
            DocumentHeaderProvider DBHeader = new DocumentHeaderProvider(_currentDb);
            // Builds the same condition string as GetUnconvertedHeaders, but without a try block,
            // so any exception propagates to the caller.
            string condition = DBHeader.GetConditions(criteria);

            // ExcludePaid is passed straight through to the header query.
            List<DocumentHeaderBE> HeadersToConvert = GetUnconvertedDocumentHeaders(condition, ExcludePaid);
            List<T> retList = new List<T>();

            for (int i = 0; i < HeadersToConvert.Count; i++)
            {
                // Each document is built from its header only, with null lines; use
                // GetUnconvertedDocument to get the unconverted lines as well.
                T docBuilded = BuildFromOldEntities<T>(HeadersToConvert[i], null, false, false);

                retList.Add(docBuilded);
            }

            return retList;
        }
      
        /// <summary>
        /// Gets an unconverted document with its unconverted lines.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="header"></param>
        /// <param name="criteria"></param>
        /// <returns></returns>
        public  T GetUnconvertedDocument<T>(DocumentHeaderBE header, DocumentSelectionCriteria criteria) where T : ItemTransactionDocument, new()
        {
            T doc = new T();
            try
            {
                // When the header has a database Id, the criteria are narrowed to exactly this
                // document: its type, series, and a number range from Number to Number. This
                // changes the caller's criteria object. When Id is 0, the criteria are used as
                // passed.
                if (header.Id != 0)
                {
                    criteria.TypeId = header.DocumentTypeId;
                    criteria.SeriesId = header.SerieId;
                    criteria.InitialNumber = header.Number;
                    criteria.FinalNumber = header.Number;
                }
                 
                DocumentHeaderProvider DBHeader = new DocumentHeaderProvider(_currentDb);
                string condition = DBHeader.GetConditions(criteria);

                // Only the lines that match the condition and are still unconverted are loaded, so
                // the built document can hold fewer lines than the original.
                List<DocumentBodyBE> lines = GetUnconvertedLines(condition);
                // The header and its unconverted lines are built together, with the third flag set
                // to true.
                doc = BuildFromOldEntities<T>(header, lines, true, false);

                //load the origin reference
                var references = new DocumentsRelationsProvider(_currentDb).GetAllForDocument(header.Number, header.SerieId, header.DocumentTypeId);
                // Only the first relation returned is used as the origin reference; any further
                // relations are ignored.
                if (references.Count > 0)
                {
                    doc.OriginReference.Type = references[0].RelatedDocumentTypeId;
                    doc.OriginReference.Series = references[0].RelatedSerieId;
                    doc.OriginReference.Number = references[0].RelatedNumber; 
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                // Returns null, the default for a reference-type T, if loading the lines,
                // building, or reading relations fails.
                return default(T);
            }
            return doc;
        }

        /// <summary>
        /// Finds an unconverted document by its Guid and loads it with its unconverted lines. An
        /// empty Guid returns null without querying. The Guid is written into the WHERE text in its
        /// standard hyphenated form and passed to the header query with the second argument true. A
        /// result is built only when exactly one header matches; zero or several matches return
        /// null. The header is passed with fresh criteria, so a header with a non-zero Id is
        /// matched by its own type, series and number. Exceptions are logged, and null is returned.
        /// </summary>
        public  T GetUnconvertedDocument<T>(Guid guid) where T : ItemTransactionDocument, new()
        {
            if (Guid.Empty.Equals(guid))
                return default(T);
            try
            {
                string condition = " where Guid='";
                condition = condition + guid + "' ";
                List<DocumentHeaderBE> result=GetUnconvertedDocumentHeaders(condition, true);

                // A null result, no match, or more than one match all fall through to the default
                // return.
                if (result != null && result.Count == 1)
                    return GetUnconvertedDocument<T>(result[0], new DocumentSelectionCriteria());

            }
            catch (Exception ex)
            {
                // The error is logged and swallowed, and control reaches the default return below.
                Log.Write(ex);                
            }
            return default(T);
        }
      
        /// <summary>
        /// Gets all the unconverted document lines that fit the criteria given
        /// </summary>
        /// <param name="criteria"></param>
        /// <returns></returns>
        public  List<DocumentBodyBE> GetUnconvertedDetails(DocumentSelectionCriteria criteria)
        {           
            DocumentHeaderProvider DBHeader = new DocumentHeaderProvider(_currentDb);
            // The condition is built from the criteria in the same way as in the other unconverted
            // queries, but only lines are returned, without their headers.
            string condition = DBHeader.GetConditions(criteria);
            // There is no catch here, so failures from the condition builder or the line query
            // reach the caller.
            return GetUnconvertedLines(condition);
        }
    }
}
