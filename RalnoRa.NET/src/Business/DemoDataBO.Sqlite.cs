/*
 * Builds the SQLite seed script for a new demo database and returns it as a list of SQL strings.
 * The business model in the DemoDataBE decides which tax rates, document types, country code and
 * currencies go into the script. Nothing here opens a connection or runs SQL, so the caller has to
 * execute each string itself, in list order. Every insert uses INSERT OR IGNORE, so a row that
 * would break a primary-key or unique constraint is dropped silently and the batch goes on. For
 * most models outside the PT_AT, PT_AO, PT_MZ and ES_ES cases, the country code is read from
 * XDLicence.ClientCountryCode through Localization.GetCountryCode.
 */
using System;
using System.Collections.Generic;
using System.IO;
using RalnoRa.Utils;
using RalnoRa.Entities;

namespace RalnoRa.Business
{
    public partial class DemoDataBO
    {
        //---------------------------------------------------------------------
        public List<string> GetBusinessInitializationSQLITE(DemoDataBE demo)
        {
            // The list is the whole result. It is never null, and it is never empty because every
            // branch of the outer switch adds at least four strings: four for PT_MZ, ES_ES, EN_UK,
            // FR_FR and the default, five for PT_AT and PT_AO, seven for IT_IT and nine for
            // BR_SPAULO. Many elements hold several statements separated by semicolons. Whatever
            // runs them must execute the full text of each string, not just its first statement,
            // or later rows in the same element are lost.
            var lstSQL = new List<string>();

            // demo is dereferenced here before anything else, so it must be non-null. Each case
            // ends in its own break and none falls through. A BusinessModel value that is not
            // named in any case goes to the default branch, which seeds a single 23% tax, a small
            // set of document types and the Euro.
            switch (demo.BusinessModelDemo)
            {
                // PT_AT is the only model with a nested switch. demo.TaxCountryRegion picks the
                // tax rows and the region text, while the document types, the XConfig update and
                // the currency that follow are the same for all of its regions.
                case BusinessModel.PT_AT:

                    // Holds the region text written to XConfig at the end of this case. It starts
                    // as "PT", and only the PTAC and PTMA branches replace it. So
                    // TaxCountryRegion.PT and any region not listed below both end with "PT".
                    var taxCountryPT = "PT";

                    // Only the tax rows and the region text depend on this value. The rates for
                    // the Normal, Reduzida and Intermédia rows (Ids 1 to 3) are 23/6/13 for PT,
                    // 18/4/9 for PTAC and 22/5/12 for PTMA, and Id 4 is the 0% exempt row in every
                    // branch.
                    switch (demo.TaxCountryRegion)
                    {
                        // Mainland rates. This branch alone fills ExemptionKeyId on both zero-rate
                        // rows.
                        case TaxCountryRegion.PT:
                            // Five rows with fixed Ids 1 to 5, all with TaxType 'IVA' and
                            // SyncStamp null. Ids 4 and 5 both have Tax 0 and TaxCode 'ISE' and
                            // differ only in Description, DocumentDescription and ExemptionKeyId
                            // ('M99' and 'M11'). INSERT OR IGNORE skips a row only on a constraint
                            // conflict. So if Id is the table's key, running the script again on
                            // an existing database keeps the old rates, even after the numbers
                            // here are edited.
                            lstSQL.Add(" INSERT OR IGNORE INTO XConfigTaxes (Id, Description, Tax, DocumentDescription, TaxCode, SyncStamp, TaxType, ExemptionKeyId) VALUES (1, 'Normal', 23, '', 'NOR', null, 'IVA', '');" +
                                " INSERT OR IGNORE INTO XConfigTaxes (Id, Description, Tax, DocumentDescription, TaxCode, SyncStamp, TaxType, ExemptionKeyId) VALUES (2, 'Reduzida', 6, '', 'RED', null, 'IVA', '');" +
                                " INSERT OR IGNORE INTO XConfigTaxes (Id, Description, Tax, DocumentDescription, TaxCode, SyncStamp, TaxType, ExemptionKeyId) VALUES (3, 'Intermédia', 13, '', 'INT', null, 'IVA', '');" +
                                " INSERT OR IGNORE INTO XConfigTaxes (Id, Description, Tax, DocumentDescription, TaxCode, SyncStamp, TaxType, ExemptionKeyId) VALUES (4, 'Isenta', 0, 'Não sujeito; não tributado (ou similar', 'ISE', null, 'IVA', 'M99');" +
                                " INSERT OR IGNORE INTO XConfigTaxes (Id, Description, Tax, DocumentDescription, TaxCode, SyncStamp, TaxType, ExemptionKeyId) VALUES (5, 'Tabaco', 0, 'Regime particular do tabaco', 'ISE', null, 'IVA', 'M11'); ");
                            // taxCountryPT keeps its starting value "PT" on this path.
                            break;

                        // Azores branch. It has four rows only, with no tobacco row at Id 5.
                        case TaxCountryRegion.PTAC:
                            // Rates 18, 4 and 9 go on Ids 1 to 3, and Id 4 is the 0% exempt row
                            // with an empty ExemptionKeyId. The TaxCode values NOR, RED, INT and
                            // ISE are the same as on the mainland, so only the Tax column changes
                            // between regions.
                            lstSQL.Add(" INSERT OR IGNORE INTO XConfigTaxes (Id, Description, Tax, DocumentDescription, TaxCode, SyncStamp, TaxType, ExemptionKeyId) VALUES (1, 'Normal', 18, '', 'NOR', null, 'IVA', '');" +
                                " INSERT OR IGNORE INTO XConfigTaxes (Id, Description, Tax, DocumentDescription, TaxCode, SyncStamp, TaxType, ExemptionKeyId) VALUES (2, 'Reduzida', 4, '', 'RED', null, 'IVA', '');" +
                                " INSERT OR IGNORE INTO XConfigTaxes (Id, Description, Tax, DocumentDescription, TaxCode, SyncStamp, TaxType, ExemptionKeyId) VALUES (3, 'Intermédia', 9, '', 'INT', null, 'IVA', '');" +
                                " INSERT OR IGNORE INTO XConfigTaxes (Id, Description, Tax, DocumentDescription, TaxCode, SyncStamp, TaxType, ExemptionKeyId) VALUES (4, 'Isenta', 0, 'Não sujeito; não tributado (ou similar)', 'ISE', null, 'IVA', ''); ");
                            // Assigned after the insert and read by the XConfig update further
                            // down. The hyphenated text "PT-AC", not the enum name PTAC, is what
                            // lands in XConfig.TaxCountryRegion.
                            taxCountryPT = "PT-AC";
                            break;

                        // Madeira branch, built the same way as the Azores branch: four rows and
                        // its own region text.
                        case TaxCountryRegion.PTMA:
                            // Rates 22, 5 and 12 go on Ids 1 to 3, and Id 4 is the 0% exempt row
                            // with an empty ExemptionKeyId.
                            lstSQL.Add(" INSERT OR IGNORE INTO XConfigTaxes (Id, Description, Tax, DocumentDescription, TaxCode, SyncStamp, TaxType, ExemptionKeyId) VALUES (1, 'Normal', 22, '', 'NOR', null, 'IVA', '');" +
                                " INSERT OR IGNORE INTO XConfigTaxes (Id, Description, Tax, DocumentDescription, TaxCode, SyncStamp, TaxType, ExemptionKeyId) VALUES (2, 'Reduzida', 5, '', 'RED', null, 'IVA', '');" +
                                " INSERT OR IGNORE INTO XConfigTaxes (Id, Description, Tax, DocumentDescription, TaxCode, SyncStamp, TaxType, ExemptionKeyId) VALUES (3, 'Intermédia', 12, '', 'INT', null, 'IVA', '');" +
                                " INSERT OR IGNORE INTO XConfigTaxes (Id, Description, Tax, DocumentDescription, TaxCode, SyncStamp, TaxType, ExemptionKeyId) VALUES (4, 'Isenta', 0, 'Não sujeito; não tributado (ou similar)', 'ISE', null, 'IVA', ''); ");
                            // Written to XConfig as "PT-MA" by the update after the document
                            // types.
                            taxCountryPT = "PT-MA";
                            break;

                        // Any TaxCountryRegion value not listed above ends up here and gets the
                        // mainland rates, with taxCountryPT left at "PT".
                        default:
                            // Same five rows and rates as the PT branch, Ids 1 to 5 at
                            // 23/6/13/0/0. The one difference is that ExemptionKeyId is '' on both
                            // zero-rate rows instead of 'M99' and 'M11'. The leading " " that is
                            // joined to the first insert only adds a space before the SQL.
                            lstSQL.Add(" " +
                                "INSERT OR IGNORE INTO XConfigTaxes (Id, Description, Tax, DocumentDescription, TaxCode, SyncStamp, TaxType, ExemptionKeyId) VALUES (1, 'Normal', 23, '', 'NOR', null, 'IVA', '');" +
                                " INSERT OR IGNORE INTO XConfigTaxes (Id, Description, Tax, DocumentDescription, TaxCode, SyncStamp, TaxType, ExemptionKeyId) VALUES (2, 'Reduzida', 6, '', 'RED', null, 'IVA', '');" +
                                " INSERT OR IGNORE INTO XConfigTaxes (Id, Description, Tax, DocumentDescription, TaxCode, SyncStamp, TaxType, ExemptionKeyId) VALUES (3, 'Intermédia', 13, '', 'INT', null, 'IVA', '');" +
                                " INSERT OR IGNORE INTO XConfigTaxes (Id, Description, Tax, DocumentDescription, TaxCode, SyncStamp, TaxType, ExemptionKeyId) VALUES (4, 'Isenta', 0, 'Não sujeito; não tributado (ou similar', 'ISE', null, 'IVA', '');" +
                                " INSERT OR IGNORE INTO XConfigTaxes (Id, Description, Tax, DocumentDescription, TaxCode, SyncStamp, TaxType, ExemptionKeyId) VALUES (5, 'Tabaco', 0, 'Regime particular do tabaco', 'ISE', null, 'IVA', ''); ");

                            // No change to taxCountryPT, so this path also writes "PT".
                            break;
                    }

                    // First shared batch: fourteen sales-side document types, none with an
                    // explicit Id. Twelve have EntityType 1. The last two, 'Talão de Desconto'
                    // (VCH) and 'Desconto Pontos' (DCP), have EntityType 0 and list four extra
                    // columns; their VoucherExpirationDays/VoucherDeductibleAfter values are 365/1
                    // and 365/30. 'Fatura Simplificada' caps LimitValue, NifLimit and
                    // FullInfoLimit at 100, where most rows use 9999999. 'Orçamento' is the only
                    // row in this batch with CertificationPT 0, and 'Nota de Encomenda' the only
                    // one with StockBehaviour 1. Because no Id is given, whether a rerun skips
                    // these rows depends only on the table's own unique constraints.
                    lstSQL.Add(" INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,SyncStamp,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour) VALUES (1,'Fatura',1,2,'FAC',0,1,'FT',0,1,9999999.000000,0.000000,0.000000,NULL,'2015-02-06 17:35:33',0,0,0,3,'Default',0,0,1,0);" +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,SyncStamp,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour) VALUES (1,'Subtotal',0,0,'SUB',0,0,'CM',0,1,9999999.000000,9999999.000000,9999999.000000,NULL,'2015-02-06 17:35:33',0,0,0,3,'Default',1,0,1,0);" +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,SyncStamp,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour) VALUES (1,'Fatura Recibo',0,2,'FR',0,1,'FR',0,1,9999999.000000,0.000000,0.000000,NULL,'2015-02-06 17:35:33',0,0,0,3,'Default',0,0,1,0);" +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,SyncStamp,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour) VALUES (1,'Nota Débito',1,2,'ND',0,1,'ND',0,1,9999999.000000,0.000000,0.000000,NULL,'2015-02-06 17:44:31',0,0,0,3,'Default',0,0,1,0);" +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,SyncStamp,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour) VALUES (1,'Nota Crédito',2,1,'NC',0,2,'NC',0,1,9999999.000000,0.000000,0.000000,NULL,'2015-02-06 17:44:12',0,0,0,3,'Default',0,0,1,0);" +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,SyncStamp,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour) VALUES (1,'Guia Remessa',0,2,'GR',0,0,'GR',0,1,9999999.000000,0.000000,0.000000,NULL,'2015-02-06 17:54:29',0,0,0,3,'Default',0,0,1,0);" +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,SyncStamp,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour) VALUES (1,'Guia Transporte',0,2,'GT',0,0,'GT',0,1,9999999.000000,0.000000,0.000000,NULL,'2015-02-06 17:35:33',0,0,0,3,'Default',0,0,1,0);" +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,SyncStamp,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour) VALUES (1,'Fatura Simplificada',1,2,'FS',0,1,'FS',0,1,100.000000,100.000000,100.000000,NULL,'2015-02-06 17:35:33',0,0,0,3,'Default',1,0,1,0);" +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,SyncStamp,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour) VALUES (1,'Recibo Cliente',2,0,'REC',2,1,'RE',0,1,9999999.000000,0.000000,0.000000,NULL,'2015-02-06 17:54:59',0,0,0,3,'Default',1,0,1,0);" +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,SyncStamp,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour) VALUES (1,'Fatura Proforma',0,0,'FPF',0,0,'FPF',0,1,9999999.000000,0.000000,0.000000,NULL,'2015-02-06 17:55:25',0,0,0,3,'Default',0,0,1,0);" +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,SyncStamp,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour) VALUES (1,'Orçamento',0,0,'ORC',0,0,'ORC',0,0,9999999.000000,0.000000,0.000000,NULL,'2015-02-06 17:35:33',0,0,0,3,'Default',0,0,1,0);" +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,SyncStamp,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour) VALUES (1,'Nota de Encomenda',0,1,'NE',0,0,'NE',0,1,9999999.000000,0.000000,0.000000,NULL,'2015-02-06 17:55:47',0,0,0,3,'Default',0,0,1,1);" +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType, Description, CheckingAccountFlow, StockFlow, KeyId, DocumentType, CashierFlow, InvoiceType, PrintSystemType, CertificationPT, LimitValue, NifLimit, FullInfoLimit, ReplacementDocumentTypeId, SyncStamp, GlobalDocument, KeepPDF, Keep, Instances, ReportLayout, IsTaxIncluded, SendEmail, IsValued, StockBehaviour, DefaultEntityType, VoucherExpirationDays, VoucherDeductibleAfter, ExtraTableRequired) VALUES (0,'Talão de Desconto',0,0,'VCH',0,1,'VCH',0,1,9999999.000000,9999999.000000,9999999.000000,null,'2015-10-14 17:41:34',0,0,0,1,'Default',0,0,1,0,0,365,1,0);" +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType, Description, CheckingAccountFlow, StockFlow, KeyId, DocumentType, CashierFlow, InvoiceType, PrintSystemType, CertificationPT, LimitValue, NifLimit, FullInfoLimit, ReplacementDocumentTypeId, SyncStamp, GlobalDocument, KeepPDF, Keep, Instances, ReportLayout, IsTaxIncluded, SendEmail, IsValued, StockBehaviour, DefaultEntityType, VoucherExpirationDays, VoucherDeductibleAfter, ExtraTableRequired) VALUES (0,'Desconto Pontos',0,0,'DCP',2,0,'DCP',0,1,0.000000,0.000000,0.000000,null,'2015-10-14 15:15:37',0,0,0,1,'Default',0,0,1,0,0,365,30,0);");

                    // Second shared batch of sixteen rows. Ten 'V/' rows have DocumentType 1, and
                    // 'V/Pagamento a Fornecedor' has 2 with InvoiceType 'PF'. Each 'V/' row
                    // mirrors its sales counterpart's CheckingAccountFlow, StockFlow and
                    // CashierFlow. For example, Fatura is 1,2,1 while V/Fatura is 2,1,2, and Nota
                    // Crédito is 2,1,2 while V/Nota Crédito is 1,2,1. The five stock rows (EDS,
                    // SDS, TDA, CT, INV) have DocumentType 3, share InvoiceType 'DIS', have zero
                    // checking-account and cashier flow, and take StockFlow 1 to 5 in that order.
                    lstSQL.Add("" +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,SyncStamp,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour) VALUES (1,'V/Fatura',2,1,'FTF',1,2,'FTF',0,1,9999999.000000,0.000000,0.000000,NULL,'2015-02-06 17:56:15',0,0,0,3,'00000000-0000-0000-0000-000000000000',0,0,1,0);" +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,SyncStamp,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour) VALUES (1,'V/Fatura Recibo',2,1,'FRF',1,2,'FRF',0,1,9999999.000000,0.000000,0.000000,NULL,'2015-02-06 17:40:29',0,0,0,3,'00000000-0000-0000-0000-000000000000',0,0,1,0);" +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,SyncStamp,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour) VALUES (1,'V/Nota Débito',2,1,'NDF',1,2,'NDF',0,1,9999999.000000,0.000000,0.000000,NULL,'2015-02-06 17:43:05',0,0,0,3,'00000000-0000-0000-0000-000000000000',0,0,1,0);" +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,SyncStamp,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour) VALUES (1,'V/Nota Crédito',1,2,'NCF',1,1,'NCF',0,1,9999999.000000,0.000000,0.000000,NULL,'2015-02-06 17:43:20',0,0,0,3,'00000000-0000-0000-0000-000000000000',0,0,1,0);" +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,SyncStamp,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour) VALUES (1,'V/Guia Remessa',0,1,'GRF',1,0,'GRF',0,1,9999999.000000,0.000000,0.000000,NULL,'2015-02-06 17:57:18',0,0,0,3,'00000000-0000-0000-0000-000000000000',0,0,1,0);" +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,SyncStamp,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour) VALUES (1,'V/Guia Transporte',0,1,'GTF',1,0,'GTF',0,1,9999999.000000,0.000000,0.000000,NULL,'2015-02-06 17:57:42',0,0,0,3,'00000000-0000-0000-0000-000000000000',0,0,1,0);" +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,SyncStamp,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour) VALUES (1,'V/Fatura Simplificada',2,1,'FSF',1,2,'FSF',0,1,100.000000,100.000000,100.000000,NULL,'2015-02-06 17:58:02',0,0,0,3,'00000000-0000-0000-0000-000000000000',1,0,1,0);" +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,SyncStamp,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour) VALUES (1,'V/Pagamento a Fornecedor',1,0,'REF',2,2,'PF',0,1,9999999.000000,0.000000,0.000000,NULL,'2015-02-06 17:58:27',0,0,0,3,'00000000-0000-0000-0000-000000000000',1,0,1,0);" +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,SyncStamp,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour) VALUES (1,'V/Fatura Proforma',0,0,'FFF',1,0,'FFF',0,1,9999999.000000,0.000000,0.000000,NULL,'2015-02-06 17:59:02',0,0,0,3,'00000000-0000-0000-0000-000000000000',0,0,1,0);" +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,SyncStamp,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour) VALUES (1,'V/Orçamento',0,0,'ORF',1,0,'ORF',0,1,9999999.000000,0.000000,0.000000,NULL,'2015-02-06 17:59:14',0,0,0,3,'00000000-0000-0000-0000-000000000000',0,0,1,0);" +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,SyncStamp,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour) VALUES (1,'V/Nota de Encomenda',0,1,'NEF',1,0,'NEF',0,1,9999999.000000,0.000000,0.000000,NULL,'2015-02-06 17:59:25',0,0,0,3,'00000000-0000-0000-0000-000000000000',0,0,1,1);" +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,SyncStamp,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour) VALUES (1,'Entrada de Stock',0,1,'EDS',3,0,'DIS',0,1,9999999.000000,0.000000,0.000000,NULL,'2015-02-06 18:00:27',0,0,0,3,'00000000-0000-0000-0000-000000000000',0,0,1,0);" +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,SyncStamp,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour) VALUES (1,'Saída de Stock',0,2,'SDS',3,0,'DIS',0,1,9999999.000000,0.000000,0.000000,NULL,'2015-02-06 18:00:37',0,0,0,3,'00000000-0000-0000-0000-000000000000',0,0,1,0);" +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,SyncStamp,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour) VALUES (1,'Tranferência de Armazém',0,3,'TDA',3,0,'DIS',0,1,9999999.000000,0.000000,0.000000,NULL,'2015-02-06 18:00:47',0,0,0,3,'00000000-0000-0000-0000-000000000000',0,0,1,0);" +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,SyncStamp,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour) VALUES (1,'Contagem',0,4,'CT',3,0,'DIS',0,1,9999999.000000,0.000000,0.000000,NULL,'2015-02-06 17:35:46',0,0,0,3,'00000000-0000-0000-0000-000000000000',0,0,1,0);" +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,SyncStamp,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour) VALUES (1,'Inventário',0,5,'INV',3,0,'DIS',0,1,9999999.000000,0.000000,0.000000,NULL,'2015-02-06 18:01:02',0,0,0,3,'00000000-0000-0000-0000-000000000000',0,0,1,0); ");

                    // taxCountryPT can only be one of the three literals set above ("PT", "PT-AC",
                    // "PT-MA"), so it is concatenated without the quote doubling used for the
                    // licence-derived codes in other cases. The UPDATE has no WHERE clause, so
                    // every XConfig row gets the value. On an empty XConfig it changes nothing and
                    // raises no error.
                    lstSQL.Add("UPDATE XConfig SET TaxCountryRegion = '" + taxCountryPT + "';");
                    // The Euro goes in with Id 1, rate 1 and SymbolPosition 1. SQLite evaluates
                    // datetime('now') when the statement runs and returns UTC, so Date records the
                    // time the script was executed, not the time this method built it.
                    lstSQL.Add("INSERT OR IGNORE INTO XConfigCurrency (Id, Description, EuroConvertionRate, Symbol, SymbolPosition, KeyId, Date) VALUES (1, 'Euro', 1, '€', 1, 'EUR', datetime('now')); ");
                    // Ends PT_AT with five list elements: taxes, sales documents, purchase and
                    // stock documents, the region update and the currency.
                    break;

                // PT_AO has no region switch. It writes the fixed region 'AO' and seeds two
                // currencies instead of one.
                case BusinessModel.PT_AO:

                    // Two tax rows. Row 1 (14% Normal) does not list ExemptionKeyId and so takes
                    // the column default. Row 2 ('Não sujeito', 0%) uses TaxType 'NS' instead of
                    // 'IVA' and ExemptionKeyId 'M04'. Neither row sets SyncStamp.
                    lstSQL.Add("INSERT OR IGNORE INTO XConfigTaxes (Id, Description, Tax, DocumentDescription, TaxCode, TaxType) VALUES (1, 'Normal', 14, '', 'NOR', 'IVA'); " +
                        "INSERT OR IGNORE INTO XConfigTaxes (Id, Description, Tax, DocumentDescription, TaxCode, TaxType, ExemptionKeyId) VALUES (2, 'Não sujeito', 0, 'IVA-Regime de não sujeição', 'NS', 'NS', 'M04'); ");

                    // Ten document types in one string. Most values are quoted text such as '1' or
                    // '9999999'. SQLite stores such text as a number only in a column with numeric
                    // affinity, so each column's declared type decides what the row holds. The
                    // "\r\n\t" runs and verbatim line breaks sit between statements and are only
                    // whitespace to the parser. Compared with PT_AT, the eight regular rows have
                    // CertificationPT '0' while VCH and DCP keep 1, and Nota Débito has StockFlow
                    // '0' instead of 2.
                    lstSQL.Add("INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType, Description, CheckingAccountFlow, StockFlow, KeyId, DocumentType, CashierFlow, InvoiceType, PrintSystemType, CertificationPT, LimitValue, NifLimit, FullInfoLimit, ReplacementDocumentTypeId, GlobalDocument, IsTaxIncluded) VALUES ('1', 'Fatura', '1', '2', 'FAC', '0', '1', 'FT', '0', '0', '9999999', '9999999', '9999999', NULL, '0', 0);" +
                                    "\r\n\t\t\t\t\t                INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType, Description, CheckingAccountFlow, StockFlow, KeyId, DocumentType, CashierFlow, InvoiceType, PrintSystemType, CertificationPT, LimitValue, NifLimit, FullInfoLimit, ReplacementDocumentTypeId, GlobalDocument, IsTaxIncluded) VALUES ('1', 'Subtotal', '0', '0', 'SUB', '0', '0', 'CM', '0', '0', '9999999', '9999999', '9999999', NULL, '0', 1);" +
                                    "\r\n                                    INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType, Description, CheckingAccountFlow, StockFlow, KeyId, DocumentType, CashierFlow, InvoiceType, PrintSystemType, CertificationPT, LimitValue, NifLimit, FullInfoLimit, ReplacementDocumentTypeId, GlobalDocument, IsTaxIncluded) VALUES ('1', 'Fatura Recibo', '0', '2', 'FR', '0', '1', 'FR', '0', '0', '9999999', '9999999', '9999999', NULL, '0', '0');" +
                                    "                                     \r\n                                    INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType, Description, CheckingAccountFlow, StockFlow, KeyId, DocumentType, CashierFlow, InvoiceType, PrintSystemType, CertificationPT, LimitValue, NifLimit, FullInfoLimit, ReplacementDocumentTypeId, GlobalDocument, IsTaxIncluded) VALUES ('1', 'Nota Débito', '1', '0', 'ND', '0', '1', 'ND', '0', '0', '9999999', '0', '0', NULL,'0', 0);" +
                                    "\r\n\t\t\t\t\t                INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType, Description, CheckingAccountFlow, StockFlow, KeyId, DocumentType, CashierFlow, InvoiceType, PrintSystemType, CertificationPT, LimitValue, NifLimit, FullInfoLimit, ReplacementDocumentTypeId, GlobalDocument, IsTaxIncluded) VALUES ('1', 'Nota Crédito', '2', '0', 'NC', '0', '2', 'NC', '0', '0', '9999999', '0', '0', NULL,'0', 0);" +
                                    "\r\n\t\t\t\t\t                INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType, Description, CheckingAccountFlow, StockFlow, KeyId, DocumentType, CashierFlow, InvoiceType, PrintSystemType, CertificationPT, LimitValue, NifLimit, FullInfoLimit, ReplacementDocumentTypeId, GlobalDocument, IsTaxIncluded) VALUES ('1', 'Guia Remessa', '0', '2', 'GR', '0', '0', 'GR', '0', '0', '9999999', '0', '0', NULL,'0', 0);" +
                                    "\r\n\t\t\t\t\t                INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType, Description, CheckingAccountFlow, StockFlow, KeyId, DocumentType, CashierFlow, InvoiceType, PrintSystemType, CertificationPT, LimitValue, NifLimit, FullInfoLimit, ReplacementDocumentTypeId, GlobalDocument, IsTaxIncluded) VALUES ('1', 'Guia Transporte', '0', '2', 'GT', '0', '0', 'GT', '0', '0', '9999999', '0', '0', NULL,'0', 0);" +
                                    "\r\n\t\t\t\t\t                INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType, Description, CheckingAccountFlow, StockFlow, KeyId, DocumentType, CashierFlow, InvoiceType, PrintSystemType, CertificationPT, LimitValue, NifLimit, FullInfoLimit, ReplacementDocumentTypeId, GlobalDocument, IsTaxIncluded) VALUES ('1', 'Recibo Cliente', '2', '0', 'REC', '2', '1', 'RE', '0', '0', '9999999', '0', '0', NULL,'0', 1);\t\t\t\t\t                " +
                                    @"
								INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType, Description, CheckingAccountFlow, StockFlow, KeyId, DocumentType, CashierFlow, InvoiceType, PrintSystemType, CertificationPT, LimitValue, NifLimit, FullInfoLimit, ReplacementDocumentTypeId, SyncStamp, GlobalDocument, KeepPDF, Keep, Instances, ReportLayout, IsTaxIncluded, SendEmail, IsValued, StockBehaviour, DefaultEntityType, VoucherExpirationDays, VoucherDeductibleAfter, ExtraTableRequired) VALUES (0,'Talão de Desconto',0,0,'VCH',0,1,'VCH',0,1,9999999.000000,9999999.000000,9999999.000000,null,'2015-10-14 17:41:34',0,0,0,1,'00000000-0000-0000-0000-000000000000',0,0,1,0,0,365,1,0);" +
                                    @"
								INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType, Description, CheckingAccountFlow, StockFlow, KeyId, DocumentType, CashierFlow, InvoiceType, PrintSystemType, CertificationPT, LimitValue, NifLimit, FullInfoLimit, ReplacementDocumentTypeId, SyncStamp, GlobalDocument, KeepPDF, Keep, Instances, ReportLayout, IsTaxIncluded, SendEmail, IsValued, StockBehaviour, DefaultEntityType, VoucherExpirationDays, VoucherDeductibleAfter, ExtraTableRequired) VALUES (0,'Desconto Pontos',0,0,'DCP',2,0,'DCP',0,1,0.000000,0.000000,0.000000,null,'2015-10-14 15:15:37',0,0,0,1,'00000000-0000-0000-0000-000000000000',0,0,1,0,0,365,30,0); ");
                    // The same sixteen purchase and stock rows as PT_AT's second batch, with
                    // identical flow, DocumentType and InvoiceType values. The column list leaves
                    // out SyncStamp, so each of these rows gets that column's default. The sales
                    // rows above do not name SyncStamp either.
                    lstSQL.Add(" INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour) VALUES (1,'V/Fatura',2,1,'FTF',1,2,'FTF',0,1,9999999.000000,0.000000,0.000000,NULL,0,0,0,3,'00000000-0000-0000-0000-000000000000',0,0,1,0);" +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour) VALUES (1,'V/Fatura Recibo',2,1,'FRF',1,2,'FRF',0,1,9999999.000000,0.000000,0.000000,NULL,0,0,0,3,'00000000-0000-0000-0000-000000000000',0,0,1,0);" +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour) VALUES (1,'V/Nota Débito',2,1,'NDF',1,2,'NDF',0,1,9999999.000000,0.000000,0.000000,NULL,0,0,0,3,'00000000-0000-0000-0000-000000000000',0,0,1,0);" +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour) VALUES (1,'V/Nota Crédito',1,2,'NCF',1,1,'NCF',0,1,9999999.000000,0.000000,0.000000,NULL,0,0,0,3,'00000000-0000-0000-0000-000000000000',0,0,1,0);" +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour) VALUES (1,'V/Guia Remessa',0,1,'GRF',1,0,'GRF',0,1,9999999.000000,0.000000,0.000000,NULL,0,0,0,3,'00000000-0000-0000-0000-000000000000',0,0,1,0);" +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour) VALUES (1,'V/Guia Transporte',0,1,'GTF',1,0,'GTF',0,1,9999999.000000,0.000000,0.000000,NULL,0,0,0,3,'00000000-0000-0000-0000-000000000000',0,0,1,0);" +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour) VALUES (1,'V/Pagamento a Fornecedor',1,0,'REF',2,2,'PF',0,1,9999999.000000,0.000000,0.000000,NULL,0,0,0,3,'00000000-0000-0000-0000-000000000000',1,0,1,0);" +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour) VALUES (1,'V/Fatura Proforma',0,0,'FFF',1,0,'FFF',0,1,9999999.000000,0.000000,0.000000,NULL,0,0,0,3,'00000000-0000-0000-0000-000000000000',0,0,1,0);" +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour) VALUES (1,'V/Orçamento',0,0,'ORF',1,0,'ORF',0,1,9999999.000000,0.000000,0.000000,NULL,0,0,0,3,'00000000-0000-0000-0000-000000000000',0,0,1,0);" +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour) VALUES (1,'V/Nota de Encomenda',0,1,'NEF',1,0,'NEF',0,1,9999999.000000,0.000000,0.000000,NULL,0,0,0,3,'00000000-0000-0000-0000-000000000000',0,0,1,1);" +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour) VALUES (1,'Entrada de Stock',0,1,'EDS',3,0,'DIS',0,1,9999999.000000,0.000000,0.000000,NULL,0,0,0,3,'00000000-0000-0000-0000-000000000000',0,0,1,0);" +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour) VALUES (1,'Saída de Stock',0,2,'SDS',3,0,'DIS',0,1,9999999.000000,0.000000,0.000000,NULL,0,0,0,3,'00000000-0000-0000-0000-000000000000',0,0,1,0);" +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour) VALUES (1,'Tranferência de Armazém',0,3,'TDA',3,0,'DIS',0,1,9999999.000000,0.000000,0.000000,NULL,0,0,0,3,'00000000-0000-0000-0000-000000000000',0,0,1,0);" +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour) VALUES (1,'Contagem',0,4,'CT',3,0,'DIS',0,1,9999999.000000,0.000000,0.000000,NULL,0,0,0,3,'00000000-0000-0000-0000-000000000000',0,0,1,0);" +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour) VALUES (1,'Inventário',0,5,'INV',3,0,'DIS',0,1,9999999.000000,0.000000,0.000000,NULL,0,0,0,3,'00000000-0000-0000-0000-000000000000',0,0,1,0); ");
                    // A fixed literal, so no quote escaping is needed. Like every XConfig update
                    // here, it sets the column on all rows.
                    lstSQL.Add("UPDATE XConfig SET TaxCountryRegion = 'AO';");
                    // Two currencies: Kwanza (Id 1, KeyId AOA, symbol Kz, SymbolPosition 1) and
                    // Dólar (Id 2, USD, US$, SymbolPosition 0). Both have EuroConvertionRate '1'.
                    // Date is a fixed literal rather than datetime('now'), so the stored value is
                    // the same whenever the script runs.
                    lstSQL.Add("INSERT OR IGNORE INTO XConfigCurrency (Id, Description, EuroConvertionRate, Symbol, SymbolPosition, KeyId, Date) VALUES ('1', 'Kwanza', '1', 'Kz', '1', 'AOA', '2014-01-31 00:00:00');" +
                        "\r\n\t\t\t\t\t\t\t\t\t  INSERT OR IGNORE INTO XConfigCurrency (Id, Description, EuroConvertionRate, Symbol, SymbolPosition, KeyId, Date) VALUES ('2', 'Dólar', '1', 'US$', '0', 'USD', '2014-01-31 00:00:00');");
                    // Ends PT_AO with five list elements.
                    break;

                // PT_MZ has one document batch with no purchase or stock rows, and writes the
                // region 'MZ'.
                case BusinessModel.PT_MZ:

                    // Both taxes share one string: 17% Normal (NOR) and 0% Isento (ISE). TaxType
                    // and ExemptionKeyId are not listed, so they take their defaults, unlike the
                    // 'IVA' rows of PT_AT.
                    lstSQL.Add("INSERT OR IGNORE INTO XConfigTaxes (Id, Description, Tax, DocumentDescription, TaxCode) VALUES (1, 'Normal', 17, '', 'NOR'); INSERT OR IGNORE INTO XConfigTaxes (Id, Description, Tax, DocumentDescription, TaxCode) VALUES (2, 'Isento', 0, '', 'ISE'); ");

                    // Ten document types with the same quoted-number style as PT_AO. The list has
                    // no 'Fatura Recibo' row. In its place, 'Venda a Dinheiro' (VD) has EntityType
                    // '0', InvoiceType 'FS', IsTaxIncluded 1 and limits of '9999999'. The two
                    // voucher rows, VCH and DCP, are the same as in PT_AO.
                    lstSQL.Add("INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType, Description, CheckingAccountFlow, StockFlow, KeyId, DocumentType, CashierFlow, InvoiceType, PrintSystemType, CertificationPT, LimitValue, NifLimit, FullInfoLimit, ReplacementDocumentTypeId, GlobalDocument, IsTaxIncluded) VALUES ('1', 'Fatura', '1', '2', 'FAC', '0', '1', 'FT', '0', '0', '9999999', '9999999', '9999999', NULL, '0', 0);" +
                                    "\r\n\t\t\t\t\t                INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType, Description, CheckingAccountFlow, StockFlow, KeyId, DocumentType, CashierFlow, InvoiceType, PrintSystemType, CertificationPT, LimitValue, NifLimit, FullInfoLimit, ReplacementDocumentTypeId, GlobalDocument, IsTaxIncluded) VALUES ('1', 'Subtotal', '0', '0', 'SUB', '0', '0', 'CM', '0', '0', '9999999', '9999999', '9999999', NULL, '0', 1);" +
                                    "\r\n\t\t\t\t\t                INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType, Description, CheckingAccountFlow, StockFlow, KeyId, DocumentType, CashierFlow, InvoiceType, PrintSystemType, CertificationPT, LimitValue, NifLimit, FullInfoLimit, ReplacementDocumentTypeId, GlobalDocument, IsTaxIncluded) VALUES ('1', 'Nota Débito', '1', '0', 'ND', '0', '1', 'ND', '0', '0', '9999999', '0', '0', NULL,'0', 0);" +
                                    "\r\n\t\t\t\t\t                INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType, Description, CheckingAccountFlow, StockFlow, KeyId, DocumentType, CashierFlow, InvoiceType, PrintSystemType, CertificationPT, LimitValue, NifLimit, FullInfoLimit, ReplacementDocumentTypeId, GlobalDocument, IsTaxIncluded) VALUES ('1', 'Nota Crédito', '2', '0', 'NC', '0', '2', 'NC', '0', '0', '9999999', '0', '0', NULL,'0', 0);" +
                                    "\r\n\t\t\t\t\t                INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType, Description, CheckingAccountFlow, StockFlow, KeyId, DocumentType, CashierFlow, InvoiceType, PrintSystemType, CertificationPT, LimitValue, NifLimit, FullInfoLimit, ReplacementDocumentTypeId, GlobalDocument, IsTaxIncluded) VALUES ('1', 'Guia Remessa', '0', '2', 'GR', '0', '0', 'GR', '0', '0', '9999999', '0', '0', NULL,'0', 0);" +
                                    "\r\n\t\t\t\t\t                INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType, Description, CheckingAccountFlow, StockFlow, KeyId, DocumentType, CashierFlow, InvoiceType, PrintSystemType, CertificationPT, LimitValue, NifLimit, FullInfoLimit, ReplacementDocumentTypeId, GlobalDocument, IsTaxIncluded) VALUES ('1', 'Guia Transporte', '0', '2', 'GT', '0', '0', 'GT', '0', '0', '9999999', '0', '0', NULL,'0', 0);" +
                                    "\r\n\t\t\t\t\t                INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType, Description, CheckingAccountFlow, StockFlow, KeyId, DocumentType, CashierFlow, InvoiceType, PrintSystemType, CertificationPT, LimitValue, NifLimit, FullInfoLimit, ReplacementDocumentTypeId, GlobalDocument, IsTaxIncluded) VALUES ('1', 'Recibo Cliente', '2', '0', 'REC', '2', '1', 'RE', '0', '0', '9999999', '0', '0', NULL,'0', 1);" +
                                    "\r\n\t\t\t\t\t                INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType, Description, CheckingAccountFlow, StockFlow, KeyId, DocumentType, CashierFlow, InvoiceType, PrintSystemType, CertificationPT, LimitValue, NifLimit, FullInfoLimit, ReplacementDocumentTypeId, GlobalDocument, IsTaxIncluded) VALUES ('0', 'Venda a Dinheiro', '1', '2', 'VD', '0', '1', 'FS', '0', '0', '9999999', '9999999', '9999999', NULL,'0', 1);" +
                                    @"
								INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType, Description, CheckingAccountFlow, StockFlow, KeyId, DocumentType, CashierFlow, InvoiceType, PrintSystemType, CertificationPT, LimitValue, NifLimit, FullInfoLimit, ReplacementDocumentTypeId, SyncStamp, GlobalDocument, KeepPDF, Keep, Instances, ReportLayout, IsTaxIncluded, SendEmail, IsValued, StockBehaviour, DefaultEntityType, VoucherExpirationDays, VoucherDeductibleAfter, ExtraTableRequired) VALUES (0,'Talão de Desconto',0,0,'VCH',0,1,'VCH',0,1,9999999.000000,9999999.000000,9999999.000000,null,'2015-10-14 17:41:34',0,0,0,1,'00000000-0000-0000-0000-000000000000',0,0,1,0,0,365,1,0);" +
                                    @"
								INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType, Description, CheckingAccountFlow, StockFlow, KeyId, DocumentType, CashierFlow, InvoiceType, PrintSystemType, CertificationPT, LimitValue, NifLimit, FullInfoLimit, ReplacementDocumentTypeId, SyncStamp, GlobalDocument, KeepPDF, Keep, Instances, ReportLayout, IsTaxIncluded, SendEmail, IsValued, StockBehaviour, DefaultEntityType, VoucherExpirationDays, VoucherDeductibleAfter, ExtraTableRequired) VALUES (0,'Desconto Pontos',0,0,'DCP',2,0,'DCP',0,1,0.000000,0.000000,0.000000,null,'2015-10-14 15:15:37',0,0,0,1,'00000000-0000-0000-0000-000000000000',0,0,1,0,0,365,30,0);");
                    // Fixed region literal. The update has no WHERE clause.
                    lstSQL.Add("UPDATE XConfig SET TaxCountryRegion = 'MZ';");
                    // Metical (Id 1, MZN, symbol MT, SymbolPosition 1) and Dólar (Id 2, USD) both
                    // have rate '1' and the same fixed date literal that PT_AO uses.
                    lstSQL.Add("INSERT OR IGNORE INTO XConfigCurrency (Id, Description, EuroConvertionRate, Symbol, SymbolPosition, KeyId, Date) VALUES ('1', 'Metical', '1', 'MT', '1', 'MZN', '2014-01-31 00:00:00');" +
                        "\r\n\t\t\t\t\t\t\t\t\t  INSERT OR IGNORE INTO XConfigCurrency (Id, Description, EuroConvertionRate, Symbol, SymbolPosition, KeyId, Date) VALUES ('2', 'Dólar', '1', 'US$', '0', 'USD', '2014-01-31 00:00:00');");
                    // Ends PT_MZ with four list elements.
                    break;

                // ES_ES uses its own column order for most document rows and writes the region
                // 'ES'.
                case BusinessModel.ES_ES:

                    // Three taxes with Ids 1 to 3: 21% Normal, 10% Reducido and 4% Super Reducido.
                    // Only four columns are listed, so TaxCode, TaxType and ExemptionKeyId all
                    // take their table defaults.
                    lstSQL.Add("INSERT OR IGNORE INTO XConfigTaxes (Id, Description, Tax, DocumentDescription) VALUES (1, 'Normal', 21, ''); " +
                        "INSERT OR IGNORE INTO XConfigTaxes (Id, Description, Tax, DocumentDescription) VALUES (2, 'Reducido', 10, ''); " +
                        "INSERT OR IGNORE INTO XConfigTaxes (Id, Description, Tax, DocumentDescription) VALUES (3, 'Super Reducido', 4, ''); ");

                    // The first eight rows start the column list with KeyId, and values are
                    // matched by position. In ('FAC',1,'Factura',1,2,1,0,'FT',9999999,0,0,0),
                    // CashierFlow is 1, DocumentType 0 and IsTaxIncluded 0. 'Factura Simplificada'
                    // caps the three limits at 3000. 'Cobro' (COB) has InvoiceType 'RE' but
                    // DocumentType 0, where PT's REC has 2. Columns these eight rows leave out,
                    // such as PrintSystemType and CertificationPT, take defaults. 'Vale' (VCH) and
                    // 'Descuento de puntos' (DCP) use the full column list.
                    lstSQL.Add("INSERT OR IGNORE INTO XConfigDocumentsTypes (KeyId, EntityType, Description, CheckingAccountFlow, StockFlow, CashierFlow, DocumentType, InvoiceType, LimitValue, NifLimit, FullInfoLimit, IsTaxIncluded) " +
                        "    VALUES ('FAC',1,'Factura',1,2,1,0,'FT',9999999,0,0, 0);" +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (KeyId, EntityType, Description, CheckingAccountFlow, StockFlow, CashierFlow, DocumentType, InvoiceType, LimitValue, NifLimit, FullInfoLimit, IsTaxIncluded ) " +
                        "    VALUES ('SUB',1,'Subtotal',0,0,0,0,'CM',9999999,9999999,9999999, 1);" +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (KeyId, EntityType, Description, CheckingAccountFlow, StockFlow, CashierFlow, DocumentType, InvoiceType, LimitValue, NifLimit, FullInfoLimit, IsTaxIncluded ) " +
                        "    VALUES ('FS',1,'Factura Simplificada',1,2,1,0,'FS',3000,3000,3000, 1);" +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (KeyId, EntityType, Description, CheckingAccountFlow, StockFlow, CashierFlow, DocumentType, InvoiceType,LimitValue, NifLimit, FullInfoLimit, IsTaxIncluded ) " +
                        "    VALUES ('COB',1,'Cobro',2,0,1,0,'RE',9999999,0,0, 1);" +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (KeyId, EntityType, Description, CheckingAccountFlow, StockFlow, CashierFlow, DocumentType, InvoiceType, LimitValue, NifLimit, FullInfoLimit, IsTaxIncluded ) " +
                        "    VALUES ('ND',1,'Nota Cargo',1,0,1,0,'ND',9999999,0,0, 0);" +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (KeyId, EntityType, Description, CheckingAccountFlow, StockFlow, CashierFlow, DocumentType, InvoiceType, LimitValue, NifLimit, FullInfoLimit, IsTaxIncluded ) " +
                        "    VALUES ('NC',1,'Nota Abono',2,0,2,0,'NC',9999999,0,0, 0);" +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (KeyId, EntityType, Description, CheckingAccountFlow, StockFlow, CashierFlow, DocumentType, InvoiceType, LimitValue, NifLimit, FullInfoLimit, IsTaxIncluded ) " +
                        "    VALUES ('GR',1,'Albarán',0,2,0,0,'GR',9999999,0,0, 0);" +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (KeyId, EntityType, Description, CheckingAccountFlow, StockFlow, CashierFlow, DocumentType, InvoiceType, LimitValue, NifLimit, FullInfoLimit, IsTaxIncluded ) " +
                        "    VALUES ('GT',1,'Albarán Circulación',0,2,0,0,'GT',9999999,0,0, 0); " +
                        @"INSERT OR IGNORE INTO XConfigDocumentsTypes(EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,SyncStamp,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour,DefaultEntityType,VoucherExpirationDays,VoucherDeductibleAfter,ExtraTableRequired) VALUES (0,'Vale',0,0,'VCH',0,1,'VCH',0,1,9999999.000000,9999999.000000,9999999.000000,null,'2015-10-14 17:41:34',0,0,0,1,'00000000-0000-0000-0000-000000000000',0,0,1,0,0,365,1,0); " +
                        @"INSERT OR IGNORE INTO XConfigDocumentsTypes(EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,SyncStamp,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour,DefaultEntityType,VoucherExpirationDays,VoucherDeductibleAfter,ExtraTableRequired) VALUES (0,'Descuento de puntos',0,0,'DCP',2,0,'DCP',0,1,0.000000,0.000000,0.000000,null,'2015-10-14 15:15:37',0,0,0,1,'00000000-0000-0000-0000-000000000000',0,0,1,0,0,365,30,0); ");

                    // Fixed region literal for Spain.
                    lstSQL.Add("UPDATE XConfig SET TaxCountryRegion = 'ES';");
                    // Euro, the same values as PT_AT's currency row. datetime('now') is evaluated
                    // at execution time.
                    lstSQL.Add("INSERT OR IGNORE INTO XConfigCurrency(Id, Description, EuroConvertionRate, Symbol, SymbolPosition, KeyId, Date) VALUES (1,'Euro',1,'€',1, 'EUR', datetime('now')); ");
                    // Ends ES_ES with four list elements.
                    break;

                // BR_SPAULO is the only model that also seeds report rows, and, with IT_IT, one of
                // two that seed a payment type.
                case BusinessModel.BR_SPAULO:
                    // Payment type Id 1, 'Dinheiro', with RequiresExchange 0 and PaymentMechanism
                    // 'NU'. IT_IT uses exactly the same statement.
                    lstSQL.Add(@"INSERT OR IGNORE INTO XConfigPaymentTypes (Id, Description, RequiresExchange, PaymentMechanism) VALUES (1,'Dinheiro',0,'NU');");
                    // Each tax here is its own list element, so each runs as a separate execution.
                    // This is 18% at Id 1.
                    lstSQL.Add(@"INSERT OR IGNORE INTO XConfigTaxes (Id, Description, Tax, DocumentDescription) VALUES (1, 'Normal', 18, '');");
                    // 0% at Id 2. No TaxCode, TaxType or ExemptionKeyId is given, so all three
                    // take defaults.
                    lstSQL.Add(@"INSERT OR IGNORE INTO XConfigTaxes (Id, Description, Tax, DocumentDescription) VALUES (2, 'Isenta', 0, '');");
                    // Ten document types in one string, written in three styles: short column
                    // lists, full lists, and three NFe rows that quote every column name in
                    // backticks, which SQLite accepts as identifier quotes. NFE, NFV and NFS set
                    // PrintSystemType 1 and DocumentOrder 3, and pass limits as quoted text. 'NFe
                    // de Contrato' (NFV) differs from NFe only in InvoiceType 'DI' and IsValued 0.
                    // These three KeyIds are the second part of the report names inserted below.
                    lstSQL.Add(@"INSERT OR IGNORE INTO XConfigDocumentsTypes(EntityType, Description, CheckingAccountFlow, StockFlow, KeyId, DocumentType, CashierFlow, InvoiceType, PrintSystemType, CertificationPT, LimitValue, NifLimit, FullInfoLimit, IsTaxIncluded) 
					VALUES (1,'Fatura',1,2,'FAC',0,1,'FT',0,0,9999999,9999999,9999999, 0); " +
                        @"INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType, Description, CheckingAccountFlow, StockFlow, KeyId, DocumentType, CashierFlow, InvoiceType, PrintSystemType, CertificationPT, LimitValue, NifLimit, FullInfoLimit, IsTaxIncluded) 
					VALUES (1,'Subtotal',0,0,'SUB',0,0,'CM',0,0,9999999,9999999,9999999, 1); " +
                        @"INSERT OR IGNORE INTO XConfigDocumentsTypes (`EntityType`, `Description`, `CheckingAccountFlow`, `StockFlow`, `KeyId`, `DocumentType`, `CashierFlow`, `InvoiceType`, `PrintSystemType`, `CertificationPT`, `LimitValue`, `NifLimit`, `FullInfoLimit`, `ReplacementDocumentTypeId`, `SyncStamp`, `GlobalDocument`, `KeepPDF`, `Keep`, `Instances`, `ReportLayout`, `IsTaxIncluded`, `SendEmail`, `IsValued`, `StockBehaviour`, `DefaultEntityType`, `VoucherExpirationDays`, `VoucherDeductibleAfter`, `ExtraTableRequired`, `PrintSortByItemgroup`, `HtmlLayout`, `Inactive`, `IsAdvancement`, `MandatoryExtraReference`, `SerialNumbersRequest`, `BatchesRequest`, `MoveSetting`, `ShowCostChanges`, `DocumentOrder`)   
					VALUES (1, 'NFe', 1, 2, 'NFE', 0, 1, 'FT', 1, 0, '9999999.000000', '9999999.000000', '0.000000', NULL, '2019-02-01 17:54:09', 0, 0, 0, 3, 'Default', 0, 0, 1, 0, 0, 0, 0, 0, 0, 'Default', 0, 0, 0, 0, 0, 0, 0, 3); " +
                        @"INSERT OR IGNORE INTO XConfigDocumentsTypes (`EntityType`, `Description`, `CheckingAccountFlow`, `StockFlow`, `KeyId`, `DocumentType`, `CashierFlow`, `InvoiceType`, `PrintSystemType`, `CertificationPT`, `LimitValue`, `NifLimit`, `FullInfoLimit`, `ReplacementDocumentTypeId`, `SyncStamp`, `GlobalDocument`, `KeepPDF`, `Keep`, `Instances`, `ReportLayout`, `IsTaxIncluded`, `SendEmail`, `IsValued`, `StockBehaviour`, `DefaultEntityType`, `VoucherExpirationDays`, `VoucherDeductibleAfter`, `ExtraTableRequired`, `PrintSortByItemgroup`, `HtmlLayout`, `Inactive`, `IsAdvancement`, `MandatoryExtraReference`, `SerialNumbersRequest`, `BatchesRequest`, `MoveSetting`, `ShowCostChanges`, `DocumentOrder`)   
					VALUES (1, 'NFe de Contrato', 1, 2, 'NFV', 0, 1, 'DI', 1, 0, '9999999.000000', '9999999.000000', '0.000000', NULL, '2019-02-01 17:54:09', 0, 0, 0, 3, 'Default', 0, 0, 0, 0, 0, 0, 0, 0, 0, 'Default', 0, 0, 0, 0, 0, 0, 0, 3); " +
                        @"INSERT OR IGNORE INTO XConfigDocumentsTypes (`EntityType`, `Description`, `CheckingAccountFlow`, `StockFlow`, `KeyId`, `DocumentType`, `CashierFlow`, `InvoiceType`, `PrintSystemType`, `CertificationPT`, `LimitValue`, `NifLimit`, `FullInfoLimit`, `ReplacementDocumentTypeId`, `SyncStamp`, `GlobalDocument`, `KeepPDF`, `Keep`, `Instances`, `ReportLayout`, `IsTaxIncluded`, `SendEmail`, `IsValued`, `StockBehaviour`, `DefaultEntityType`, `VoucherExpirationDays`, `VoucherDeductibleAfter`, `ExtraTableRequired`, `PrintSortByItemgroup`, `HtmlLayout`, `Inactive`, `IsAdvancement`, `MandatoryExtraReference`, `SerialNumbersRequest`, `BatchesRequest`, `MoveSetting`, `ShowCostChanges`, `DocumentOrder`)   
					VALUES (1, 'NFSe', 1, 2, 'NFS', 0, 1, 'FT', 1, 0, '9999999.000000', '9999999.000000', '0.000000', NULL, '2019-02-01 17:54:09', 0, 0, 0, 3, 'Default', 0, 0, 1, 0, 0, 0, 0, 0, 0, 'Default', 0, 0, 0, 0, 0, 0, 0, 3); " +
                        @"INSERT OR IGNORE INTO XConfigDocumentsTypes (KeyId, EntityType, Description, CheckingAccountFlow, StockFlow, CashierFlow, DocumentType, InvoiceType, LimitValue, NifLimit, FullInfoLimit, IsTaxIncluded ) 
					VALUES ('ND',1,'Nota de Débito',1,0,1,0,'ND',9999999,0,0, 0); " +
                        @"INSERT OR IGNORE INTO XConfigDocumentsTypes (KeyId, EntityType, Description, CheckingAccountFlow, StockFlow, CashierFlow, DocumentType, InvoiceType, LimitValue, NifLimit, FullInfoLimit, IsTaxIncluded ) 
					VALUES ('NC',1,'Nota de Crédito',2,0,2,0,'NC',9999999,0,0, 0); " +
                        @"INSERT OR IGNORE INTO XConfigDocumentsTypes(EntityType, Description, CheckingAccountFlow, StockFlow, KeyId, DocumentType, CashierFlow, InvoiceType, PrintSystemType, CertificationPT, LimitValue, NifLimit, FullInfoLimit, IsTaxIncluded) 
					VALUES (1,'Recebimento',2,0,'REC',2,1,'RE',0,0,9999999,9999999,9999999, 1); " +
                        @"INSERT OR IGNORE INTO XConfigDocumentsTypes(EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,SyncStamp,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour,DefaultEntityType,VoucherExpirationDays,VoucherDeductibleAfter,ExtraTableRequired)
					VALUES (0,'Talão de Desconto',0,0,'VCH',0,1,'VCH',0,1,9999999.000000,9999999.000000,9999999.000000,null,'2015-10-14 17:41:34',0,0,0,1,'00000000-0000-0000-0000-000000000000',0,0,1,0,0,365,1,0); " +
                        @"INSERT OR IGNORE INTO XConfigDocumentsTypes(EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,SyncStamp,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour,DefaultEntityType,VoucherExpirationDays,VoucherDeductibleAfter,ExtraTableRequired)
					VALUES (0,'Desconto Pontos',0,0,'DCP',2,0,'DCP',0,1,0.000000,0.000000,0.000000,null,'2015-10-14 15:15:37',0,0,0,1,'00000000-0000-0000-0000-000000000000',0,0,1,0,0,365,30,0);");
                    // Report Id '1', 'FCONTA,NFE'. Path.Combine joins PathDocLayout, "A4" and the
                    // layout file. new Uri turns that absolute path into a file URI, and its
                    // string form is spliced between quotes after doubling backslashes and single
                    // quotes. Doubling a single quote is the SQL escape that keeps the literal
                    // closed when the path contains an apostrophe. If PathDocLayout is relative,
                    // the Uri constructor throws UriFormatException, and the method returns no
                    // list at all.
                    lstSQL.Add(@"INSERT OR IGNORE INTO `reports` (`Id`, `Name`, `ReportURI`, `Parameters`, `Visible`, `TerminalId`) VALUES ('1', 'FCONTA,NFE', '" + (new Uri(Path.Combine(RalnoRa.Utils.Constant.PathDocLayout, "A4", "FATURA_NFE.xdr")).ToString().Replace(@"\", @"\\").Replace("'", "''")) + "', 'FCONTA,NFE,True,-1,True,False', 1, 1); ");
                    // Report Id '2', 'FCONTA,NFV', uses the same FATURA_NFE.xdr layout as Id '1'.
                    // Only the Name and the second item of Parameters change. All three reports
                    // have Visible 1 and TerminalId 1.
                    lstSQL.Add(@"INSERT OR IGNORE INTO `reports` (`Id`, `Name`, `ReportURI`, `Parameters`, `Visible`, `TerminalId`) VALUES ('2', 'FCONTA,NFV', '" + (new Uri(Path.Combine(RalnoRa.Utils.Constant.PathDocLayout, "A4", "FATURA_NFE.xdr")).ToString().Replace(@"\", @"\\").Replace("'", "''")) + "', 'FCONTA,NFV,True,-1,True,False', 1, 1); ");
                    // Report Id '3', 'FCONTA,NFS', points at FATURA_NFSE.xdr. Its name matches the
                    // NFS document type above, the same way NFE and NFV do.
                    lstSQL.Add(@"INSERT OR IGNORE INTO `reports` (`Id`, `Name`, `ReportURI`, `Parameters`, `Visible`, `TerminalId`) VALUES ('3', 'FCONTA,NFS', '" + (new Uri(Path.Combine(RalnoRa.Utils.Constant.PathDocLayout, "A4", "FATURA_NFSE.xdr")).ToString().Replace(@"\", @"\\").Replace("'", "''")) + "', 'FCONTA,NFS,True,-1,True,False', 1, 1); ");
                    // The region comes from the licence: GetCountryCode maps
                    // XDLicence.ClientCountryCode, and single quotes in the result are doubled, so
                    // a returned a'b is sent as 'a''b'. If GetCountryCode returns null, ?. yields
                    // null and C# concatenation treats null as empty. The statement then becomes
                    // SET TaxCountryRegion = '' and does not throw.
                    lstSQL.Add("UPDATE XConfig SET TaxCountryRegion = '" + RalnoRa.Utils.Localization.Localization.GetCountryCode(XDLicence.ClientCountryCode)?.Replace("'", "''") + "';");
                    // Real (BRL) at rate 1 with SymbolPosition 0, the same position as the Pound
                    // and the Dólar, while the Euro uses 1.
                    lstSQL.Add("INSERT OR IGNORE INTO XConfigCurrency(Id, Description, EuroConvertionRate, Symbol, SymbolPosition, KeyId, Date) VALUES (1,'Real',1,'R$',0,'BRL', datetime('now')); ");

                    // Ends BR_SPAULO with nine list elements, the most of any model.
                    break;

                // IT_IT gives every tax and the first two document types explicit Ids, and takes
                // its region from the licence.
                case BusinessModel.IT_IT:

                    // The same 'Dinheiro' payment type with mechanism 'NU' as BR_SPAULO, at Id 1.
                    lstSQL.Add("INSERT OR IGNORE INTO XConfigPaymentTypes (Id, Description, RequiresExchange, PaymentMechanism) VALUES (1,'Dinheiro',0,'NU');");
                    // Id 1 is the 10% rate here. Unlike the other models, the first tax row is not
                    // the standard rate.
                    lstSQL.Add("INSERT OR IGNORE INTO XConfigTaxes (Id, Description, Tax, DocumentDescription) VALUES (1, 'Ridotta Rest', 10, '');");
                    // 4% at Id 2.
                    lstSQL.Add("INSERT OR IGNORE INTO XConfigTaxes (Id, Description, Tax, DocumentDescription) VALUES (2, 'Ridotta', 4, '');");
                    // The 22% standard rate sits at Id 3, the last of the three.
                    lstSQL.Add("INSERT OR IGNORE INTO XConfigTaxes (Id, Description, Tax, DocumentDescription) VALUES (3, 'Standard', 22, '');");

                    // Fattura (FAT) and Subtotal get explicit Ids 1 and 2. 'Punti di Sconto' (DCP)
                    // and 'Voucher' (VCH) get none. This Voucher has StockFlow 2, NifLimit and
                    // FullInfoLimit 0, and IsTaxIncluded 1, where PT_AT's VCH has StockFlow 0 and
                    // all three limits at 9999999. 'Punti di Sconto' has VoucherExpirationDays and
                    // VoucherDeductibleAfter both 0, where PT has 365 and 30.
                    lstSQL.Add("INSERT OR IGNORE INTO XConfigDocumentsTypes(Id, EntityType, Description, CheckingAccountFlow, StockFlow, KeyId, DocumentType, CashierFlow, InvoiceType, PrintSystemType, CertificationPT, LimitValue, NifLimit, FullInfoLimit, IsTaxIncluded) " +
                        "	VALUES (1,1,'Fattura',1,2,'FAT',0,1,'FT',0,0,9999999,9999999,9999999, 0); " +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (Id, EntityType, Description, CheckingAccountFlow, StockFlow, KeyId, DocumentType, CashierFlow, InvoiceType, PrintSystemType, CertificationPT, LimitValue, NifLimit, FullInfoLimit, IsTaxIncluded) " +
                        "     VALUES (2,1,'Subtotal',0,0,'SUB',0,0,'CM',0,0,9999999,9999999,9999999, 1); " +
                        @"INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,SyncStamp,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour,DefaultEntityType,VoucherExpirationDays,VoucherDeductibleAfter,ExtraTableRequired) VALUES (0,'Punti di Sconto',0,0,'DCP',2,0,'DCP',0,1,0.000000,0.000000,0.000000,null,'2015-10-13 17:44:38',0,0,0,1,'00000000-0000-0000-0000-000000000000',1,0,1,0,0,0,0,0); " +
                        @"INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,SyncStamp,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour,DefaultEntityType,VoucherExpirationDays,VoucherDeductibleAfter,ExtraTableRequired) VALUES (0,'Voucher',0,2,'VCH',0,1,'VCH',0,1,9999999.000000,0.000000,0.000000,null,'2015-10-14 11:25:54',0,0,0,1,'00000000-0000-0000-0000-000000000000',1,0,1,0,0,365,1,0); ");

                    // The same licence-derived country code, with the same quote doubling and the
                    // same empty result on null, as the BR_SPAULO case.
                    lstSQL.Add("UPDATE XConfig SET TaxCountryRegion = '" + RalnoRa.Utils.Localization.Localization.GetCountryCode(XDLicence.ClientCountryCode)?.Replace("'", "''") + "';");
                    // Euro, evaluated at execution time as in ES_ES.
                    lstSQL.Add("INSERT OR IGNORE INTO XConfigCurrency(Id, Description, EuroConvertionRate, Symbol, SymbolPosition, KeyId, Date) VALUES (1,'Euro',1,'€',1, 'EUR', datetime('now')); ");

                    // Ends IT_IT with seven list elements.
                    break;

                // EN_UK seeds English-named rows with gaps in the Id sequence, and uses the Pound.
                case BusinessModel.EN_UK:

                    // Three taxes: 20% Standard (NOR), 5% Reduced (RED) and 0% Zero-Rated (ISE).
                    // FR_FR repeats these three statements exactly, English descriptions included.
                    lstSQL.Add(@"INSERT OR IGNORE INTO XConfigTaxes (Id, Description, Tax, DocumentDescription, TaxCode) VALUES (1, 'Standard', 20, '','NOR');" +
                        @"INSERT OR IGNORE INTO XConfigTaxes (Id, Description, Tax, DocumentDescription, TaxCode) VALUES (2, 'Reduced', 5, '','RED');" +
                        @"INSERT OR IGNORE INTO XConfigTaxes (Id, Description, Tax, DocumentDescription, TaxCode) VALUES (3, 'Zero-Rated', 0, '', 'ISE');");

                    // Explicit Ids 1, 2, 10 and 12 leave gaps. The Receipt row lists its columns
                    // in another order, so values map by position:
                    // (12,'REC',1,'Receipt',2,0,1,2,'RE',9999999,0,0,0,1) gives CashierFlow 1,
                    // DocumentType 2, LimitValue 9999999, CertificationPT 0, NifLimit 0,
                    // FullInfoLimit 0 and IsTaxIncluded 1. Invoice and Manual Invoice have
                    // IsTaxIncluded 0. The 'Discount Points' and 'Voucher' rows are identical to
                    // IT_IT's DCP and VCH apart from their descriptions.
                    lstSQL.Add("INSERT OR IGNORE INTO XConfigDocumentsTypes(Id, EntityType, Description, CheckingAccountFlow, StockFlow, KeyId, DocumentType, CashierFlow, InvoiceType, PrintSystemType, CertificationPT, LimitValue, NifLimit, FullInfoLimit, IsTaxIncluded) " +
                        "	VALUES (1,1,'Invoice',1,2,'IVC',0,1,'FT',0,0,9999999,9999999,9999999, 0); " +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (Id, EntityType, Description, CheckingAccountFlow, StockFlow, KeyId, DocumentType, CashierFlow, InvoiceType, PrintSystemType, CertificationPT, LimitValue, NifLimit, FullInfoLimit, IsTaxIncluded) " +
                        "     VALUES (2,1,'Subtotal',0,0,'SUB',0,0,'CM',0,0,9999999,9999999,9999999, 1); " +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (Id, EntityType, Description, CheckingAccountFlow, StockFlow, KeyId, DocumentType, CashierFlow, InvoiceType, PrintSystemType, CertificationPT, LimitValue, NifLimit, FullInfoLimit, IsTaxIncluded) " +
                        "     VALUES (10,1,'Manual Invoice',1,2,'IVM',0,1,'FT',0,0,9999999,9999999,9999999, 0); " +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (Id, KeyId, EntityType, Description, CheckingAccountFlow, StockFlow, CashierFlow, DocumentType, InvoiceType, LimitValue,CertificationPT, NifLimit, FullInfoLimit, IsTaxIncluded ) " +
                        "    VALUES (12,'REC',1,'Receipt',2,0,1,2,'RE',9999999,0,0,0, 1); " +
                        @"INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,SyncStamp,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour,DefaultEntityType,VoucherExpirationDays,VoucherDeductibleAfter,ExtraTableRequired) VALUES (0,'Discount Points',0,0,'DCP',2,0,'DCP',0,1,0.000000,0.000000,0.000000,null,'2015-10-13 17:44:38',0,0,0,1,'00000000-0000-0000-0000-000000000000',1,0,1,0,0,0,0,0); " +
                        @"INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,SyncStamp,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour,DefaultEntityType,VoucherExpirationDays,VoucherDeductibleAfter,ExtraTableRequired) VALUES (0,'Voucher',0,2,'VCH',0,1,'VCH',0,1,9999999.000000,0.000000,0.000000,null,'2015-10-14 11:25:54',0,0,0,1,'00000000-0000-0000-0000-000000000000',1,0,1,0,0,365,1,0); ");

                    // The region comes from the licence, with quotes doubled, as in BR_SPAULO.
                    lstSQL.Add("UPDATE XConfig SET TaxCountryRegion = '" + RalnoRa.Utils.Localization.Localization.GetCountryCode(XDLicence.ClientCountryCode)?.Replace("'", "''") + "';");
                    // Pound (GBP, symbol £) at Id 1 with rate 1 and SymbolPosition 0, evaluated at
                    // execution time.
                    lstSQL.Add("INSERT OR IGNORE INTO XConfigCurrency(Id, Description, EuroConvertionRate, Symbol, SymbolPosition, KeyId, Date) VALUES (1,'Pound',1,'£',0, 'GBP', datetime('now')); ");
                    // Ends EN_UK with four list elements.
                    break;

                // FR_FR repeats EN_UK's taxes. Its document set has no voucher or points rows, and
                // it uses the Euro instead of the Pound.
                case BusinessModel.FR_FR:

                    // Identical to EN_UK's three tax statements, Ids 1 to 3 at 20, 5 and 0.
                    lstSQL.Add(@"INSERT OR IGNORE INTO XConfigTaxes (Id, Description, Tax, DocumentDescription, TaxCode) VALUES (1, 'Standard', 20, '','NOR');" +
                        @"INSERT OR IGNORE INTO XConfigTaxes (Id, Description, Tax, DocumentDescription, TaxCode) VALUES (2, 'Reduced', 5, '','RED');" +
                        @"INSERT OR IGNORE INTO XConfigTaxes (Id, Description, Tax, DocumentDescription, TaxCode) VALUES (3, 'Zero-Rated', 0, '', 'ISE');");

                    // One verbatim string whose blank lines and tabs are whitespace between
                    // statements. It has the same four Ids as EN_UK (1, 2, 10, 12), but Invoice
                    // and Manual Invoice have IsTaxIncluded 1 where EN_UK and the default branch
                    // have 0. The Receipt row uses the same reordered column list, so its values
                    // map exactly as in EN_UK.
                    lstSQL.Add(@"
				INSERT OR IGNORE INTO XConfigDocumentsTypes(Id, EntityType, Description, CheckingAccountFlow, StockFlow, KeyId, DocumentType, CashierFlow, InvoiceType, PrintSystemType, CertificationPT, LimitValue, NifLimit, FullInfoLimit, IsTaxIncluded) 	
				VALUES (1,1,'Invoice',1,2,'IVC',0,1,'FT',0,0,9999999,9999999,9999999, 1); 

				INSERT OR IGNORE INTO XConfigDocumentsTypes (Id, EntityType, Description, CheckingAccountFlow, StockFlow, KeyId, DocumentType, CashierFlow, InvoiceType, PrintSystemType, CertificationPT, LimitValue, NifLimit, FullInfoLimit, IsTaxIncluded)      
				VALUES (2,1,'Subtotal',0,0,'SUB',0,0,'CM',0,0,9999999,9999999,9999999, 1); 

				INSERT OR IGNORE INTO XConfigDocumentsTypes (Id, EntityType, Description, CheckingAccountFlow, StockFlow, KeyId, DocumentType, CashierFlow, InvoiceType, PrintSystemType, CertificationPT, LimitValue, NifLimit, FullInfoLimit, IsTaxIncluded)      
				VALUES (10,1,'Manual Invoice',1,2,'IVM',0,1,'FT',0,0,9999999,9999999,9999999, 1); 

				INSERT OR IGNORE INTO XConfigDocumentsTypes (Id, KeyId, EntityType, Description, CheckingAccountFlow, StockFlow, CashierFlow, DocumentType, InvoiceType, LimitValue,CertificationPT, NifLimit, FullInfoLimit, IsTaxIncluded )     
				VALUES (12,'REC',1,'Receipt',2,0,1,2,'RE',9999999,0,0,0, 1);  
				");

                    // The region comes from the licence, with quotes doubled. A null code yields
                    // an empty TaxCountryRegion.
                    lstSQL.Add("UPDATE XConfig SET TaxCountryRegion = '" + RalnoRa.Utils.Localization.Localization.GetCountryCode(XDLicence.ClientCountryCode)?.Replace("'", "''") + "';");
                    // Euro, dated at execution time.
                    lstSQL.Add("INSERT OR IGNORE INTO XConfigCurrency(Id, Description, EuroConvertionRate, Symbol, SymbolPosition, KeyId, Date) VALUES (1,'Euro',1,'€',1, 'EUR', datetime('now')); ");
                    // Ends FR_FR with four list elements.
                    break;

                // Fallback for every BusinessModel value not named above.
                default:

                    // A single 23% 'Normal' tax at Id 1. TaxCode, TaxType and ExemptionKeyId all
                    // take defaults.
                    lstSQL.Add("INSERT OR IGNORE INTO XConfigTaxes (Id, Description, Tax, DocumentDescription) VALUES (1, 'Normal', 23, ''); ");

                    // Invoice, Subtotal and Manual Invoice at Ids 1, 2 and 10, without EN_UK's
                    // Receipt row at Id 12. The 'Discount Points' and 'Voucher' rows are the same
                    // statements EN_UK uses, with no Id.
                    lstSQL.Add("INSERT OR IGNORE INTO XConfigDocumentsTypes(Id, EntityType, Description, CheckingAccountFlow, StockFlow, KeyId, DocumentType, CashierFlow, InvoiceType, PrintSystemType, CertificationPT, LimitValue, NifLimit, FullInfoLimit, IsTaxIncluded) " +
                        "	VALUES (1,1,'Invoice',1,2,'IVC',0,1,'FT',0,0,9999999,9999999,9999999, 0); " +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (Id, EntityType, Description, CheckingAccountFlow, StockFlow, KeyId, DocumentType, CashierFlow, InvoiceType, PrintSystemType, CertificationPT, LimitValue, NifLimit, FullInfoLimit, IsTaxIncluded) " +
                        "     VALUES (2,1,'Subtotal',0,0,'SUB',0,0,'CM',0,0,9999999,9999999,9999999, 1); " +
                        "INSERT OR IGNORE INTO XConfigDocumentsTypes (Id, EntityType, Description, CheckingAccountFlow, StockFlow, KeyId, DocumentType, CashierFlow, InvoiceType, PrintSystemType, CertificationPT, LimitValue, NifLimit, FullInfoLimit, IsTaxIncluded) " +
                        "     VALUES (10,1,'Manual Invoice',1,2,'IVM',0,1,'FT',0,0,9999999,9999999,9999999, 0); " +
                        @"INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,SyncStamp,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour,DefaultEntityType,VoucherExpirationDays,VoucherDeductibleAfter,ExtraTableRequired) VALUES (0,'Discount Points',0,0,'DCP',2,0,'DCP',0,1,0.000000,0.000000,0.000000,null,'2015-10-13 17:44:38',0,0,0,1,'00000000-0000-0000-0000-000000000000',1,0,1,0,0,0,0,0); " +
                        @"INSERT OR IGNORE INTO XConfigDocumentsTypes (EntityType,Description,CheckingAccountFlow,StockFlow,KeyId,DocumentType,CashierFlow,InvoiceType,PrintSystemType,CertificationPT,LimitValue,NifLimit,FullInfoLimit,ReplacementDocumentTypeId,SyncStamp,GlobalDocument,KeepPDF,Keep,Instances,ReportLayout,IsTaxIncluded,SendEmail,IsValued,StockBehaviour,DefaultEntityType,VoucherExpirationDays,VoucherDeductibleAfter,ExtraTableRequired) VALUES (0,'Voucher',0,2,'VCH',0,1,'VCH',0,1,9999999.000000,0.000000,0.000000,null,'2015-10-14 11:25:54',0,0,0,1,'00000000-0000-0000-0000-000000000000',1,0,1,0,0,365,1,0); ");

                    // The region comes from the licence, like every model whose code is not fixed
                    // in the switch.
                    lstSQL.Add("UPDATE XConfig SET TaxCountryRegion = '" + RalnoRa.Utils.Localization.Localization.GetCountryCode(XDLicence.ClientCountryCode)?.Replace("'", "''") + "';");
                    // Euro at Id 1, dated at execution time.
                    lstSQL.Add("INSERT OR IGNORE INTO XConfigCurrency(Id, Description, EuroConvertionRate, Symbol, SymbolPosition, KeyId, Date) VALUES (1,'Euro',1,'€',1, 'EUR', datetime('now')); ");
                    // Ends the default branch with four list elements.
                    break;
            }

            // The list goes back unexecuted. The order of its elements is the order the caller
            // should run them.
            return lstSQL;
        }
    }
}
