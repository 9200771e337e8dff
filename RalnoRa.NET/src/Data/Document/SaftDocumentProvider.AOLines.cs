/*
 * Reads the document lines closed within a day range and turns them into DocumentBodyBE objects,
 * each carrying the origin documents it was referenced or converted from. One SQL statement does
 * the work. It unions three line tables: regular, sub and canceled. It keeps lines whose type and
 * series pass the invoice-type, billing-source and certification filters. It then left joins
 * DocumentsReferences and two origin lookups, and groups to one row per line, so all origins of a
 * line arrive as comma-joined text. The reader loop maps each column by name and splits that text
 * back into OrderReference entries. The method relies on the partial class's shared _currentDb for
 * both the SQL dialect choice and the reader. Any exception returns null instead of a list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RalnoRa.Entities;
using RalnoRa.Utils;
using Dapper;
using System.Data.Common;

namespace RalnoRa.Data.Document {
    public partial class SaftDocumentProvider {

        /// <summary>
        /// Returns an empty list when nothing matches and null when anything throws, so callers
        /// must tell the two apart. The time of day on StartDate and EndDate is dropped by the
        /// yyyy-MM-dd format, and CloseDate is reduced with date(), so both ends are whole
        /// inclusive days. Each invoiceTypes element is pasted verbatim between the IN parentheses,
        /// so it must already be a valid SQL literal. For example, { "1", "3" } becomes in (1,3).
        /// </summary>
        public List<DocumentBodyBE> GetAOLinesDocumentsBetween(DateTime StartDate, DateTime EndDate, string[] invoiceTypes) {
            // The reader is declared outside the try so the catch block can still close it when
            // mapping fails partway through the rows.
            DbDataReader currentSqlReader = null;
            // Declared outside the try so the catch can log which line was being mapped. It holds
            // the most recent row started, possibly only partly filled.
            DocumentBodyBE dbbelast = null;
            // Building the SQL, running it and mapping rows all sit in one try. A bad literal in
            // invoiceTypes, a type mismatch in a getter or an unparsable date all end the same
            // way: the reader is closed, a log entry is written and null is returned.
            try {
                // DocView is a UNION ALL of three selects with identical column lists and filters.
                // Rows from docbodyscanceled get a literal 1 for Deleted. UnitOfMeasure falls back
                // to 'UNI' and TaxType to 'IVA', and ProductDescription falls back to the line's
                // ItemDescription. Because the series and type conditions sit in WHERE, a line
                // with no matching series or type row is dropped rather than kept with nulls. The
                // outer query drops ItemType 12 and 13 and TaxId 0. It groups by DocumentGuid and
                // Guid, so a line with several references yields one row whose GROUP_CONCAT
                // columns join the values with commas.
                string sSql = " Select \r\n" +
                "      DocView.Guid as Guid,\r\n" +
                "      DocView.DocumentGuid as DocumentGuid,\r\n" +
                "      DocView.Id as Id,\r\n" +
                "      DocView.Session as Session,\r\n" +
                "      DocView.Shift as Shift,\r\n" +
                "      DocView.Terminal as Terminal,\r\n" +
                "      DocView.NumDocCX as NumDocCX,\r\n" +
                "      DocView.SaleZoneAreaObjectId as SaleZoneAreaObjectId,\r\n" +
                "      DocView.SerieId as SerieId,\r\n" +
                "      DocView.Number as Number,\r\n" +
                "      DocView.OrderNumber as OrderNumber,\r\n" +
                "      DocView.SessionDate as SessionDate,\r\n" +
                "      DocView.CreationUserId as CreationUserId,\r\n" +
                "      DocView.CreationDate AS CreationDate,\r\n" +
                "      DocView.CloseUserId AS CloseUserId,\r\n" +
                "      DocView.CloseDate AS CloseDate,\r\n" +
                "      DocView.SortNumber AS SortNumber,\r\n" +
                "      DocView.SortLevel AS SortLevel,\r\n" +
                "      DocView.EntityKeyId AS EntityKeyId,\r\n" +
                "      DocView.ItemKeyId AS ItemKeyId,\r\n" +
                "      DocView.ItemGroupId AS ItemGroupId,\r\n" +
                "      DocView.ItemDescription AS ItemDescription,\r\n" +
                "      DocView.ItemType AS ItemType,\r\n" +
                "      DocView.Quantity AS Quantity,\r\n" +
                "      DocView.RetailPrice AS RetailPrice,\r\n" +
                "      DocView.TaxId AS TaxId,\r\n" +
                "      DocView.TaxValue AS TaxValue,\r\n" +
                "      DocView.Discount AS Discount,\r\n" +
                "      DocView.DiscountValue AS DiscountValue,\r\n" +
                "      DocView.TotalIncome AS TotalIncome,\r\n" +
                "      DocView.TotalTaxes AS TotalTaxes,\r\n" +
                "      DocView.TotalDiscounts AS TotalDiscounts,\r\n" +
                "      DocView.HeaderDiscountAmount AS HeaderDiscountAmount,\r\n" +
                "      DocView.Total AS Total,\r\n" +
                "      DocView.PaymentType AS PaymentType,\r\n" +
                "      DocView.Deleted AS Deleted,\r\n" +
                "      DocView.DeletedDate AS DeletedDate,\r\n" +
                "      DocView.Bar AS Bar,\r\n" +
                "      DocView.DocumentTypeId AS DocumentTypeId,\r\n" +
                "      DocView.IdShop AS IdShop,\r\n" +
                "      DocView.ReasonsCancellation AS ReasonsCancellation,\r\n" +
                "      DocView.Observation AS Observation,\r\n" +
                "      DocView.IsOffer AS IsOffer,\r\n" +
                "      DocView.SortKey AS SortKey,\r\n" +
                "      DocView.HoldingTaxValue AS HoldingTaxValue,\r\n" +
                "      DocView.TotalHoldingTaxes AS TotalHoldingTaxes,\r\n" +
                "      DocView.CurrencyId AS CurrencyId,\r\n" +
                "      DocView.CurrencyRate AS CurrencyRate,\r\n" +
                "      UnitOfMeasure,\r\n" +
                "      TaxCode,\r\n" +
                "      TaxType,\r\n" +
                "      DocView.NetPrice AS NetPrice,\r\n" +
                "      DocView.OriginWarehouse AS OriginWarehouse,\r\n" +
                "      DocView.DestinationWarehouse AS DestinationWarehouse,\r\n" +
                "      DocView.TotalNetAmount AS TotalNetAmount,\r\n" +
                "      DocView.TotalTaxAmount AS TotalTaxAmount,\r\n" +
                "      DocView.TotalAmount AS TotalAmount,\r\n" +
                "      DocView.TaxPointDate AS TaxPointDate,\r\n" +
                "      DocView.ProductDescription as ProductDescription,\r\n" +
                "      DocView.SecondTaxValue as SecondTaxValue,\r\n" +
                "      DocView.SecondTaxAmount as SecondTaxAmount," +
                "      GROUP_CONCAT(OriginDB.CloseDate) AS OrderDate, " +
                "      GROUP_CONCAT(OriginDH.DocReference) AS OriginDocReference, " +
                "      GROUP_CONCAT(" + (_currentDb.DbType == 1 ? "concat(OriginDH.DocumentKeyId, ' ', OriginDH.SerieId, '/', OriginDH.Number)" : "OriginDH.DocumentKeyId || ' ' || OriginDH.SerieId || '/' || OriginDH.Number") + ") as OriginXDReference " +
                " from " +
                "     (select \r\n          DB.Id as Id,\r\n         DB.Session as Session,\r\n         DB.Shift as Shift,\r\n         DB.Terminal as Terminal,\r\n         DB.NumDocCX as NumDocCX,\r\n         DB.SaleZoneAreaObjectId as SaleZoneAreaObjectId,\r\n         DB.SerieId as SerieId,\r\n         DB.Number as Number,\r\n         DB.OrderNumber as OrderNumber,\r\n         DB.SessionDate as SessionDate,\r\n         DB.CreationUserId as CreationUserId,\r\n         DB.CreationDate AS CreationDate,\r\n         DB.CloseUserId AS CloseUserId,\r\n         DB.CloseDate AS CloseDate,\r\n         DB.SortNumber AS SortNumber,\r\n         DB.SortLevel AS SortLevel,\r\n         DB.EntityKeyId AS EntityKeyId,\r\n         DB.ItemKeyId AS ItemKeyId,\r\n         DB.ItemGroupId AS ItemGroupId,\r\n         DB.ItemDescription AS ItemDescription,\r\n         DB.ItemType AS ItemType,\r\n         DB.Quantity AS Quantity,\r\n         DB.RetailPrice AS RetailPrice,\r\n         DB.TaxId AS TaxId,\r\n         DB.TaxValue AS TaxValue,\r\n         DB.Discount AS Discount,\r\n         DB.DiscountValue AS DiscountValue,\r\n         DB.TotalIncome AS TotalIncome,\r\n         DB.TotalTaxes AS TotalTaxes,\r\n         DB.TotalDiscounts AS TotalDiscounts,\r\n         DB.HeaderDiscountAmount AS HeaderDiscountAmount,\r\n         DB.Total AS Total,\r\n         DB.PaymentType AS PaymentType,\r\n         DB.Deleted AS Deleted,\r\n         DB.DeletedDate AS DeletedDate,\r\n         DB.Bar AS Bar,\r\n         DB.DocumentTypeId AS DocumentTypeId,\r\n         DB.IdShop AS IdShop,\r\n         DB.ReasonsCancellation AS ReasonsCancellation,\r\n         DB.Observation AS Observation,\r\n         DB.IsOffer AS IsOffer,\r\n         DB.SortKey AS SortKey,\r\n         DB.HoldingTaxValue AS HoldingTaxValue,\r\n         DB.TotalHoldingTaxes AS TotalHoldingTaxes,\r\n         DB.CurrencyId AS CurrencyId,\r\n         DB.CurrencyRate AS CurrencyRate,\r\n         ifnull(XconfigItemsUnits.Description, 'UNI') as UnitOfMeasure,\r\n         XConfigTaxes.TaxCode as TaxCode,\r\n         ifnull(XConfigTaxes.TaxType, 'IVA') as TaxType,\r\n      DB.NetPrice AS NetPrice,\r\n      DB.OriginWarehouse AS OriginWarehouse,\r\n      DB.DestinationWarehouse AS DestinationWarehouse,\r\n      DB.TotalNetAmount AS TotalNetAmount,\r\n      DB.TotalTaxAmount AS TotalTaxAmount,\r\n      DB.TotalAmount AS TotalAmount,\r\n      DB.TaxPointDate AS TaxPointDate,\r\n      ifnull(Items.Description, DB.ItemDescription) as ProductDescription,\r\n    DB.SecondTaxValue as SecondTaxValue,\r\n    DB.SecondTaxAmount as SecondTaxAmount,\r\n\t\t\tDB.Guid as Guid,\r\n\t\t\tDB.DocumentGuid as DocumentGuid\r\n      from \r\n          documentsbodys as DB\r\n      lEFT JOIN xconfigdocumentstypes ON DB.DocumentTypeId = xconfigdocumentstypes.Id\r\n      lEFT JOIN xconfigdocumentsseries ON DB.SerieId = xconfigdocumentsseries.Id" +
              "\r\n      left join Items ON db.ItemKeyId = Items.KeyId" +
              "\r\n      left join XconfigItemsUnits ON Items.UnitOfSale = XconfigItemsUnits.Id" +
                "\r\n      left join XConfigTaxes ON DB.TaxId = XConfigTaxes.Id" +
                "\r\n      WHERE \r\n          (date(DB.CloseDate) >= '" + StartDate.ToString("yyyy-MM-dd") + "') \r\n              AND (date(DB.CloseDate) <= '" + EndDate.ToString("yyyy-MM-dd") + "')" +
                "\r\n            and xconfigdocumentsseries.sourcebilling <> " + 4.ToString() + 
            "\r\n           and xconfigdocumentsseries.certificationnumber = " + Constant.SoftwareCertificateNumber  +
            "\r\n			and xconfigdocumentstypes.InvoiceType in (" + String.Join(",", invoiceTypes) + ") " +
                " union all " +
                "select \r\n          DBS.Id as Id,\r\n         DBS.Session as Session,\r\n         DBS.Shift as Shift,\r\n         DBS.Terminal as Terminal,\r\n         DBS.NumDocCX as NumDocCX,\r\n         DBS.SaleZoneAreaObjectId as SaleZoneAreaObjectId,\r\n         DBS.SerieId as SerieId,\r\n         DBS.Number as Number,\r\n         DBS.OrderNumber as OrderNumber,\r\n         DBS.SessionDate as SessionDate,\r\n         DBS.CreationUserId as CreationUserId,\r\n         DBS.CreationDate AS CreationDate,\r\n         DBS.CloseUserId AS CloseUserId,\r\n         DBS.CloseDate AS CloseDate,\r\n         DBS.SortNumber AS SortNumber,\r\n         DBS.SortLevel AS SortLevel,\r\n         DBS.EntityKeyId AS EntityKeyId,\r\n         DBS.ItemKeyId AS ItemKeyId,\r\n         DBS.ItemGroupId AS ItemGroupId,\r\n         DBS.ItemDescription AS ItemDescription,\r\n         DBS.ItemType AS ItemType,\r\n         DBS.Quantity AS Quantity,\r\n         DBS.RetailPrice AS RetailPrice,\r\n         DBS.TaxId AS TaxId,\r\n         DBS.TaxValue AS TaxValue,\r\n         DBS.Discount AS Discount,\r\n         DBS.DiscountValue AS DiscountValue,\r\n         DBS.TotalIncome AS TotalIncome,\r\n         DBS.TotalTaxes AS TotalTaxes,\r\n         DBS.TotalDiscounts AS TotalDiscounts,\r\n         DBS.HeaderDiscountAmount AS HeaderDiscountAmount,\r\n         DBS.Total AS Total,\r\n         DBS.PaymentType AS PaymentType,\r\n         DBS.Deleted AS Deleted,\r\n         DBS.DeletedDate AS DeletedDate,\r\n         DBS.Bar AS Bar,\r\n         DBS.DocumentTypeId AS DocumentTypeId,\r\n         DBS.IdShop AS IdShop,\r\n         DBS.ReasonsCancellation AS ReasonsCancellation,\r\n         DBS.Observation AS Observation,\r\n         DBS.IsOffer AS IsOffer,\r\n         DBS.SortKey AS SortKey,\r\n         DBS.HoldingTaxValue AS HoldingTaxValue,\r\n         DBS.TotalHoldingTaxes AS TotalHoldingTaxes,\r\n         DBS.CurrencyId AS CurrencyId,\r\n         DBS.CurrencyRate AS CurrencyRate,\r\n         ifnull(XconfigItemsUnits.Description, 'UNI') as UnitOfMeasure,\r\n         XConfigTaxes.TaxCode as TaxCode,\r\n         ifnull(XConfigTaxes.TaxType, 'IVA') as TaxType,\r\n      DBS.NetPrice AS NetPrice,\r\n      DBS.OriginWarehouse AS OriginWarehouse,\r\n      DBS.DestinationWarehouse AS DestinationWarehouse,\r\n      DBS.TotalNetAmount AS TotalNetAmount,\r\n      DBS.TotalTaxAmount AS TotalTaxAmount,\r\n      DBS.TotalAmount AS TotalAmount,\r\n      DBS.TaxPointDate AS TaxPointDate,\r\n      ifnull(Items.Description, DBS.ItemDescription) as ProductDescription,\r\n    DBS.SecondTaxValue as SecondTaxValue,\r\n    DBS.SecondTaxAmount as SecondTaxAmount,\r\n\t\t\tDBS.Guid as Guid,\r\n\t\t\tDBS.DocumentGuid as DocumentGuid\r\n      from \r\n          DocumentsBodysSub as DBS\r\n      lEFT JOIN xconfigdocumentstypes ON DBS.DocumentTypeId = xconfigdocumentstypes.Id\r\n      lEFT JOIN xconfigdocumentsseries ON DBS.SerieId = xconfigdocumentsseries.Id" +
              "\r\n      left join Items ON DBS.ItemKeyId = Items.KeyId" +
              "\r\n      left join XconfigItemsUnits ON Items.UnitOfSale = XconfigItemsUnits.Id" +
                "\r\n      left join XConfigTaxes ON DBS.TaxId = XConfigTaxes.Id" +
                "\r\n      WHERE \r\n          (date(DBS.CloseDate) >= '" + StartDate.ToString("yyyy-MM-dd") + "') \r\n              AND (date(DBS.CloseDate) <= '" + EndDate.ToString("yyyy-MM-dd") + "')" +
                "\r\n            and xconfigdocumentsseries.sourcebilling <> " + 4.ToString() +
            "\r\n           and xconfigdocumentsseries.certificationnumber = " + Constant.SoftwareCertificateNumber +
            "\r\n			and xconfigdocumentstypes.InvoiceType in (" + String.Join(",", invoiceTypes) + ") " +
               " union all " +
               "select \r\n          DC.Id as Id,\r\n         DC.Session as Session,\r\n         DC.Shift as Shift,\r\n         DC.Terminal as Terminal,\r\n         DC.NumDocCX as NumDocCX,\r\n         DC.SaleZoneAreaObjectId as SaleZoneAreaObjectId,\r\n         DC.SerieId as SerieId,\r\n         DC.Number as Number,\r\n         DC.OrderNumber as OrderNumber,\r\n         DC.SessionDate as SessionDate,\r\n         DC.CreationUserId as CreationUserId,\r\n         DC.CreationDate AS CreationDate,\r\n         DC.CloseUserId AS CloseUserId,\r\n         DC.CloseDate AS CloseDate,\r\n         DC.SortNumber AS SortNumber,\r\n         DC.SortLevel AS SortLevel,\r\n         DC.EntityKeyId AS EntityKeyId,\r\n         DC.ItemKeyId AS ItemKeyId,\r\n         DC.ItemGroupId AS ItemGroupId,\r\n         DC.ItemDescription AS ItemDescription,\r\n         DC.ItemType AS ItemType,\r\n         DC.Quantity AS Quantity,\r\n         DC.RetailPrice AS RetailPrice,\r\n         DC.TaxId AS TaxId,\r\n         DC.TaxValue AS TaxValue,\r\n         DC.Discount AS Discount,\r\n         DC.DiscountValue AS DiscountValue,\r\n         DC.TotalIncome AS TotalIncome,\r\n         DC.TotalTaxes AS TotalTaxes,\r\n         DC.TotalDiscounts AS TotalDiscounts,\r\n         DC.HeaderDiscountAmount AS HeaderDiscountAmount,\r\n         DC.Total AS Total,\r\n         DC.PaymentType AS PaymentType,\r\n         1 AS Deleted,\r\n         DC.DeletedDate AS DeletedDate,\r\n         DC.Bar AS Bar,\r\n         DC.DocumentTypeId AS DocumentTypeId,\r\n         DC.IdShop AS IdShop,\r\n         DC.ReasonsCancellation AS ReasonsCancellation,\r\n         DC.Observation AS Observation,\r\n         DC.IsOffer AS IsOffer,\r\n         DC.SortKey AS SortKey,\r\n         DC.HoldingTaxValue AS HoldingTaxValue,\r\n         DC.TotalHoldingTaxes AS TotalHoldingTaxes,\r\n         DC.CurrencyId AS CurrencyId,\r\n         DC.CurrencyRate AS CurrencyRate,\r\n         ifnull(XconfigItemsUnits.Description, 'UNI') as UnitOfMeasure,\r\n         XConfigTaxes.TaxCode as TaxCode,\r\n         ifnull(XConfigTaxes.TaxType, 'IVA') as TaxType,\r\n      DC.NetPrice AS NetPrice,\r\n      DC.OriginWarehouse AS OriginWarehouse,\r\n      DC.DestinationWarehouse AS DestinationWarehouse,\r\n      DC.TotalNetAmount AS TotalNetAmount,\r\n      DC.TotalTaxAmount AS TotalTaxAmount,\r\n      DC.TotalAmount AS TotalAmount,\r\n      DC.TaxPointDate AS TaxPointDate,\r\n      ifnull(Items.Description, DC.ItemDescription) as ProductDescription,\r\n    DC.SecondTaxValue as SecondTaxValue,\r\n    DC.SecondTaxAmount as SecondTaxAmount,\r\n\t\t\tDC.Guid as Guid,\r\n\t\t\tDC.DocumentGuid as DocumentGuid\r\n      from \r\n          docbodyscanceled as DC\r\n      lEFT JOIN xconfigdocumentstypes ON DC.DocumentTypeId = xconfigdocumentstypes.Id\r\n      lEFT JOIN xconfigdocumentsseries ON DC.SerieId = xconfigdocumentsseries.Id" +
              "\r\n      left join Items ON DC.ItemKeyId = Items.KeyId" +
              "\r\n      left join XconfigItemsUnits ON Items.UnitOfSale = XconfigItemsUnits.Id" +
                "\r\n      left join XConfigTaxes ON DC.TaxId = XConfigTaxes.Id" +
                "\r\n      WHERE \r\n          (date(DC.CloseDate) >= '" + StartDate.ToString("yyyy-MM-dd") + "') \r\n              AND (date(DC.CloseDate) <= '" + EndDate.ToString("yyyy-MM-dd") + "')" +
                "\r\n            and xconfigdocumentsseries.sourcebilling <> " + 4.ToString() +
            "\r\n           and xconfigdocumentsseries.certificationnumber = " + Constant.SoftwareCertificateNumber +
            "\r\n			and xconfigdocumentstypes.InvoiceType in (" + String.Join(",", invoiceTypes) + ") " +
               " ) " +
               " as DocView " +
               "     left join \r\n" +
               "     DocumentsReferences as DR  " +
               "ON DR.DestinationBodyGuid = DocView.Guid and (DR.RelationType = " + (int)DocumentRelationType.ReferenceOrigin + " or DR.RelationType = " + (int)DocumentRelationType.Conversion + ") " +
               " LEFT JOIN " +
               "  ( " +
               "	  SELECT distinct Guid, DocumentTypeId,SerieId,Number,CloseDate " +
               "	  FROM DocumentsBodys " +
               "	  LEFT JOIN " +
               "	  documentsreferences ON documentsbodys.Guid = documentsreferences.OriginBodyGuid " +
               "	  WHERE documentsreferences.OriginBodyGuid IS NOT NULL group by Guid " +
               "  ) AS OriginDB ON DR.OriginBodyGuid = OriginDB.Guid " +
               "  LEFT JOIN " +
               "  ( " +
               "	SELECT distinct Guid, DocumentTypeId,SerieId,Number,CloseDate,DocumentKeyId,DocReference " +
               "	FROM DocumentsHeaders " +
               "	LEFT JOIN " +
               "	documentsreferences ON DocumentsHeaders.Guid = documentsreferences.OriginDocumentGuid " +
               "	WHERE documentsreferences.OriginDocumentGuid IS NOT NULL group by Guid " +
               "  ) AS OriginDH ON OriginDH.Guid = DR.OriginDocumentGuid " + 
               "     WHERE DocView.ItemType <> 12 and DocView.ItemType <> 13 and DocView.TaxId <> 0 group by DocView.DocumentGuid, DocView.Guid order by DocView.Id;";

                // Filled in reader order, which follows the ORDER BY DocView.Id at the end of the
                // query.
                List<DocumentBodyBE> dbbcollection = new List<DocumentBodyBE>();
                // The using disposes the reader on every exit from this block. The null and
                // HasRows check sends both a null reader and an empty result to the empty-list
                // return below.
                using (currentSqlReader = _currentDb.GetDataReader(sSql)) {
                    if (currentSqlReader != null && currentSqlReader.HasRows) {
                        // Each column is found by name with GetOrdinal, so column order in the
                        // SELECT does not matter, but a renamed alias throws here. A NULL column
                        // is skipped and leaves the property at the value a new DocumentBodyBE
                        // starts with.
                        while (currentSqlReader.Read()) {
                            // A fresh object per row, assigned to the outer variable so the catch
                            // block can report it.
                            dbbelast = new DocumentBodyBE();
                            // Guid comes back as text and is parsed. A value that is not a valid
                            // Guid format makes Guid.Parse throw. It is mapped first, so a failure
                            // here logs an Id of 0 or whatever the entity defaults to.
                            int sGuidColumn = currentSqlReader.GetOrdinal("Guid");
                            if (!currentSqlReader.IsDBNull(sGuidColumn))
                                dbbelast.Guid = Guid.Parse(currentSqlReader.GetString(sGuidColumn));

                            // Id is the ordering key of the whole result and the first value
                            // written by the catch block's log line.
                            int sIdColumn = currentSqlReader.GetOrdinal("Id");
                            if (!currentSqlReader.IsDBNull(sIdColumn))
                                dbbelast.Id = currentSqlReader.GetInt32(sIdColumn);

                            // Session, Shift and the integer columns that follow use GetInt32. A
                            // typed getter throws when the provider cannot return the stored value
                            // as that type, which lands in the catch and returns null for the
                            // whole range.
                            int sSessionColumn = currentSqlReader.GetOrdinal("Session");
                            if (!currentSqlReader.IsDBNull(sSessionColumn))
                                dbbelast.Session = currentSqlReader.GetInt32(sSessionColumn);

                            int sShiftColumn = currentSqlReader.GetOrdinal("Shift");
                            if (!currentSqlReader.IsDBNull(sShiftColumn))
                                dbbelast.Shift = currentSqlReader.GetInt32(sShiftColumn);

                            int sSaleZoneAreaObjectIdColumn = currentSqlReader.GetOrdinal("SaleZoneAreaObjectId");
                            if (!currentSqlReader.IsDBNull(sSaleZoneAreaObjectIdColumn))
                                dbbelast.SaleZoneAreaObjectId = currentSqlReader.GetInt32(sSaleZoneAreaObjectIdColumn);

                            // SerieId and Number, mapped here, are two of the values printed by
                            // the failure log as "series/number".
                            int sSerieIdColumn = currentSqlReader.GetOrdinal("SerieId");
                            if (!currentSqlReader.IsDBNull(sSerieIdColumn))
                                dbbelast.SerieId = currentSqlReader.GetInt32(sSerieIdColumn);

                            int sNumberColumn = currentSqlReader.GetOrdinal("Number");
                            if (!currentSqlReader.IsDBNull(sNumberColumn))
                                dbbelast.Number = currentSqlReader.GetInt32(sNumberColumn);

                            // DocumentTypeId is read from the line itself, not from
                            // xconfigdocumentstypes. That config table only served the InvoiceType
                            // filter in the query.
                            int sDocumentTypeIdColumn = currentSqlReader.GetOrdinal("DocumentTypeId");
                            if (!currentSqlReader.IsDBNull(sDocumentTypeIdColumn))
                                dbbelast.DocumentTypeId = currentSqlReader.GetInt32(sDocumentTypeIdColumn);

                            // Date columns use GetDateTime, so the provider must hand them back as
                            // dates, not as text in an unexpected layout.
                            int sSessionDateColumn = currentSqlReader.GetOrdinal("SessionDate");
                            if (!currentSqlReader.IsDBNull(sSessionDateColumn))
                                dbbelast.SessionDate = currentSqlReader.GetDateTime(sSessionDateColumn);

                            int sCreationUserIdColumn = currentSqlReader.GetOrdinal("CreationUserId");
                            if (!currentSqlReader.IsDBNull(sCreationUserIdColumn))
                                dbbelast.CreationUserId = currentSqlReader.GetInt32(sCreationUserIdColumn);

                            int sCloseUserIdColumn = currentSqlReader.GetOrdinal("CloseUserId");
                            if (!currentSqlReader.IsDBNull(sCloseUserIdColumn))
                                dbbelast.CloseUserId = currentSqlReader.GetInt32(sCloseUserIdColumn);

                            int sSortNumberColumn = currentSqlReader.GetOrdinal("SortNumber");
                            if (!currentSqlReader.IsDBNull(sSortNumberColumn))
                                dbbelast.SortNumber = currentSqlReader.GetInt32(sSortNumberColumn);

                            int sSortLevelColumn = currentSqlReader.GetOrdinal("SortLevel");
                            if (!currentSqlReader.IsDBNull(sSortLevelColumn))
                                dbbelast.SortLevel = currentSqlReader.GetInt32(sSortLevelColumn);

                            // EntityKeyId and ItemKeyId are string keys. ItemKeyId is also what
                            // the query joined to Items.KeyId to find ProductDescription and the
                            // unit.
                            int sEntityKeyIdColumn = currentSqlReader.GetOrdinal("EntityKeyId");
                            if (!currentSqlReader.IsDBNull(sEntityKeyIdColumn))
                                dbbelast.EntityKeyId = currentSqlReader.GetString(sEntityKeyIdColumn);

                            int sItemKeyIdColumn = currentSqlReader.GetOrdinal("ItemKeyId");
                            if (!currentSqlReader.IsDBNull(sItemKeyIdColumn))
                                dbbelast.ItemKeyId = currentSqlReader.GetString(sItemKeyIdColumn);

                            int sItemGroupIdColumn = currentSqlReader.GetOrdinal("ItemGroupId");
                            if (!currentSqlReader.IsDBNull(sItemGroupIdColumn))
                                dbbelast.ItemGroupId = currentSqlReader.GetInt32(sItemGroupIdColumn);

                            int sItemDescriptionColumn = currentSqlReader.GetOrdinal("ItemDescription");
                            if (!currentSqlReader.IsDBNull(sItemDescriptionColumn))
                                dbbelast.ItemDescription = currentSqlReader.GetString(sItemDescriptionColumn);

                            int sItemTypeColumn = currentSqlReader.GetOrdinal("ItemType");
                            if (!currentSqlReader.IsDBNull(sItemTypeColumn))
                                dbbelast.ItemType = currentSqlReader.GetInt32(sItemTypeColumn);

                            // Quantity and the money columns use GetDecimal. This keeps exact
                            // decimal values instead of passing through floating point.
                            int sQuantityColumn = currentSqlReader.GetOrdinal("Quantity");
                            if (!currentSqlReader.IsDBNull(sQuantityColumn))
                                dbbelast.Quantity = currentSqlReader.GetDecimal(sQuantityColumn);

                            int sRetailPriceColumn = currentSqlReader.GetOrdinal("RetailPrice");
                            if (!currentSqlReader.IsDBNull(sRetailPriceColumn))
                                dbbelast.RetailPrice = currentSqlReader.GetDecimal(sRetailPriceColumn);

                            int sTaxIdColumn = currentSqlReader.GetOrdinal("TaxId");
                            if (!currentSqlReader.IsDBNull(sTaxIdColumn))
                                dbbelast.TaxId = currentSqlReader.GetInt32(sTaxIdColumn);

                            int sTaxValueColumn = currentSqlReader.GetOrdinal("TaxValue");
                            if (!currentSqlReader.IsDBNull(sTaxValueColumn))
                                dbbelast.TaxValue = currentSqlReader.GetDecimal(sTaxValueColumn);

                            // Discount is read as a string, while DiscountValue right after it is
                            // a decimal. The two are kept as separate representations.
                            int sDiscountColumn = currentSqlReader.GetOrdinal("Discount");
                            if (!currentSqlReader.IsDBNull(sDiscountColumn))
                                dbbelast.Discount = currentSqlReader.GetString(sDiscountColumn);

                            int sDiscountValueColumn = currentSqlReader.GetOrdinal("DiscountValue");
                            if (!currentSqlReader.IsDBNull(sDiscountValueColumn))
                                dbbelast.DiscountValue = currentSqlReader.GetDecimal(sDiscountValueColumn);

                            int sTotalIncomeColumn = currentSqlReader.GetOrdinal("TotalIncome");
                            if (!currentSqlReader.IsDBNull(sTotalIncomeColumn))
                                dbbelast.TotalIncome = currentSqlReader.GetDecimal(sTotalIncomeColumn);

                            int sTotalTaxesColumn = currentSqlReader.GetOrdinal("TotalTaxes");
                            if (!currentSqlReader.IsDBNull(sTotalTaxesColumn))
                                dbbelast.TotalTaxes = currentSqlReader.GetDecimal(sTotalTaxesColumn);

                            int sTotalDiscountsColumn = currentSqlReader.GetOrdinal("TotalDiscounts");
                            if (!currentSqlReader.IsDBNull(sTotalDiscountsColumn))
                                dbbelast.TotalDiscounts = currentSqlReader.GetDecimal(sTotalDiscountsColumn);

                            int sHeaderDiscountAmountColumn = currentSqlReader.GetOrdinal("HeaderDiscountAmount");
                            if (!currentSqlReader.IsDBNull(sHeaderDiscountAmountColumn))
                                dbbelast.HeaderDiscountAmount = currentSqlReader.GetDecimal(sHeaderDiscountAmountColumn);

                            // Total is the line's own stored total. It is not recomputed here from
                            // quantity, price, tax or discount.
                            int sTotalColumn = currentSqlReader.GetOrdinal("Total");
                            if (!currentSqlReader.IsDBNull(sTotalColumn))
                                dbbelast.Total = currentSqlReader.GetDecimal(sTotalColumn);

                            int sPaymentTypeColumn = currentSqlReader.GetOrdinal("PaymentType");
                            if (!currentSqlReader.IsDBNull(sPaymentTypeColumn))
                                dbbelast.PaymentType = currentSqlReader.GetInt32(sPaymentTypeColumn);

                            // The raw value goes to DbUtil.GetBoolean together with the database
                            // type instead of through GetBoolean on the reader. Conversion of the
                            // stored flag is left to that helper, and the canceled branch's
                            // literal 1 goes through the same path.
                            int sDeletedColumn = currentSqlReader.GetOrdinal("Deleted");
                            if (!currentSqlReader.IsDBNull(sDeletedColumn))
                                dbbelast.Deleted = DbUtil.GetBoolean(_currentDb.DbType, currentSqlReader.GetValue(sDeletedColumn));

                            // OrderNumber is a plain integer on the line. It is unrelated to the
                            // OrderReferences built further down from the reference joins.
                            int sOrderNumberColumn = currentSqlReader.GetOrdinal("OrderNumber");
                            if (!currentSqlReader.IsDBNull(sOrderNumberColumn))
                                dbbelast.OrderNumber = currentSqlReader.GetInt32(sOrderNumberColumn);

                            int sCreationDateColumn = currentSqlReader.GetOrdinal("CreationDate");
                            if (!currentSqlReader.IsDBNull(sCreationDateColumn))
                                dbbelast.CreationDate = currentSqlReader.GetDateTime(sCreationDateColumn);

                            // The CloseDate column feeds the ClosedDate property. This is the same
                            // date the query used for the inclusive day range.
                            int sClosedDateColumn = currentSqlReader.GetOrdinal("CloseDate");
                            if (!currentSqlReader.IsDBNull(sClosedDateColumn))
                                dbbelast.ClosedDate = currentSqlReader.GetDateTime(sClosedDateColumn);

                            int sDeletedDateColumn = currentSqlReader.GetOrdinal("DeletedDate");
                            if (!currentSqlReader.IsDBNull(sDeletedDateColumn))
                                dbbelast.DeletedDate = currentSqlReader.GetDateTime(sDeletedDateColumn);

                            // Terminal and NumDocCX are copied as stored. Nothing in the query
                            // filters on them.
                            int sTerminalColumn = currentSqlReader.GetOrdinal("Terminal");
                            if (!currentSqlReader.IsDBNull(sTerminalColumn))
                                dbbelast.Terminal = currentSqlReader.GetInt32(sTerminalColumn);

                            int sNumDocCxColumn = currentSqlReader.GetOrdinal("NumDocCX");
                            if (!currentSqlReader.IsDBNull(sNumDocCxColumn))
                                dbbelast.NumDocCX = currentSqlReader.GetInt32(sNumDocCxColumn);

                            int sIdShopColumn = currentSqlReader.GetOrdinal("IdShop");
                            if (!currentSqlReader.IsDBNull(sIdShopColumn))
                                dbbelast.IdShop = currentSqlReader.GetInt32(sIdShopColumn);

                            // HoldingTaxValue and TotalHoldingTaxes are a second tax figure kept
                            // apart from TaxValue and TotalTaxes.
                            int ItemHoldingTaxValue = currentSqlReader.GetOrdinal("HoldingTaxValue");
                            if (!currentSqlReader.IsDBNull(ItemHoldingTaxValue))
                                dbbelast.HoldingTaxValue = currentSqlReader.GetDecimal(ItemHoldingTaxValue);

                            int ItemTotalHoldingTaxes = currentSqlReader.GetOrdinal("TotalHoldingTaxes");
                            if (!currentSqlReader.IsDBNull(ItemTotalHoldingTaxes))
                                dbbelast.TotalHoldingTaxes = currentSqlReader.GetDecimal(ItemTotalHoldingTaxes);

                            // CurrencyId and CurrencyRate are copied without conversion. The
                            // amounts read above stay in whatever currency they were stored in.
                            int ItemCurrencyId = currentSqlReader.GetOrdinal("CurrencyId");
                            if (!currentSqlReader.IsDBNull(ItemCurrencyId))
                                dbbelast.CurrencyId = currentSqlReader.GetInt32(ItemCurrencyId);

                            int ItemCurrencyRate = currentSqlReader.GetOrdinal("CurrencyRate");
                            if (!currentSqlReader.IsDBNull(ItemCurrencyRate))
                                dbbelast.CurrencyRate = currentSqlReader.GetDecimal(ItemCurrencyRate);

                            // In all three union branches the SQL wraps this value in ifnull with
                            // 'UNI', so it only stays unset if the query is changed. The same
                            // holds for TaxType with 'IVA'.
                            int UnitOfMeasureOrdinal = currentSqlReader.GetOrdinal("UnitOfMeasure");
                            if (!currentSqlReader.IsDBNull(UnitOfMeasureOrdinal))
                                dbbelast.UnitOfMeasure = currentSqlReader.GetString(UnitOfMeasureOrdinal);

                            // TaxCode has no SQL fallback. It is NULL, and the property stays
                            // unset, when the line's TaxId has no XConfigTaxes row.
                            int TaxCodeOrdinal = currentSqlReader.GetOrdinal("TaxCode");
                            if (!currentSqlReader.IsDBNull(TaxCodeOrdinal))
                                dbbelast.TaxCode = currentSqlReader.GetString(TaxCodeOrdinal);

                            int TaxTypeOrdinal = currentSqlReader.GetOrdinal("TaxType");
                            if (!currentSqlReader.IsDBNull(TaxTypeOrdinal))
                                dbbelast.TaxType = currentSqlReader.GetString(TaxTypeOrdinal);

                            // NetPrice and the Total*Amount columns are separate stored figures
                            // from RetailPrice and Total. Each is read as is.
                            int NetPriceOrdinal = currentSqlReader.GetOrdinal("NetPrice");
                            if (!currentSqlReader.IsDBNull(NetPriceOrdinal))
                                dbbelast.NetPrice = currentSqlReader.GetDecimal(NetPriceOrdinal);

                            int OriginWarehouseOrdinal = currentSqlReader.GetOrdinal("OriginWarehouse");
                            if (!currentSqlReader.IsDBNull(OriginWarehouseOrdinal))
                                dbbelast.OriginWarehouse = currentSqlReader.GetInt32(OriginWarehouseOrdinal);

                            int DestinationWarehouseOrdinal = currentSqlReader.GetOrdinal("DestinationWarehouse");
                            if (!currentSqlReader.IsDBNull(DestinationWarehouseOrdinal))
                                dbbelast.DestinationWarehouse = currentSqlReader.GetInt32(DestinationWarehouseOrdinal);

                            int TotalNetAmountOrdinal = currentSqlReader.GetOrdinal("TotalNetAmount");
                            if (!currentSqlReader.IsDBNull(TotalNetAmountOrdinal))
                                dbbelast.TotalNetAmount = currentSqlReader.GetDecimal(TotalNetAmountOrdinal);

                            int TotalTaxAmountOrdinal = currentSqlReader.GetOrdinal("TotalTaxAmount");
                            if (!currentSqlReader.IsDBNull(TotalTaxAmountOrdinal))
                                dbbelast.TotalTaxAmount = currentSqlReader.GetDecimal(TotalTaxAmountOrdinal);

                            int TotalAmountOrdinal = currentSqlReader.GetOrdinal("TotalAmount");
                            if (!currentSqlReader.IsDBNull(TotalAmountOrdinal))
                                dbbelast.TotalAmount = currentSqlReader.GetDecimal(TotalAmountOrdinal);

                            // Unlike every other column, a NULL tax point date is not left at the
                            // property's default. It is replaced by the fixed value in the else
                            // branch, so this property is always assigned.
                            int TaxPointDateOrdinal = currentSqlReader.GetOrdinal("TaxPointDate");
                            if (!currentSqlReader.IsDBNull(TaxPointDateOrdinal))
                                dbbelast.TaxPointDate = currentSqlReader.GetDateTime(TaxPointDateOrdinal);
                            else
                                dbbelast.TaxPointDate = new DateTime(1900, 1, 1);

                            // Already resolved in SQL: the Items catalogue description when the
                            // item is found, otherwise the description stored on the line.
                            int ProductDescriptionOrdinal = currentSqlReader.GetOrdinal("ProductDescription");
                            if (!currentSqlReader.IsDBNull(ProductDescriptionOrdinal))
                                dbbelast.ProductDescription = currentSqlReader.GetString(ProductDescriptionOrdinal);

                            // SecondTaxValue and SecondTaxAmount are read as decimals and left
                            // unset when NULL, like the first tax pair.
                            int SecondTaxValue = currentSqlReader.GetOrdinal("SecondTaxValue");
                            if (!currentSqlReader.IsDBNull(SecondTaxValue))
                                dbbelast.SecondTaxValue = currentSqlReader.GetDecimal(SecondTaxValue);

                            int SecondTaxAmount = currentSqlReader.GetOrdinal("SecondTaxAmount");
                            if (!currentSqlReader.IsDBNull(SecondTaxAmount))
                                dbbelast.SecondTaxAmount = currentSqlReader.GetDecimal(SecondTaxAmount);

                            // These three columns are the GROUP_CONCAT results. They are NULL when
                            // no qualifying DocumentsReferences row reached the line, or when
                            // every aggregated value was NULL.
                            int OriginDocReferenceOrdinal = currentSqlReader.GetOrdinal("OriginDocReference");
                            int OriginXDReferenceOrdinal = currentSqlReader.GetOrdinal("OriginXDReference");
                            int OrderDateOrdinal = currentSqlReader.GetOrdinal("OrderDate");
                            // The header DocReference text wins whenever it holds something other
                            // than commas. Two empty DocReference values concatenate to ",", which
                            // the Replace empties, so such a row drops to the pre-formatted
                            // reference branch below.
                            if (!currentSqlReader.IsDBNull(OriginDocReferenceOrdinal) && !String.IsNullOrEmpty(currentSqlReader.GetString(OriginDocReferenceOrdinal).Replace(",", ""))) {
                                // Each comma-separated piece is handed to
                                // ExternalDocumentPrimaryKey as ConcatenatedString. OriginatingON
                                // is then rebuilt as "KeyId Series/Number". Every reference in
                                // this branch takes the matching comma-separated piece of the
                                // OrderDate column through the current culture's date parsing.
                                // GROUP_CONCAT skips NULL dates, so when the counts differ, or the
                                // piece is empty, the date is left unset. A value that does not
                                // parse throws and ends the call with null.
                                string[] OriginDocReferenceSplit = currentSqlReader.GetString(OriginDocReferenceOrdinal).Split(',');
                                // Read through the indexer and ToString rather than GetString. A
                                // NULL OrderDate therefore becomes an empty string that splits
                                // into one empty piece, and with a single reference the date is
                                // just skipped instead of throwing.
                                string[] OrderDateParts = currentSqlReader["OrderDate"].ToString().Split(',');
                                // One OrderReference per comma-separated origin. Three origins
                                // joined as "A,B,C" give three entries, in the order GROUP_CONCAT
                                // produced them.
                                for (int i = 0; i < OriginDocReferenceSplit.Length; i++) {
                                    // A new key object per piece. Its KeyId, Series and Number are
                                    // read back on the next lines to build the display reference.
                                    var partes = new RalnoRa.Entities.CommonStructures.ExternalDocumentPrimaryKey() {
                                        ConcatenatedString = OriginDocReferenceSplit[i].ToString()
                                    };
                                    var orderref = new RalnoRa.Entities.CommonStructures.OrderReference();
                                    // Gives the same "KeyId Series/Number" layout that the SQL
                                    // builds for OriginXDReference, so both branches hand callers
                                    // references of one shape. For example, KeyId "FT", Series 2
                                    // and Number 15 give "FT 2/15".
                                    orderref.OriginatingON = partes.KeyId + " " + partes.Series + "/" + partes.Number.ToString();
                                    // Dates are matched to references by position. This is only
                                    // trusted when both lists have the same number of pieces;
                                    // otherwise every reference in the row is left without a date.
                                    if (OrderDateParts.Length == OriginDocReferenceSplit.Length && !String.IsNullOrEmpty(OrderDateParts[i]))
                                        orderref.OrderDate = Convert.ToDateTime(OrderDateParts[i]);
                                    // The list is only created on the first reference. A line
                                    // without references keeps whatever value a new DocumentBodyBE
                                    // holds for this property.
                                    if (dbbelast.OrderReferences == null)
                                        dbbelast.OrderReferences = new List<RalnoRa.Entities.CommonStructures.OrderReference>();
                                    dbbelast.OrderReferences.Add(orderref);
                                }
                            }
                            else if (!currentSqlReader.IsDBNull(OriginXDReferenceOrdinal) && !currentSqlReader.IsDBNull(OrderDateOrdinal)) {
                                // Fallback when the header DocReference gave nothing. The origin
                                // text here was already put in "KeyId Serie/Number" form by the
                                // dialect-specific concatenation in the SQL, and it is used
                                // unchanged.
                                string[] OriginXDReferenceSplit = currentSqlReader.GetString(OriginXDReferenceOrdinal).Split(',');
                                // Both columns were checked for NULL by the else-if, so GetString
                                // is used directly here.
                                string[] OrderDateSplit = currentSqlReader.GetString(OrderDateOrdinal).Split(',');
                                // Same positional pairing as the first branch. Here the references
                                // come from the OriginDH join and the dates from the OriginDB
                                // join, both through the same DocumentsReferences rows.
                                for (int i = 0; i < OriginXDReferenceSplit.Length; i++) {
                                    var orderref = new RalnoRa.Entities.CommonStructures.OrderReference();
                                    // Stored unchanged, since the SQL already produced the final
                                    // text.
                                    orderref.OriginatingON = OriginXDReferenceSplit[i];
                                    // Unlike the first branch, there is no empty-piece check. When
                                    // the counts match, every piece must parse as a date in the
                                    // current culture, and one that does not throws, ending the
                                    // call with null.
                                    if (OrderDateSplit.Length == OriginXDReferenceSplit.Length)
                                        orderref.OrderDate = Convert.ToDateTime(OrderDateSplit[i]);
                                    // Same lazy creation as in the first branch, so the two
                                    // branches never both add to one line.
                                    if (dbbelast.OrderReferences == null)
                                        dbbelast.OrderReferences = new List<RalnoRa.Entities.CommonStructures.OrderReference>();
                                    dbbelast.OrderReferences.Add(orderref);
                                }
                            }

                            // Added only after all columns and references are mapped. A row that
                            // throws partway is never added, because the whole call returns null
                            // instead.
                            dbbcollection.Add(dbbelast);
                        }
                        // The reader is closed inside the using before returning. The using block
                        // still calls Dispose again as control leaves it.
                        if (!currentSqlReader.IsClosed) {
                            currentSqlReader.Close();
                            currentSqlReader.Dispose();
                        }
                        // The normal result: one element per row read, in Id order.
                        return dbbcollection;
                    }
                    // Reached when the reader is null or has no rows. Callers get an empty list,
                    // not null.
                    return dbbcollection;
                }
            }
            catch (Exception ec) {
                // release data reader objects first if exception occur
                if (currentSqlReader != null && !currentSqlReader.IsClosed) {
                    // The reader can be open here when a getter or a date parse fails mid-loop.
                    // The using has already disposed it by the time the catch runs, and the
                    // IsClosed check covers a reader already closed.
                    currentSqlReader.Close();
                    currentSqlReader.Dispose();
                }
                // Only written when at least one row was started. The values are whatever had been
                // mapped so far. For example, Id 57, type 3, series 2 and number 15 log as
                // "LASTBODY ID: 57 - 3 2/15".
                if (dbbelast != null)
                    Log.Write("LASTBODY ID: " + dbbelast.Id.ToString() + " - " + dbbelast.DocumentTypeId.ToString() + " " + dbbelast.SerieId.ToString() + "/" + dbbelast.Number.ToString());
                // The exception itself is logged after the row identifiers, including failures in
                // building or running the query where no row was read.
                Log.Write(ec);
                // Null marks failure for the whole range. No partial list is returned, even if
                // many rows were mapped before the error.
                return null;
            }
        }
    }
}
