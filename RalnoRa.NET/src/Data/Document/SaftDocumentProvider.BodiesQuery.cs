/*
 * Reads the line items of documents closed within a date range for chosen series and document
 * natures, returning one DocumentBodyBE per line with its origin-document references attached.
 * GetDocumentsBodys first builds numbered placeholder lists for the natures and certification
 * numbers. On MySQL it then raises the session's GROUP_CONCAT length limit before running one
 * large query. That query unions three body tables, joins lookup data, and folds every origin
 * reference of a line into comma-separated strings. The reader loop maps each column onto the
 * entity and splits those strings back into OrderReference objects, while any failure is logged
 * and reported as a null result rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Entities.CommonStructures;
using RalnoRa.Utils;

namespace RalnoRa.Data.Document
{
    public partial class SaftDocumentProvider
    {

        /// <summary>
        /// Returns the matching lines ordered by Id: an empty list when the reader comes back null
        /// or has no rows, and null when any step throws, so callers must read null as failure and
        /// an empty list as no data. Dates are compared on their date part only, so both bounds are
        /// inclusive whole days; a start and end on the same day return every line closed that day
        /// at any time. Each item of natures and certificationNumbers becomes one bound parameter.
        /// </summary>
        private List<DocumentBodyBE> GetDocumentsBodys(DateTime startDate, DateTime endDate, List<string> natures,
            List<string> certificationNumbers)
        {
            // Declared outside the try so the catch block can close a reader that was opened
            // before the failure.
            DbDataReader reader = null;
            // Kept outside the loop and the try so the catch block can log which line was being
            // built, or was last built, when the exception occurred.
            DocumentBodyBE be = null;
            // Builds the IN list for invoiceType as numbered placeholders whose indexes match the
            // parameters added later; natures ["A","B"] yield "@Nature0,@Nature1". An empty list
            // yields the literal '' so the SQL stays valid, and then only rows whose invoiceType
            // equals the empty string pass.
            var natureNames = natures.Count == 0
                ? "''"
                : string.Join(",", natures.Select((nature, index) => "@Nature" + index));
            string certificationNumbersStr;
            // A single number is compared with equality; two or more become an IN list, so three
            // numbers give "IN (@Certification0,@Certification1,@Certification2)". Both fragments
            // start with "and" because they are spliced into each WHERE clause right after the
            // source billing test.
            if (certificationNumbers.Count == 1)
            {
                certificationNumbersStr = "and xconfigdocumentsseries.CertificationNumber = @Certification0";
            }
            else
            {
                certificationNumbersStr =
                    $"and xconfigdocumentsseries.CertificationNumber IN ({string.Join(",", certificationNumbers.Select((number, index) => "@Certification" + index))})";
            }

            // The query relies on GROUP_CONCAT to return every origin reference of a line as one
            // string. MySQL truncates that result at its session limit, which could cut a
            // reference list mid-value and corrupt the later split on commas. The limit is
            // therefore raised for this session before the query runs.
            if (_currentDb.DbType == (int)IniFile.DatabaseType.MySQL)
            {
                try
                {
                    // Runs as a separate command. If it fails, the error is only logged and the
                    // query still runs with whatever limit is already in effect.
                    _currentDb.ExecuteCommand("SET SESSION group_concat_max_len = 1000000;");
                }
                catch (Exception e)
                {
                    Log.Write(e);
                }
            }

            // Any exception from building parameters, running the query or mapping a row ends up
            // in the catch below, which turns it into a null result.
            try
            {
                // The derived table DocView unions documentsbodys, documentsbodyssub and
                // docbodyscanceled with identical columns and filters, forcing Deleted to 1 for
                // every canceled row. Each branch keeps lines closed in the range whose series
                // source billing differs from @SourceBilling, whose series certification number
                // matches and whose invoiceType is in the nature list. Because the WHERE tests
                // xconfigdocumentsseries columns, lines with no matching series row are dropped
                // despite the LEFT JOIN. Missing units default to 'UNI', missing tax types to
                // 'IVA', and a missing catalogue item falls back to the line's own description.
                var sql =
                $@" Select
                         DocView.Guid as Guid, 
                         DocView.DocumentGuid as DocumentGuid, 
                         DocView.Id as Id, 
                         DocView.Session as Session, 
                         DocView.Shift as Shift, 
                         DocView.Terminal as Terminal, 
                         DocView.NumDocCX as NumDocCX, 
                         DocView.SaleZoneAreaObjectId as SaleZoneAreaObjectId, 
                         DocView.SerieId as SerieId, 
                         DocView.Number as Number, 
                         DocView.OrderNumber as OrderNumber, 
                         DocView.SessionDate as SessionDate, 
                         DocView.CreationUserId as CreationUserId, 
                         DocView.CreationDate AS CreationDate, 
                         DocView.CloseUserId AS CloseUserId, 
                         DocView.CloseDate AS CloseDate, 
                         DocView.SortNumber AS SortNumber, 
                         DocView.SortLevel AS SortLevel, 
                         DocView.EntityKeyId AS EntityKeyId, 
                         DocView.ItemKeyId AS ItemKeyId, 
                         DocView.ItemGroupId AS ItemGroupId, 
                         DocView.ItemDescription AS ItemDescription, 
                         DocView.ItemType AS ItemType, 
                         DocView.Quantity AS Quantity, 
                         DocView.RetailPrice AS RetailPrice, 
                         DocView.TaxId AS TaxId, 
                         DocView.TaxValue AS TaxValue, 
                         DocView.Discount AS Discount, 
                         DocView.DiscountValue AS DiscountValue, 
                         DocView.TotalIncome AS TotalIncome, 
                         DocView.TotalTaxes AS TotalTaxes, 
                         DocView.TotalDiscounts AS TotalDiscounts, 
                         DocView.HeaderDiscountAmount AS HeaderDiscountAmount, 
                         DocView.Total AS Total, 
                         DocView.PaymentType AS PaymentType, 
                         DocView.Deleted AS Deleted, 
                         DocView.DeletedDate AS DeletedDate, 
                         DocView.Bar AS Bar, 
                         DocView.DocumentTypeId AS DocumentTypeId, 
                         DocView.IdShop AS IdShop, 
                         DocView.ReasonsCancellation AS ReasonsCancellation, 
                         DocView.Observation AS Observation, 
                         DocView.IsOffer AS IsOffer, 
                         DocView.SortKey AS SortKey, 
                         DocView.HoldingTaxValue AS HoldingTaxValue, 
                         DocView.TotalHoldingTaxes AS TotalHoldingTaxes, 
                         DocView.CurrencyId AS CurrencyId, 
                         DocView.CurrencyRate AS CurrencyRate, 
                         UnitOfMeasure, 
                         TaxCode, 
                         TaxType, 
                         DocView.NetPrice AS NetPrice, 
                         DocView.OriginWarehouse AS OriginWarehouse, 
                         DocView.DestinationWarehouse AS DestinationWarehouse, 
                         DocView.TotalNetAmount AS TotalNetAmount, 
                         DocView.TotalTaxAmount AS TotalTaxAmount, 
                         DocView.TotalAmount AS TotalAmount, 
                         DocView.TaxPointDate AS TaxPointDate, 
                         DocView.ProductDescription as ProductDescription, 
                         GROUP_CONCAT(OriginDB.CloseDate) AS OrderDate, 
                         GROUP_CONCAT(OriginDH.DocReference) AS OriginDocReference, 
                         GROUP_CONCAT({(_currentDb.DbType == (int)IniFile.DatabaseType.MySQL
                            ? "concat(OriginDH.DocumentKeyId, ' ', OriginDH.SerieId, '/', OriginDH.Number)"
                            : "OriginDH.DocumentKeyId || ' ' || OriginDH.SerieId || '/' || OriginDH.Number")}) as OriginXDReference 
                     from 
                         (select  
                            DB.Id as Id, 
                            DB.Session as Session, 
                            DB.Shift as Shift, 
                            DB.Terminal as Terminal, 
                            DB.NumDocCX as NumDocCX, 
                            DB.SaleZoneAreaObjectId as SaleZoneAreaObjectId, 
                            DB.SerieId as SerieId, 
                            DB.Number as Number, 
                            DB.OrderNumber as OrderNumber, 
                            DB.SessionDate as SessionDate, 
                            DB.CreationUserId as CreationUserId, 
                            DB.CreationDate AS CreationDate, 
                            DB.CloseUserId AS CloseUserId, 
                            DB.CloseDate AS CloseDate, 
                            DB.SortNumber AS SortNumber, 
                            DB.SortLevel AS SortLevel, 
                            DB.EntityKeyId AS EntityKeyId, 
                            DB.ItemKeyId AS ItemKeyId, 
                            DB.ItemGroupId AS ItemGroupId, 
                            DB.ItemDescription AS ItemDescription, 
                            DB.ItemType AS ItemType, 
                            DB.Quantity AS Quantity, 
                            DB.RetailPrice AS RetailPrice, 
                            DB.TaxId AS TaxId, 
                            DB.TaxValue AS TaxValue, 
                            DB.Discount AS Discount, 
                            DB.DiscountValue AS DiscountValue, 
                            DB.TotalIncome AS TotalIncome, 
                            DB.TotalTaxes AS TotalTaxes, 
                            DB.TotalDiscounts AS TotalDiscounts, 
                            DB.HeaderDiscountAmount AS HeaderDiscountAmount, 
                            DB.Total AS Total, 
                            DB.PaymentType AS PaymentType, 
                            DB.Deleted AS Deleted, 
                            DB.DeletedDate AS DeletedDate, 
                            DB.Bar AS Bar, 
                            DB.DocumentTypeId AS DocumentTypeId, 
                            DB.IdShop AS IdShop, 
                            DB.ReasonsCancellation AS ReasonsCancellation, 
                            DB.Observation AS Observation, 
                            DB.IsOffer AS IsOffer, 
                            DB.SortKey AS SortKey, 
                            DB.HoldingTaxValue AS HoldingTaxValue, 
                            DB.TotalHoldingTaxes AS TotalHoldingTaxes, 
                            DB.CurrencyId AS CurrencyId, 
                            DB.CurrencyRate AS CurrencyRate, 
                            ifnull(XconfigItemsUnits.Description, 'UNI') as UnitOfMeasure, 
                            XConfigTaxes.TaxCode as TaxCode, 
                            ifnull(XConfigTaxes.TaxType, 'IVA') as TaxType, 
                            DB.NetPrice AS NetPrice, 
                            DB.OriginWarehouse AS OriginWarehouse, 
                            DB.DestinationWarehouse AS DestinationWarehouse, 
                            DB.TotalNetAmount AS TotalNetAmount, 
                            DB.TotalTaxAmount AS TotalTaxAmount, 
                            DB.TotalAmount AS TotalAmount, 
                            DB.TaxPointDate AS TaxPointDate, 
                            ifnull(Items.Description, DB.ItemDescription) as ProductDescription, 
                     	    DB.Guid as Guid, 
                     		DB.DocumentGuid as DocumentGuid 
                         from 
                             documentsbodys as DB 
                         lEFT JOIN xconfigdocumentstypes ON DB.DocumentTypeId = xconfigdocumentstypes.Id 
                         lEFT JOIN xconfigdocumentsseries ON DB.SerieId = xconfigdocumentsseries.Id 
                         left join Items ON db.ItemKeyId = Items.KeyId 
                         left join XconfigItemsUnits ON Items.UnitOfSale = XconfigItemsUnits.Id 
                         left join XConfigTaxes ON DB.TaxId = XConfigTaxes.Id 
                         WHERE 
                                date(DB.CloseDate) >= date(@StartDate)
                                AND date(DB.CloseDate) <= date(@EndDate)
                                and xconfigdocumentsseries.sourcebilling <> @SourceBilling
                                {certificationNumbersStr}
                                and invoiceType IN ({natureNames}) union all select  
                             DM.Id as Id, 
                                 DM.Session as Session, 
                                 DM.Shift as Shift, 
                                 DM.Terminal as Terminal, 
                                 DM.NumDocCX as NumDocCX, 
                                 DM.SaleZoneAreaObjectId as SaleZoneAreaObjectId, 
                                 DM.SerieId as SerieId, 
                                 DM.Number as Number, 
                                 DM.OrderNumber as OrderNumber, 
                                 DM.SessionDate as SessionDate, 
                                 DM.CreationUserId as CreationUserId, 
                                 DM.CreationDate AS CreationDate, 
                                 DM.CloseUserId AS CloseUserId, 
                                 DM.CloseDate AS CloseDate, 
                                 DM.SortNumber AS SortNumber, 
                                 DM.SortLevel AS SortLevel, 
                                 DM.EntityKeyId AS EntityKeyId, 
                                 DM.ItemKeyId AS ItemKeyId, 
                                 DM.ItemGroupId AS ItemGroupId, 
                                 DM.ItemDescription AS ItemDescription, 
                                 DM.ItemType AS ItemType, 
                                 DM.Quantity AS Quantity, 
                                 DM.RetailPrice AS RetailPrice, 
                                 DM.TaxId AS TaxId, 
                                 DM.TaxValue AS TaxValue, 
                                 DM.Discount AS Discount, 
                                 DM.DiscountValue AS DiscountValue, 
                                 DM.TotalIncome AS TotalIncome, 
                                 DM.TotalTaxes AS TotalTaxes, 
                                 DM.TotalDiscounts AS TotalDiscounts, 
                                 DM.HeaderDiscountAmount AS HeaderDiscountAmount, 
                                 DM.Total AS Total, 
                                 DM.PaymentType AS PaymentType, 
                                 DM.Deleted AS Deleted, 
                                 DM.DeletedDate AS DeletedDate, 
                                 DM.Bar AS Bar, 
                                 DM.DocumentTypeId AS DocumentTypeId, 
                                 DM.IdShop AS IdShop, 
                                 DM.ReasonsCancellation AS ReasonsCancellation, 
                                 DM.Observation AS Observation, 
                                 DM.IsOffer AS IsOffer, 
                                 DM.SortKey AS SortKey, 
                                 DM.HoldingTaxValue AS HoldingTaxValue, 
                                 DM.TotalHoldingTaxes AS TotalHoldingTaxes, 
                                 DM.CurrencyId AS CurrencyId, 
                                 DM.CurrencyRate AS CurrencyRate, 
                                 ifnull(XconfigItemsUnits.Description, 'UNI') as UnitOfMeasure, 
                                 XConfigTaxes.TaxCode as TaxCode, 
                                 ifnull(XConfigTaxes.TaxType, 'IVA') as TaxType, 
                                 DM.NetPrice AS NetPrice, 
                                 DM.OriginWarehouse AS OriginWarehouse, 
                                 DM.DestinationWarehouse AS DestinationWarehouse, 
                                 DM.TotalNetAmount AS TotalNetAmount, 
                                 DM.TotalTaxAmount AS TotalTaxAmount, 
                                 DM.TotalAmount AS TotalAmount, 
                                 DM.TaxPointDate AS TaxPointDate, 
                                 ifnull(Items.Description, DM.ItemDescription) as ProductDescription, 
                                 DM.Guid as Guid, 
                                 DM.DocumentGuid as DocumentGuid 
                         from 
                             documentsbodyssub as DM 
                         lEFT JOIN xconfigdocumentstypes ON DM.DocumentTypeId = xconfigdocumentstypes.Id 
                         lEFT JOIN xconfigdocumentsseries ON DM.SerieId = xconfigdocumentsseries.Id 
                         left join Items ON DM.ItemKeyId = Items.KeyId 
                         left join XconfigItemsUnits ON Items.UnitOfSale = XconfigItemsUnits.Id 
                         left join XConfigTaxes ON DM.TaxId = XConfigTaxes.Id 
                         WHERE 
                             date(DM.CloseDate) >= date(@StartDate)
                                AND date(DM.CloseDate) <= date(@EndDate)
                                and xconfigdocumentsseries.sourcebilling <> @SourceBilling
                                {certificationNumbersStr}
                                and invoiceType IN ({natureNames}) union all select  
                             DC.Id as Id, 
                                 DC.Session as Session, 
                                 DC.Shift as Shift, 
                                 DC.Terminal as Terminal, 
                                 DC.NumDocCX as NumDocCX, 
                                 DC.SaleZoneAreaObjectId as SaleZoneAreaObjectId, 
                                 DC.SerieId as SerieId, 
                                 DC.Number as Number, 
                                 DC.OrderNumber as OrderNumber, 
                                 DC.SessionDate as SessionDate, 
                                 DC.CreationUserId as CreationUserId, 
                                 DC.CreationDate AS CreationDate, 
                                 DC.CloseUserId AS CloseUserId, 
                                 DC.CloseDate AS CloseDate, 
                                 DC.SortNumber AS SortNumber, 
                                 DC.SortLevel AS SortLevel, 
                                 DC.EntityKeyId AS EntityKeyId, 
                                 DC.ItemKeyId AS ItemKeyId, 
                                 DC.ItemGroupId AS ItemGroupId, 
                                 DC.ItemDescription AS ItemDescription, 
                                 DC.ItemType AS ItemType, 
                                 DC.Quantity AS Quantity, 
                                 DC.RetailPrice AS RetailPrice, 
                                 DC.TaxId AS TaxId, 
                                 DC.TaxValue AS TaxValue, 
                                 DC.Discount AS Discount, 
                                 DC.DiscountValue AS DiscountValue, 
                                 DC.TotalIncome AS TotalIncome, 
                                 DC.TotalTaxes AS TotalTaxes, 
                                 DC.TotalDiscounts AS TotalDiscounts, 
                                 DC.HeaderDiscountAmount AS HeaderDiscountAmount, 
                                 DC.Total AS Total, 
                                 DC.PaymentType AS PaymentType, 
                                 1 AS Deleted, 
                                 DC.DeletedDate AS DeletedDate, 
                                 DC.Bar AS Bar, 
                                 DC.DocumentTypeId AS DocumentTypeId, 
                                 DC.IdShop AS IdShop, 
                                 DC.ReasonsCancellation AS ReasonsCancellation, 
                                 DC.Observation AS Observation, 
                                 DC.IsOffer AS IsOffer, 
                                 DC.SortKey AS SortKey, 
                                 DC.HoldingTaxValue AS HoldingTaxValue, 
                                 DC.TotalHoldingTaxes AS TotalHoldingTaxes, 
                                 DC.CurrencyId AS CurrencyId, 
                                 DC.CurrencyRate AS CurrencyRate, 
                                 ifnull(XconfigItemsUnits.Description, 'UNI') as UnitOfMeasure, 
                                 XConfigTaxes.TaxCode as TaxCode, 
                                 ifnull(XConfigTaxes.TaxType, 'IVA') as TaxType, 
                                 DC.NetPrice AS NetPrice, 
                                 DC.OriginWarehouse AS OriginWarehouse, 
                                 DC.DestinationWarehouse AS DestinationWarehouse, 
                                 DC.TotalNetAmount AS TotalNetAmount, 
                                 DC.TotalTaxAmount AS TotalTaxAmount, 
                                 DC.TotalAmount AS TotalAmount, 
                                 DC.TaxPointDate AS TaxPointDate, 
                                 ifnull(Items.Description, DC.ItemDescription) as ProductDescription, 
                     			DC.Guid as Guid, 
                     			DC.DocumentGuid as DocumentGuid 
                         from 
                             docbodyscanceled as DC 
                         lEFT JOIN xconfigdocumentstypes ON DC.DocumentTypeId = xconfigdocumentstypes.Id 
                         lEFT JOIN xconfigdocumentsseries ON DC.SerieId = xconfigdocumentsseries.Id 
                         left join Items ON DC.ItemKeyId = Items.KeyId 
                         left join XconfigItemsUnits ON Items.UnitOfSale = XconfigItemsUnits.Id 
                         left join XConfigTaxes ON DC.TaxId = XConfigTaxes.Id 
                         WHERE 
                             date(DC.CloseDate) >= date(@StartDate)
                                AND date(DC.CloseDate) <= date(@EndDate)
                                and xconfigdocumentsseries.sourcebilling <> @SourceBilling
                                {certificationNumbersStr}
                                and invoiceType IN ({natureNames}) ) as DocView 
                             left join 
                         DocumentsReferences as DR ON DR.DestinationBodyGuid = DocView.Guid and (DR.RelationType = {(int)DocumentRelationType.ReferenceOrigin} or DR.RelationType = {(int)DocumentRelationType.Conversion})
                       LEFT JOIN 
                       ( 
                    	  SELECT distinct Guid, DocumentTypeId,SerieId,Number,CloseDate 
                    	  FROM DocumentsBodys 
                    	  LEFT JOIN 
                    	  documentsreferences ON documentsbodys.Guid = documentsreferences.OriginBodyGuid 
                    	  WHERE documentsreferences.OriginBodyGuid IS NOT NULL group by Guid
                       ) AS OriginDB ON DR.OriginBodyGuid = OriginDB.Guid 
                       LEFT JOIN 
                       ( 
                    	 SELECT distinct Guid, DocumentTypeId,SerieId,Number,CloseDate,DocumentKeyId,DocReference 
                    	 FROM DocumentsHeaders 
                    	 LEFT JOIN 
                    	 documentsreferences ON DocumentsHeaders.Guid = documentsreferences.OriginDocumentGuid 
                    	 WHERE documentsreferences.OriginDocumentGuid IS NOT NULL group by Guid
                       ) AS OriginDH ON OriginDH.Guid = DR.OriginDocumentGuid 
                         WHERE DocView.ItemType <> 12 and DocView.ItemType <> 13 and DocView.TaxId <> 0 group by DocView.DocumentGuid, DocView.Guid order by DocView.Id;";

                var result = new List<DocumentBodyBE>();
                // @SourceBilling carries DocumentSourceBilling.Global as an int, so every union
                // branch leaves out series with that billing source. The two dates are passed
                // whole; the SQL date() calls strip the time part.
                var parameters = new List<DbParameter>
                {
                    _currentDb.CreateParameter("@StartDate", startDate),
                    _currentDb.CreateParameter("@EndDate", endDate), _currentDb.CreateParameter("@SourceBilling", (int)DocumentSourceBilling.Global)
                };
                // Adds @Nature0 to @NatureN-1 with the same Select index used to build
                // natureNames, so each placeholder binds to the nature at the same position. An
                // empty natures list adds nothing, which matches the '' literal.
                parameters.AddRange(natures.Select((nature, index) => _currentDb.CreateParameter("@Nature" + index, nature)));
                // Same scheme for certification numbers; with a single number only @Certification0
                // is created, which matches the equality form of the filter.
                parameters.AddRange(certificationNumbers.Select((number, index) => _currentDb.CreateParameter("@Certification" + index, number)));
                // After the union, each line is left-joined to DocumentsReferences rows that name
                // it as destination with relation type ReferenceOrigin or Conversion. It is then
                // joined to the origin body (OriginDB) and the origin header (OriginDH) those rows
                // point at. Grouping by DocumentGuid and Guid folds a line with several references
                // back into one row, joining origin close dates, header DocReference values and
                // "KeyId Serie/Number" strings with commas. Item types 12 and 13 and lines with
                // TaxId 0 are filtered out after the union.
                using (var reader1 = _currentDb.GetDataReader(sql, parameters.ToArray()))
                {
                    // Copies the reader to the outer variable so the catch can close it if mapping
                    // throws partway through the rows.
                    reader = reader1;
                    // A null reader is handled like an empty result and yields the empty list.
                    if (reader1 != null && reader1.HasRows)
                    {
                        // Rows arrive sorted by DocView.Id, and the list keeps that order.
                        while (reader1.Read())
                        {
                            // A new entity for each row, stored in be before any column is read so
                            // that a failure while reading a column leaves the partly filled
                            // entity for the catch to log.
                            be = new DocumentBodyBE();
                            // Each column is looked up by name and read only when it is not NULL,
                            // so a NULL leaves the entity's default value in place. Ordinals are
                            // looked up again on every row.
                            var guid = reader1.GetOrdinal("Guid");
                            // The Guid column is read as text and parsed. Text that is not a valid
                            // GUID throws and ends the whole read with a null result.
                            if (!reader1.IsDBNull(guid)) be.Guid = System.Guid.Parse(reader1.GetString(guid));

                            var id = reader1.GetOrdinal("Id");
                            if (!reader1.IsDBNull(id)) be.Id = reader1.GetInt32(id);

                            var session = reader1.GetOrdinal("Session");
                            if (!reader1.IsDBNull(session)) be.Session = reader1.GetInt32(session);

                            var shift = reader1.GetOrdinal("Shift");
                            if (!reader1.IsDBNull(shift)) be.Shift = reader1.GetInt32(shift);

                            var saleZoneAreaObjectId = reader1.GetOrdinal("SaleZoneAreaObjectId");
                            if (!reader1.IsDBNull(saleZoneAreaObjectId))
                                be.SaleZoneAreaObjectId = reader1.GetInt32(saleZoneAreaObjectId);

                            var serieId = reader1.GetOrdinal("SerieId");
                            if (!reader1.IsDBNull(serieId)) be.SerieId = reader1.GetInt32(serieId);

                            var number = reader1.GetOrdinal("Number");
                            if (!reader1.IsDBNull(number)) be.Number = reader1.GetInt32(number);

                            var DocumentTypeId = reader1.GetOrdinal("DocumentTypeId");
                            if (!reader1.IsDBNull(DocumentTypeId)) be.DocumentTypeId = reader1.GetInt32(DocumentTypeId);

                            var sessionDate = reader1.GetOrdinal("SessionDate");
                            if (!reader1.IsDBNull(sessionDate)) be.SessionDate = reader1.GetDateTime(sessionDate);

                            var CreationUserId = reader1.GetOrdinal("CreationUserId");
                            if (!reader1.IsDBNull(CreationUserId)) be.CreationUserId = reader1.GetInt32(CreationUserId);

                            var CloseUserId = reader1.GetOrdinal("CloseUserId");
                            if (!reader1.IsDBNull(CloseUserId)) be.CloseUserId = reader1.GetInt32(CloseUserId);

                            var SortNumber = reader1.GetOrdinal("SortNumber");
                            if (!reader1.IsDBNull(SortNumber)) be.SortNumber = reader1.GetInt32(SortNumber);

                            var SortLevel = reader1.GetOrdinal("SortLevel");
                            if (!reader1.IsDBNull(SortLevel)) be.SortLevel = reader1.GetInt32(SortLevel);

                            var EntityKeyId = reader1.GetOrdinal("EntityKeyId");
                            // EntityKeyId and ItemKeyId are read as strings, while most other ids
                            // are read as Int32. A column whose stored type does not suit its
                            // typed getter throws and aborts the method.
                            if (!reader1.IsDBNull(EntityKeyId)) be.EntityKeyId = reader1.GetString(EntityKeyId);

                            var ItemKeyId = reader1.GetOrdinal("ItemKeyId");
                            if (!reader1.IsDBNull(ItemKeyId)) be.ItemKeyId = reader1.GetString(ItemKeyId);

                            var ItemGroupId = reader1.GetOrdinal("ItemGroupId");
                            if (!reader1.IsDBNull(ItemGroupId)) be.ItemGroupId = reader1.GetInt32(ItemGroupId);

                            var ItemDescription = reader1.GetOrdinal("ItemDescription");
                            if (!reader1.IsDBNull(ItemDescription)) be.ItemDescription = reader1.GetString(ItemDescription);

                            var ItemType = reader1.GetOrdinal("ItemType");
                            if (!reader1.IsDBNull(ItemType)) be.ItemType = reader1.GetInt32(ItemType);

                            var Quantity = reader1.GetOrdinal("Quantity");
                            if (!reader1.IsDBNull(Quantity)) be.Quantity = reader1.GetDecimal(Quantity);

                            var RetailPrice = reader1.GetOrdinal("RetailPrice");
                            if (!reader1.IsDBNull(RetailPrice)) be.RetailPrice = reader1.GetDecimal(RetailPrice);

                            var TaxId = reader1.GetOrdinal("TaxId");
                            if (!reader1.IsDBNull(TaxId)) be.TaxId = reader1.GetInt32(TaxId);

                            var TaxValue = reader1.GetOrdinal("TaxValue");
                            if (!reader1.IsDBNull(TaxValue)) be.TaxValue = reader1.GetDecimal(TaxValue);

                            var Discount = reader1.GetOrdinal("Discount");
                            // Discount is read as text, while DiscountValue is read as a decimal.
                            if (!reader1.IsDBNull(Discount)) be.Discount = reader1.GetString(Discount);

                            var DiscountValue = reader1.GetOrdinal("DiscountValue");
                            if (!reader1.IsDBNull(DiscountValue)) be.DiscountValue = reader1.GetDecimal(DiscountValue);

                            var TotalIncome = reader1.GetOrdinal("TotalIncome");
                            if (!reader1.IsDBNull(TotalIncome)) be.TotalIncome = reader1.GetDecimal(TotalIncome);

                            var TotalTaxes = reader1.GetOrdinal("TotalTaxes");
                            if (!reader1.IsDBNull(TotalTaxes)) be.TotalTaxes = reader1.GetDecimal(TotalTaxes);

                            var TotalDiscounts = reader1.GetOrdinal("TotalDiscounts");
                            if (!reader1.IsDBNull(TotalDiscounts)) be.TotalDiscounts = reader1.GetDecimal(TotalDiscounts);

                            var HeaderDiscountAmount = reader1.GetOrdinal("HeaderDiscountAmount");
                            if (!reader1.IsDBNull(HeaderDiscountAmount)) be.HeaderDiscountAmount = reader1.GetDecimal(HeaderDiscountAmount);

                            var Total = reader1.GetOrdinal("Total");
                            if (!reader1.IsDBNull(Total)) be.Total = reader1.GetDecimal(Total);

                            var PaymentType = reader1.GetOrdinal("PaymentType");
                            if (!reader1.IsDBNull(PaymentType)) be.PaymentType = reader1.GetInt32(PaymentType);

                            var Deleted = reader1.GetOrdinal("Deleted");
                            // Deleted is converted by DbUtil.GetBoolean from the raw object value,
                            // with the engine type passed in, instead of a typed getter. Rows from
                            // docbodyscanceled always arrive here as 1.
                            if (!reader1.IsDBNull(Deleted)) be.Deleted = DbUtil.GetBoolean(_currentDb.DbType, reader1.GetValue(Deleted));

                            var OrderNumber = reader1.GetOrdinal("OrderNumber");
                            if (!reader1.IsDBNull(OrderNumber)) be.OrderNumber = reader1.GetInt32(OrderNumber);

                            var CreationDate = reader1.GetOrdinal("CreationDate");
                            if (!reader1.IsDBNull(CreationDate)) be.CreationDate = reader1.GetDateTime(CreationDate);

                            var CloseDate = reader1.GetOrdinal("CloseDate");
                            // The query column CloseDate is stored on the entity as ClosedDate.
                            if (!reader1.IsDBNull(CloseDate)) be.ClosedDate = reader1.GetDateTime(CloseDate);

                            var DeletedDate = reader1.GetOrdinal("DeletedDate");
                            if (!reader1.IsDBNull(DeletedDate)) be.DeletedDate = reader1.GetDateTime(DeletedDate);

                            var Terminal = reader1.GetOrdinal("Terminal");
                            if (!reader1.IsDBNull(Terminal)) be.Terminal = reader1.GetInt32(Terminal);

                            var NumDocCX = reader1.GetOrdinal("NumDocCX");
                            if (!reader1.IsDBNull(NumDocCX)) be.NumDocCX = reader1.GetInt32(NumDocCX);

                            var IdShop = reader1.GetOrdinal("IdShop");
                            if (!reader1.IsDBNull(IdShop)) be.IdShop = reader1.GetInt32(IdShop);
                            
                            var HoldingTaxValue = reader1.GetOrdinal("HoldingTaxValue");
                            if (!reader1.IsDBNull(HoldingTaxValue)) be.HoldingTaxValue = reader1.GetDecimal(HoldingTaxValue);
                            
                            var TotalHoldingTaxes = reader1.GetOrdinal("TotalHoldingTaxes");
                            if (!reader1.IsDBNull(TotalHoldingTaxes)) be.TotalHoldingTaxes = reader1.GetDecimal(TotalHoldingTaxes);
                            
                            var CurrencyId = reader1.GetOrdinal("CurrencyId");
                            if (!reader1.IsDBNull(CurrencyId)) be.CurrencyId = reader1.GetInt32(CurrencyId);
                            
                            var CurrencyRate = reader1.GetOrdinal("CurrencyRate");
                            if (!reader1.IsDBNull(CurrencyRate)) be.CurrencyRate = reader1.GetDecimal(CurrencyRate);
                            
                            var UnitOfMeasure = reader1.GetOrdinal("UnitOfMeasure");
                            if (!reader1.IsDBNull(UnitOfMeasure)) be.UnitOfMeasure = reader1.GetString(UnitOfMeasure);
                            
                            var TaxCode = reader1.GetOrdinal("TaxCode");
                            if (!reader1.IsDBNull(TaxCode)) be.TaxCode = reader1.GetString(TaxCode);

                            var TaxType = reader1.GetOrdinal("TaxType");
                            if (!reader1.IsDBNull(TaxType)) be.TaxType = reader1.GetString(TaxType);

                            var NetPrice = reader1.GetOrdinal("NetPrice");
                            if (!reader1.IsDBNull(NetPrice)) be.NetPrice = reader1.GetDecimal(NetPrice);

                            var OriginWarehouse = reader1.GetOrdinal("OriginWarehouse");
                            if (!reader1.IsDBNull(OriginWarehouse)) be.OriginWarehouse = reader1.GetInt32(OriginWarehouse);

                            var DestinationWarehouse = reader1.GetOrdinal("DestinationWarehouse");
                            if (!reader1.IsDBNull(DestinationWarehouse)) be.DestinationWarehouse = reader1.GetInt32(DestinationWarehouse);

                            var TotalNetAmount = reader1.GetOrdinal("TotalNetAmount");
                            if (!reader1.IsDBNull(TotalNetAmount)) be.TotalNetAmount = reader1.GetDecimal(TotalNetAmount);

                            var TotalTaxAmount = reader1.GetOrdinal("TotalTaxAmount");
                            if (!reader1.IsDBNull(TotalTaxAmount)) be.TotalTaxAmount = reader1.GetDecimal(TotalTaxAmount);

                            var TotalAmount = reader1.GetOrdinal("TotalAmount");
                            if (!reader1.IsDBNull(TotalAmount)) be.TotalAmount = reader1.GetDecimal(TotalAmount);

                            var TaxPointDate = reader1.GetOrdinal("TaxPointDate");
                            // A NULL tax point date is replaced by 1 January 1900 instead of being
                            // left at the default, unlike the other columns in this loop.
                            if (!reader1.IsDBNull(TaxPointDate)) be.TaxPointDate = reader1.GetDateTime(TaxPointDate);
                            else be.TaxPointDate = new DateTime(1900, 01, 01);

                            var ProductDescription = reader1.GetOrdinal("ProductDescription");
                            // Read through the indexer and ToString rather than GetString, so a
                            // non-string value in this column is still turned into text.
                            if (!reader1.IsDBNull(ProductDescription)) be.ProductDescription = reader1["ProductDescription"].ToString();

                            // All three of these are comma-joined GROUP_CONCAT results, and each
                            // is NULL when the line has no matching reference row.
                            var OriginDocReference = reader1.GetOrdinal("OriginDocReference");
                            var OriginXDReference = reader1.GetOrdinal("OriginXDReference");
                            var OrderDate = reader1.GetOrdinal("OrderDate");

                            // The header DocReference list takes priority. A value made only of
                            // commas, such as "," from two references with empty DocReference
                            // text, counts as empty and falls through to the formatted-reference
                            // branch below.
                            if (!reader1.IsDBNull(OriginDocReference) && !string.IsNullOrEmpty(reader1.GetString(OriginDocReference).Replace(",", "")))
                            {
                                var orginators = reader1.GetString(OriginDocReference).Split(',');
                                // OrderDate is split in step with the references, so the i-th date
                                // is paired with the i-th reference by position only. Both lists
                                // come from GROUP_CONCAT over the same joined rows, but
                                // GROUP_CONCAT skips NULLs per column, so a reference whose origin
                                // body has no close date would shift the pairing; when the two
                                // counts differ, no dates are assigned.
                                var orderdatestring = reader1.IsDBNull(OrderDate) ? new string[0] : reader1.GetString(OrderDate).Split(',');

                                // Creates one OrderReference for each split entry, in the order
                                // GROUP_CONCAT produced them.
                                for (int i = 0; i < orginators.Length; i++)
                                {
                                    // Each DocReference piece is handed to
                                    // ExternalDocumentPrimaryKey through ConcatenatedString and
                                    // then read back as KeyId, Series and Number.
                                    var externaldocument = new ExternalDocumentPrimaryKey
                                    {
                                        ConcatenatedString = orginators[i].ToString()
                                    };

                                    // OriginatingON takes the form "KeyId Series/Number", the same
                                    // shape the SQL builds for OriginXDReference, so both branches
                                    // produce text in one format.
                                    var or = new OrderReference
                                    {
                                        OriginatingON = $"{externaldocument.KeyId} {externaldocument.Series}/{externaldocument.Number }",
                                    };
                                    // Convert.ToDateTime parses each piece with the current
                                    // culture. Text it cannot parse throws and makes the whole
                                    // method return null.
                                    if (orderdatestring.Length == orginators.Length)
                                        or.OrderDate = Convert.ToDateTime(orderdatestring[i]);

                                    // The list is created only when the first reference is found,
                                    // so lines without references keep OrderReferences as null
                                    // rather than an empty list.
                                    if (be.OrderReferences == null)
                                        be.OrderReferences = new List<OrderReference>();

                                    be.OrderReferences.Add(or);
                                }
                            }
                            else if (!reader1.IsDBNull(OriginXDReference) && !reader1.IsDBNull(OrderDate))
                            {
                                // Fallback when no usable DocReference exists: the SQL has already
                                // formatted these entries as "DocumentKeyId SerieId/Number", so
                                // they are used as they are. This branch also needs OrderDate to
                                // be non-NULL, so a line whose origin bodies have no close dates
                                // gets no references at all.
                                var originators = reader1.GetString(OriginXDReference).Split(',');
                                // Split by position, just as in the branch above, so the i-th date
                                // belongs to the i-th formatted reference.
                                var orderdatestring = reader1.GetString(OrderDate).Split(',');
                                for (int i = 0; i < originators.Length; i++)
                                {
                                    var or = new OrderReference
                                    {
                                        OriginatingON = $"{originators[i]}",
                                    };
                                    // With two references and two dates, the first date goes to
                                    // the first reference and the second date to the second. With
                                    // two references and one date, neither reference gets a date.
                                    if (orderdatestring.Length == originators.Length)
                                        or.OrderDate = Convert.ToDateTime(orderdatestring[i]);

                                    if (be.OrderReferences == null)
                                        be.OrderReferences = new List<OrderReference>();

                                    be.OrderReferences.Add(or);
                                }
                            }

                            // The line is added whether or not any references were found for it.
                            result.Add(be);
                        }
                        // Closes the reader once every row has been read; the using block still
                        // disposes it on exit.
                        if (!reader1.IsClosed)
                        {
                            reader1.Close();
                            reader1.Dispose();
                        }
                        // Returns from inside the using block, so the reader is disposed as the
                        // list is handed back.
                        return result;

                    }
                    else return result;
                }
            }
            catch (Exception e)
            {
                // A reader exists here only if the failure came after GetDataReader returned;
                // otherwise reader is still null and nothing needs closing.
                if (reader != null && !reader.IsClosed)
                {
                    reader.Close();
                    reader.Dispose();
                }

                // be is null when the failure came before the first row. Otherwise it holds the
                // line being mapped or the last completed one, and its identifying fields are
                // logged to find the offending row.
                if (be != null)
                {
                    // Fields not yet read still hold their defaults, so a failure early in a row,
                    // such as at the Guid parse, logs zeros for Id, type, series and number.
                    Log.Write("LASTBODY ID: " + be.Id +
                              " - " + be.DocumentTypeId + " " + be.SerieId + "/" + be.Number);
                }
                // The exception itself is logged after the row context.
                Log.Write(e);
                // null signals failure to the caller, which keeps it apart from the empty list
                // returned when no rows match.
                return null;
            }
        }
    }
}
