/*
 * Saves one transaction document, inserting it or replacing the stored copy, inside a single
 * database transaction. Save checks the request, maps the transaction onto a header entity, and
 * writes the payment details together with their archived files, vouchers and ledger rows. It then
 * writes every body line again and collects stock, batch and item-issue orders, cost changes and
 * contract updates as it goes. The collected orders, checking-account movements and points are
 * applied before the commit. Later cost prices are rebuilt afterwards on a background worker. On
 * edit, stored lines, orders, payment headers, relations and references are removed first and
 * rebuilt from the in-memory transaction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Linq;
using RalnoRa.Business;
using RalnoRa.Data.Providers;
using RalnoRa.Entities;
using RalnoRa.Entities.Items;
using RalnoRa.Framework;
using RalnoRa.License;
using DocumentTypes = RalnoRa.Entities.EDocumentType;
using CommonStructures = RalnoRa.Entities.CommonStructures;
using RalnoRa.Plugins;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.Data
{
    public partial class SalesDocumentProvider
    {
        /// <summary>
        /// Returns true after a commit. Returns false, after rolling back and logging, when
        /// processing a detail's references fails or when updating the entity or salesman dates
        /// fails. Any other failure is rolled back, logged and rethrown. isNew picks between
        /// inserting a header and updating the stored one, and the edit path first removes lines,
        /// orders, payment headers and relations so they can be written again.
        /// </summary>
        public bool Save(ItemTransactionDocument transaction, bool isNew)
        {
            // Everything below runs inside this try, so any exception not handled deeper rolls
            // back the database transaction before it reaches the caller.
            try
            {
                // The transaction starts before the validation queries, so those checks and all
                // later writes use the same _currentDb session; every provider below is built on
                // that connection.
                _currentDb.StartTransaction();
                DocumentHeaderBE doc = new DocumentHeaderBE();
                DocumentBodyBE body;
                // This one provider is used three times: to block edits of documents that already
                // act as an origin, to clear references on suspend or edit, and to save the new
                // references near the end.
                DocumentReferenceProvider documentReferenceProvider = new DocumentReferenceProvider(_currentDb);
                // The flow starts from the document type. FRT and RTF take it from
                // SetRectifyingTransactionDueValue, and DCP takes the value carried on the
                // transaction. For example, a DCP whose CheckingAccountFlow is 2 keeps 2 whatever
                // its type says.
                int checkingAccountFlow = transaction.TypeEntity.CheckingAccountFlow;

                if (transaction.InvoiceType == "FRT" || transaction.InvoiceType == "RTF")
                    checkingAccountFlow = SetRectifyingTransactionDueValue(transaction);
                else if (transaction.InvoiceType.Equals("DCP"))
                    checkingAccountFlow = transaction.CheckingAccountFlow;

                // New documents and edits are guarded differently. A new one must pass the ATCUD
                // rule and must have a unique guid. An edit must have no payment documents and
                // must not be a reference or conversion origin.
                if (isNew)
                {
                    // Throws only when every condition holds: ATCUD validation is needed, the type
                    // is an ATCUD document, the series' SourceBilling is not 4, DocumentSeriesId
                    // is empty, and CreateDate is on or after Constant.ATCUD_DATE. Documents dated
                    // earlier pass.
                    if (Utils.Utils.NeedATCUDValidation() && transaction.TypeEntity.IsATCUDDocument() && transaction.SeriesEntity.SourceBilling != 4 && String.IsNullOrEmpty(transaction.DocumentSeriesId) && transaction.CreateDate >= Constant.ATCUD_DATE)
                        throw new DocumentValidationException(Language.Translate(41223));

                    // A guid that is already stored is rejected before anything is written, so
                    // saving the same new transaction twice fails cleanly instead of duplicating
                    // rows.
                    if (TransactionExists(transaction.Guid))
                        throw new DocumentValidationException("Document guid already exists in database.");
                }
                else
                {
                    // An edit is refused when payment documents already exist for this type,
                    // series and number. It is also refused when another document already uses
                    // this one as its origin through a ReferenceOrigin or Conversion relation.
                    if (GetPaymentDocuments(transaction.Type, transaction.Series, transaction.Number).Count > 0)
                        throw new Exception(Language.Translate(41224));
                    else if (documentReferenceProvider.GetAllForDocument(transaction.Guid, new List<DocumentRelationType>() { DocumentRelationType.ReferenceOrigin, DocumentRelationType.Conversion }, DocumentRelationDirection.DocumentRelationAsOrigin).Count > 0)
                        throw new Exception(Language.Translate(41226));
                }

                // Stamped before FromItemTransaction so the header row carries the save time.
                transaction.LastChange = DateTime.Now;

                doc.FromItemTransaction(transaction); // transferir valores do documento para a entidade para insercao na bd
                // Only the header gets this value. The sign-based swap of credit and debit done
                // before the checking-account step changes the local variable, not the header.
                doc.CheckingAccountFlow = checkingAccountFlow; //actualizar o valor a ter em conta na conta corrente caso seja alterado em caso de vencimento ou FT/FR/VD.

                // This first pass runs for both new and edited documents. It ties every payment
                // detail, and any bank, voucher or MBWay child, to the header's number, series and
                // type before anything is stored.
                foreach (var pd in doc.InvoicePaymentDetailsList)
                {
                    // IsCheckingAccount is refreshed only when the payment type resolves. When
                    // PaymentType() returns null, the detail keeps the value it was mapped with.
                    PaymentTypeBE paymentType = pd.PaymentType();

                    if (paymentType != null)
                    {
                        pd.IsCheckingAccount = paymentType.SendToCheckingAccount;
                    }

                    pd.InvoiceNumber = doc.Number;
                    pd.SerieId = doc.SerieId;
                    pd.DocumentTypeId = doc.DocumentTypeId;

                    if (pd.PaymentBankDetail != null)
                    {
                        var paymnetbankDetailGuid = pd.PaymentBankDetail.Guid;
                        // A bank detail with an empty guid is left alone here and is skipped again
                        // when saving, so only detail objects that have been filled in are linked.
                        if (pd.PaymentBankDetail.Guid != Guid.Empty)
                        {
                            // ChildGuid points to the child record. When a detail has both a bank
                            // child and a voucher child, the voucher branch runs second and its
                            // guid is the one kept.
                            pd.ChildGuid = paymnetbankDetailGuid;
                            pd.PaymentBankDetail.Number = doc.Number;
                            pd.PaymentBankDetail.SerieId = doc.SerieId;
                            pd.PaymentBankDetail.DocumentTypeId = doc.DocumentTypeId;
                        }
                    }

                    if (pd.VoucherPaymentDetail != null)
                    {
                        var vpDetailGuid = pd.VoucherPaymentDetail.Guid;
                        if (pd.VoucherPaymentDetail.Guid != Guid.Empty)
                        {
                            pd.ChildGuid = vpDetailGuid;
                            pd.VoucherPaymentDetail.DocNumber = doc.Number;
                            pd.VoucherPaymentDetail.DocSerieId = doc.SerieId;
                            pd.VoucherPaymentDetail.DocTypeId = doc.DocumentTypeId;
                        }
                    }

                    // MBWay details get the document keys but do not set ChildGuid. Their link to
                    // the document is the DocumentGuid assigned when they are saved.
                    if (pd.PaymentMBWayDetail != null && pd.PaymentMBWayDetail.Guid != Guid.Empty)
                    {
                        pd.PaymentMBWayDetail.Number = doc.Number;
                        pd.PaymentMBWayDetail.SerieId = doc.SerieId;
                        pd.PaymentMBWayDetail.DocumentTypeId = doc.DocumentTypeId;
                    }
                }

                // These three lists collect orders from the edit reversal and from every detail
                // line. They are applied together only after all bodies are written, so validation
                // and cost rebuilding see the whole document at once.
                var stockOperations = new List<StockOperation>();
                var stockProvider = new ItemStockProvider(_currentDb);

                var batchOperations = new List<ItemBatchStockOrders>();
                var batchProvider = new ItemBatchStockOrdersProvider(_currentDb);

                var itemIssueOperations = new List<ItemIssueStockOrders>();
                var itemIssueProvider = new ItemIssueStockOrdersProvider(_currentDb);

                // Resolved lazily: it is looked up only when the first bank detail with archived
                // files is met, and that result is reused for the later payment details.
                DigitalArchiveDirectory paymentsFolder = null;
                DigitalArchiveProvider digitalArchiveProvider = new DigitalArchiveProvider(_currentDb);
                DigitalArchiveDirectoryProvider digitalArchiveDirectoryProvider = new DigitalArchiveDirectoryProvider(_currentDb);
                DocumentHeaderProvider insertProvider = new DocumentHeaderProvider(_currentDb);

                // Insert path. The header goes in first so the extra data and the payment child
                // rows written next refer to a stored document.
                if (isNew)
                {
                    //Insert no cabeçalho do documento
                    insertProvider.Insert(doc);

                    InsertOrUpdateHeaderExtraData(transaction);

                    foreach (var pd in doc.InvoicePaymentDetailsList)
                    {
                        PaymentBankDetailsProvider bankBranchProvider = null;
                        if (pd.PaymentBankDetail != null)
                        {
                            var paymentGuid = pd.PaymentBankDetail.Guid;
                            if (pd.PaymentBankDetail.Guid != Guid.Empty)
                            {
                                var digFiles = pd.PaymentBankDetail.DigitalArchive;
                                // Files are archived only when the detail carries a folder (Item1)
                                // and at least one file (Item2). Otherwise the bank detail is
                                // still saved, without files.
                                if (digFiles != null && digFiles.Item1 != null && digFiles.Item2 != null && digFiles.Item2.Count > 0)
                                {
                                    // The folder caption uses the account number for
                                    // PaymentMechanism.TB and the check sequence number for the
                                    // others. It falls back to the detail's 1-based position. For
                                    // example, mechanism TB with account 123 gives "TB - 123";
                                    // with no account, as the second payment, it gives "TB - 2".
                                    var paymentFolderName = pd.PaymentBankDetail.PaymentMechanism == PaymentMechanism.TB.ToString() ? pd.PaymentBankDetail.AccountNumber : pd.PaymentBankDetail.CheckSequenceNumber;
                                    if (String.IsNullOrEmpty(paymentFolderName))
                                    {
                                        paymentFolderName = pd.PaymentBankDetail.PaymentMechanism + " - " + (doc.InvoicePaymentDetailsList.IndexOf(pd) + 1);
                                    }
                                    else
                                    {
                                        paymentFolderName = pd.PaymentBankDetail.PaymentMechanism + " - " + paymentFolderName;
                                    }

                                    var paymentFolder = digFiles.Item1;
                                    if (paymentFolder.Caption != paymentFolderName)
                                        paymentFolder.Caption = paymentFolderName;

                                    // The parent payments folder is verified once per save; its
                                    // first failure or null result aborts the whole save with a
                                    // translated message.
                                    if (paymentsFolder == null)
                                    {
                                        try
                                        {
                                            // The catch replaces the underlying exception with a
                                            // translated message, so the original error is not
                                            // passed on from here.
                                            paymentsFolder = VerifyDocumentTreeFolders(paymentFolder.IdParent, digitalArchiveDirectoryProvider,
                                                transaction, true);
                                        }
                                        catch (Exception)
                                        {
                                            throw new Exception(Language.Translate(41231));
                                        }

                                        if (paymentsFolder == null)
                                            throw new Exception(Language.Translate(41232));
                                    }

                                    // The payment folder is checked again when either guid is
                                    // empty, when the bank detail points at a different folder, or
                                    // when the folder is not InMemory. ImageGuid is then set to
                                    // the verified folder so the two stay linked.
                                    if (pd.PaymentBankDetail.ImageGuid.Equals(Guid.Empty) || paymentFolder.FolderIdentifier.Equals(Guid.Empty)
                                        || pd.PaymentBankDetail.ImageGuid != paymentFolder.FolderIdentifier || !paymentFolder.InMemory)
                                    {
                                        try
                                        {
                                            paymentFolder = VerifyPaymentFolder(digitalArchiveDirectoryProvider, paymentsFolder, paymentFolder);
                                        }
                                        catch (Exception)
                                        {
                                            throw new Exception(Language.Translate(41233) + paymentFolderName);
                                        }

                                        pd.PaymentBankDetail.ImageGuid = paymentFolder.FolderIdentifier;
                                    }

                                    // Every archived file gets the folder path, gets DeferredDate
                                    // as its creation and change dates, is tagged with the payment
                                    // mechanism, is owned by the current user and is marked as a
                                    // system archive before it is saved.
                                    foreach (var item in pd.PaymentBankDetail.DigitalArchive.Item2)
                                    {
                                        item.Path = paymentFolder.Path;
                                        item.LastUserChange = item.LastChange = item.CreationDate
                                            = pd.PaymentBankDetail.DeferredDate;
                                        item.HashTag = pd.PaymentMechanism;
                                        item.CreationUserId = SystemSettings.CurrentUser.Id;
                                        item.SystemArchive = true;

                                        try
                                        {
                                            // Saved with true. The edit path passes true only for
                                            // files not already in the folder tree, so every file
                                            // here is treated as new.
                                            digitalArchiveProvider.Save(item, true);
                                        }
                                        catch (Exception)
                                        {
                                            throw new Exception(Language.Translate(41235) + item.Name);
                                        }
                                    }
                                }

                                // The bank detail is saved whenever its guid is set, whether or
                                // not it had files.
                                bankBranchProvider = new PaymentBankDetailsProvider(_currentDb);
                                bankBranchProvider.Save(pd.PaymentBankDetail, true);
                            }
                        }

                        if (pd.VoucherPaymentDetail != null)
                        {
                            var vpDetailGuid = pd.VoucherPaymentDetail.Guid;
                            if (pd.VoucherPaymentDetail.Guid != Guid.Empty)
                            {
                                VoucherPaymentDetailProvider vpProvider;
                                vpProvider = new VoucherPaymentDetailProvider(_currentDb);
                                vpProvider.Save(pd.VoucherPaymentDetail, true);

                                // On insert the voucher's SpentValue is raised by this payment's
                                // Amount and then saved. For example, spent 20 plus a payment of
                                // 15 gives 35. The edit path recomputes the value from stored
                                // details instead of adding again.
                                if (pd.VoucherPaymentDetail.Voucher != null)
                                {
                                    //update spent value from uuid
                                    pd.VoucherPaymentDetail.Voucher.SpentValue += pd.VoucherPaymentDetail.Amount;
                                    var vProv = new VoucherProvider(_currentDb);
                                    vProv.Save(pd.VoucherPaymentDetail.Voucher, false);
                                }
                            }
                        }

                        if (pd.PaymentMBWayDetail != null && pd.PaymentMBWayDetail.Guid != Guid.Empty)
                        {
                            // MBWay and Guita detail rows are linked by the transaction guid
                            // rather than by ChildGuid.
                            pd.PaymentMBWayDetail.DocumentGuid = transaction.Guid;

                            PaymentMBWayDetailsProvider paymentProvider;
                            paymentProvider = new PaymentMBWayDetailsProvider(_currentDb);
                            paymentProvider.Save(pd.PaymentMBWayDetail);
                        }

                        if (pd.PaymentGuitaDetail != null && pd.PaymentGuitaDetail.Guid != Guid.Empty)
                        {
                            pd.PaymentGuitaDetail.DocumentGuid = transaction.Guid;

                            var guitaProvider = new GuitaPaymentDetailProvider(_currentDb);
                            guitaProvider.Save(pd.PaymentGuitaDetail);
                        }
                    }
                }

                // A suspended transaction's stored suspended copy and all its references are
                // removed. The references in the transaction are saved again further down.
                if (transaction.IsSuspended)
                {
                    DeleteSuspendedTransaction(transaction.Guid);

                    documentReferenceProvider.DeleteAllForDocument(transaction.Guid);
                }

                // Extendable object data is written only for the Edv program on SQLite. The
                // dispatch compares exact runtime types, so a subclass of these three document
                // types matches none of them and writes nothing.
                if (XDLicence.DefaultXDProg == XDProg.Edv && _currentDb.DbType == (int)IniFile.DatabaseType.SQLite)
                {
                    var transactionType = transaction.GetType();

                    if (transactionType == typeof(SalesDocument))
                    {
                        ExtendableObjectDataProvider<SalesDocument> provider =
                            new ExtendableObjectDataProvider<SalesDocument>(_currentDb);
                        provider.Save((SalesDocument)transaction, false);
                        provider.SaveExtraTableReference((SalesDocument)transaction, isNew);
                    }
                    else if (transactionType == typeof(PurchaseDocument))
                    {
                        ExtendableObjectDataProvider<PurchaseDocument> provider =
                            new ExtendableObjectDataProvider<PurchaseDocument>(_currentDb);
                        provider.Save((PurchaseDocument)transaction, false);
                        provider.SaveExtraTableReference((PurchaseDocument)transaction, isNew);
                    }
                    else if (transactionType == typeof(StockDocument))
                    {
                        ExtendableObjectDataProvider<StockDocument> provider =
                            new ExtendableObjectDataProvider<StockDocument>(_currentDb);
                        provider.Save((StockDocument)transaction, false);
                        provider.SaveExtraTableReference((StockDocument)transaction, isNew);
                    }
                }

                // Ledger rows are generated for both paths. The edit path later deletes this
                // document's ledger rows by guid and generates them once more, after the stored
                // relations have been rebuilt.
                GenerateLedger(transaction);

                // A voucher issued by a new document is inserted as is. Edited documents go
                // through the update-or-void logic further down.
                if (isNew && transaction.HasIssuedVoucher)
                {
                    VoucherProvider vProv = new VoucherProvider(_currentDb);
                    vProv.Save(transaction.IssuedVoucher);
                }
                else if (!isNew)
                {
                    // On edit, the stored extra-table details are deleted before the references
                    // are saved again, so details removed from the document do not remain.
                    if (XDLicence.DefaultXDProg == XDProg.Edv && _currentDb.DbType == (int)IniFile.DatabaseType.SQLite)
                    {
                        if (transaction.GetType() == typeof(SalesDocument))
                        {
                            ExtendableObjectDataProvider<SalesDocument> provider =
                                new ExtendableObjectDataProvider<SalesDocument>(_currentDb);
                            provider.Save((SalesDocument)transaction, false);
                            provider.DeleteAllDetails(transaction.Guid);
                            provider.SaveExtraTableReference((SalesDocument)transaction, isNew);
                        }
                        else if (transaction.GetType() == typeof(PurchaseDocument))
                        {
                            ExtendableObjectDataProvider<PurchaseDocument> provider =
                                new ExtendableObjectDataProvider<PurchaseDocument>(_currentDb);
                            provider.Save((PurchaseDocument)transaction, false);
                            provider.DeleteAllDetails(transaction.Guid);
                            provider.SaveExtraTableReference((PurchaseDocument)transaction, isNew);
                        }
                        else if (transaction.GetType() == typeof(StockDocument))
                        {
                            ExtendableObjectDataProvider<StockDocument> provider =
                                new ExtendableObjectDataProvider<StockDocument>(_currentDb);
                            provider.Save((StockDocument)transaction, false);
                            provider.DeleteAllDetails(transaction.Guid);
                            provider.SaveExtraTableReference((StockDocument)transaction, isNew);
                        }
                    }

                    // With StockFlow.withoutData the orders already stored for the document are
                    // loaded as they are. Types with StockFlow.other skip stock reversal entirely.
                    // All other types rebuild their orders from the stored lines.
                    if (transaction.TypeEntity.StockFlow == (int)StockFlow.withoutData)
                    {
                        stockOperations = stockProvider.GetStockOperations(transaction.Guid, true);
                        batchOperations = batchProvider.GetStockOperations(transaction.Guid, true);
                        itemIssueOperations = itemIssueProvider.GetStockOperations(transaction.Guid, true);
                    }
                    else if (transaction.TypeEntity.StockFlow != (int)StockFlow.other)
                    {
                        // Two views of the stored lines are rebuilt as details: the bodies reached
                        // through this document as a destination, and the rows of the
                        // DocumentsBodys table under this type, series and number.
                        var prevBodyList = GetAllDocumentBodyFromDestination(transaction.Guid, true);
                        var prevProductList = new List<SalesDocumentDetail>();
                        prevProductList.FillFromBodies(transaction, prevBodyList, true, _currentDb);

                        var blankBodyList = GetAllDocumentBodyOf(transaction.Type, transaction.Series, transaction.Number, "DocumentsBodys");
                        var blankProductList = new List<SalesDocumentDetail>();
                        blankProductList.FillFromBodies(transaction, blankBodyList, true, _currentDb);

                        //just to add to arrays of numbers the new stockOrders and not to the other lists
                        GetConvertedBatches(prevProductList, blankProductList);

                        // For the destination view, orders generated with the flag false are
                        // queued, and orders generated with it true are deleted at once. The same
                        // is done for stock, batch and item-issue orders. Orders from the
                        // stored-body view are then queued with the flag true.
                        stockOperations.AddRange(stockProvider.GenerateStockOrders(transaction.Guid, prevProductList, false, transaction.TypeEntity, true));
                        stockProvider.DeleteStockOrders(stockProvider.GenerateStockOrders(transaction.Guid, prevProductList, true, transaction.TypeEntity, true));
                        batchOperations.AddRange(batchProvider.GenerateBatchOrders(prevProductList, transaction.TypeEntity, false, true));
                        batchProvider.DeleteStockOrders(batchProvider.GenerateBatchOrders(prevProductList, transaction.TypeEntity, true, true));
                        itemIssueOperations.AddRange(itemIssueProvider.GenerateItemIssueOrders(prevProductList, transaction.TypeEntity, false, true));
                        itemIssueProvider.DeleteStockOrders(itemIssueProvider.GenerateItemIssueOrders(prevProductList, transaction.TypeEntity, true, true));

                        stockOperations.AddRange(stockProvider.GenerateStockOrders(transaction.Guid, blankProductList, true, transaction.TypeEntity, true));
                        batchOperations.AddRange(batchProvider.GenerateBatchOrders(blankProductList, transaction.TypeEntity, true, true));
                        itemIssueOperations.AddRange(itemIssueProvider.GenerateItemIssueOrders(blankProductList, transaction.TypeEntity, true, true));
                    }

                    // One parameterised command removes both the body rows and their extra info.
                    // Attributes, batches, serial numbers and item issues are cleared next, and
                    // every line is then inserted again from the transaction.
                    var delQuery = @"Delete from DocumentsBodys Where DocumentGuid = @p_docGuid;
                                   Delete from DocumentsBodysExtraInfo Where DocumentGuid = @p_docGuid;";
                    _currentDb.ExecuteCommand(delQuery, _currentDb.CreateParameter("@p_docGuid", transaction.Guid));

                    DeleteDocumentDetailsAttributes(transaction.Guid);
                    DeleteDetailBatches(transaction.Guid);
                    _itemSerialNumberProvider.DeleteDetails(transaction.Guid);
                    var issueProv = new ItemIssueProvider(_currentDb);
                    issueProv.DeleteDetails(transaction.Guid);

                    // Stored orders are deleted only when the reversal above produced something.
                    // For StockFlow.other the lists stay empty and the stored orders are kept.
                    if (stockOperations.Count > 0)
                        stockProvider.DeleteStockOrders(transaction.Guid);

                    if (batchOperations.Count > 0)
                        batchProvider.DeleteBatchStockOrders(transaction.Guid);

                    if (itemIssueOperations.Count > 0)
                        itemIssueProvider.DeleteItemIssueStockOrders(transaction.Guid);

                    // Zero affected rows means no header matched the keys. The exception leads the
                    // outer handler to roll back everything done so far.
                    if (insertProvider.Update(doc) == 0)
                    {
                        throw new Exception("No updates were made for document " + transaction.DocumentIdentifier + ". Check keys " + doc.Guid + ".");
                    }

                    InsertOrUpdateHeaderExtraData(transaction);

                    // Payment headers are replaced as a whole set, while bank, voucher and MBWay
                    // rows are saved one by one in the loop below.
                    var ipdHvd = new InvoicePaymentDetailProvider(_currentDb);
                    ipdHvd.DeleteAllForDocument(doc);
                    ipdHvd.InsertInvoicePaymentDetailsHeadersList(doc.InvoicePaymentDetailsList);

                    PaymentBankDetailsProvider bankBranchProvider = null;
                    try
                    {
                        // Here the folder lookup starts from 0 instead of a payment folder's
                        // parent, so the payments folder is found even when no current payment has
                        // files.
                        paymentsFolder = VerifyDocumentTreeFolders(0, digitalArchiveDirectoryProvider, transaction);
                    }
                    catch (Exception)
                    {
                        throw new Exception(Language.Translate(41241));
                    }

                    if (paymentsFolder == null)
                        throw new Exception(Language.Translate(41242));

                    // paymentTree maps each folder guid under the payments folder to its files,
                    // keyed by file guid. Entries are removed as payments claim them, and whatever
                    // is left is handled by the final sweep.
                    var paymentTree = digitalArchiveProvider.GetDocGuidsTree(paymentsFolder.Id);

                    foreach (var pd in doc.InvoicePaymentDetailsList)
                    {
                        if (pd.PaymentBankDetail != null)
                        {
                            var paymentGuid = pd.PaymentBankDetail.Guid;
                            if (pd.PaymentBankDetail.Guid != Guid.Empty)
                            {
                                var digFiles = pd.PaymentBankDetail.DigitalArchive;
                                if (digFiles != null && digFiles.Item1 != null && digFiles.Item2 != null)
                                {
                                    if (digFiles.Item2.Count > 0)
                                    {
                                        // A payments folder that has not been stored yet (Id 0) is
                                        // saved and read back by FolderIdentifier so it gets a
                                        // database id before files are attached.
                                        if (paymentsFolder.Id == 0)
                                        {
                                            try
                                            {
                                                digitalArchiveDirectoryProvider.Save(paymentsFolder, true);
                                                paymentsFolder = digitalArchiveDirectoryProvider.Get(paymentsFolder.FolderIdentifier);
                                            }
                                            catch (Exception)
                                            {
                                                throw new Exception(Language.Translate(41252));
                                            }
                                        }

                                        var paymentFolderName = pd.PaymentBankDetail.PaymentMechanism == PaymentMechanism.TB.ToString() ? pd.PaymentBankDetail.AccountNumber : pd.PaymentBankDetail.CheckSequenceNumber;
                                        if (String.IsNullOrEmpty(paymentFolderName))
                                        {
                                            paymentFolderName = pd.PaymentBankDetail.PaymentMechanism + " - " + (doc.InvoicePaymentDetailsList.IndexOf(pd) + 1);
                                        }
                                        else
                                        {
                                            paymentFolderName = pd.PaymentBankDetail.PaymentMechanism + " - " + paymentFolderName;
                                        }

                                        var paymentFolder = digFiles.Item1;
                                        // Only folders not yet in the stored tree are renamed; an
                                        // existing folder keeps its caption.
                                        if (!paymentTree.ContainsKey(paymentFolder.FolderIdentifier) && paymentFolder.Caption != paymentFolderName)
                                            paymentFolder.Caption = paymentFolderName;

                                        if (pd.PaymentBankDetail.ImageGuid.Equals(Guid.Empty) || paymentFolder.FolderIdentifier.Equals(Guid.Empty)
                                            || pd.PaymentBankDetail.ImageGuid != paymentFolder.FolderIdentifier || !paymentFolder.InMemory)
                                        {
                                            try
                                            {
                                                paymentFolder = VerifyPaymentFolder(digitalArchiveDirectoryProvider, paymentsFolder,
                                                    paymentFolder);
                                            }
                                            catch (Exception)
                                            {
                                                throw new Exception(Language.Translate(41253) + paymentFolderName);
                                            }

                                            pd.PaymentBankDetail.ImageGuid = paymentFolder.FolderIdentifier;
                                        }

                                        // The flag is cleared by any current file and by any file
                                        // left in the tree with a false value. Only a folder whose
                                        // contents were all deletable would itself be deleted.
                                        var onlyDeletes = true;
                                        foreach (var item in pd.PaymentBankDetail.DigitalArchive.Item2)
                                        {
                                            item.Path = paymentFolder.Path;
                                            item.LastUserChange = item.LastChange = item.CreationDate
                                                = pd.PaymentBankDetail.DeferredDate;
                                            item.HashTag = pd.PaymentMechanism;
                                            item.CreationUserId = SystemSettings.CurrentUser.Id;
                                            item.SystemArchive = true;

                                            // A file already stored in this folder is updated
                                            // (false) and removed from the tree so the later
                                            // cleanup does not delete it; any other file is
                                            // inserted (true).
                                            if (!item.Guid.Equals(Guid.Empty) && paymentTree.ContainsKey(paymentFolder.FolderIdentifier)
                                                && paymentTree[paymentFolder.FolderIdentifier].ContainsKey(item.Guid))
                                            {
                                                try
                                                {
                                                    digitalArchiveProvider.Save(item, false);
                                                }
                                                catch (Exception)
                                                {
                                                    throw new Exception(Language.Translate(41256) + item.Name);
                                                }
                                                paymentTree[paymentFolder.FolderIdentifier].Remove(item.Guid);
                                            }
                                            else
                                            {
                                                try
                                                {
                                                    digitalArchiveProvider.Save(item, true);
                                                }
                                                catch (Exception)
                                                {
                                                    throw new Exception(Language.Translate(41256) + item.Name);
                                                }
                                            }

                                            onlyDeletes = false;
                                        }

                                        // Files still listed for this folder are no longer part of
                                        // the payment. Those marked true are deleted, and any
                                        // marked false keep the folder.
                                        if (paymentTree.ContainsKey(paymentFolder.FolderIdentifier))
                                        {
                                            foreach (var item in paymentTree[paymentFolder.FolderIdentifier])
                                            {
                                                if (item.Value)
                                                {
                                                    digitalArchiveProvider.Delete(new DigitalArchive { Guid = item.Key });
                                                }
                                                else
                                                {
                                                    onlyDeletes = false;
                                                }
                                            }

                                            if (onlyDeletes)
                                                digitalArchiveDirectoryProvider.Delete(new DigitalArchiveDirectory
                                                {
                                                    FolderIdentifier = paymentFolder.FolderIdentifier
                                                });

                                            // The folder is dropped from the tree so the final
                                            // sweep does not process it again.
                                            paymentTree.Remove(paymentFolder.FolderIdentifier);
                                        }
                                    }
                                    else
                                    {
                                        // The payment no longer has files. Its stored folder and
                                        // files are deleted only if every remaining file is marked
                                        // true. The tree entry is dropped either way, and the
                                        // detail is unlinked by clearing ImageGuid.
                                        if (!pd.PaymentBankDetail.ImageGuid.Equals(Guid.Empty))
                                        {
                                            if (paymentTree.ContainsKey(pd.PaymentBankDetail.ImageGuid))
                                            {
                                                if (!paymentTree[pd.PaymentBankDetail.ImageGuid].ContainsValue(false))
                                                {
                                                    foreach (var item in paymentTree[pd.PaymentBankDetail.ImageGuid].Keys)
                                                    {
                                                        digitalArchiveProvider.Delete(new DigitalArchive { Guid = item });
                                                    }

                                                    digitalArchiveDirectoryProvider.Delete(new DigitalArchiveDirectory
                                                    {
                                                        FolderIdentifier = pd.PaymentBankDetail.ImageGuid
                                                    });
                                                }

                                                paymentTree.Remove(pd.PaymentBankDetail.ImageGuid);
                                            }
                                            pd.PaymentBankDetail.ImageGuid = Guid.Empty;
                                        }
                                    }
                                }
                                else
                                {
                                    // When the archive data was not loaded, the linked folder is
                                    // only removed from the tree. The final sweep then leaves it
                                    // untouched rather than treating it as abandoned.
                                    if (!pd.PaymentBankDetail.ImageGuid.Equals(Guid.Empty)
                                        && paymentTree.ContainsKey(pd.PaymentBankDetail.ImageGuid))
                                        paymentTree.Remove(pd.PaymentBankDetail.ImageGuid);
                                }


                                bankBranchProvider = new PaymentBankDetailsProvider(_currentDb);
                                bankBranchProvider.Save(pd.PaymentBankDetail, true);
                            }
                        }

                        if (pd.VoucherPaymentDetail != null)
                        {
                            var vpDetailGuid = pd.VoucherPaymentDetail.Guid;
                            if (pd.VoucherPaymentDetail.Guid != Guid.Empty)
                            {
                                VoucherPaymentDetailProvider vpProvider;
                                vpProvider = new VoucherPaymentDetailProvider(_currentDb);
                                vpProvider.Save(pd.VoucherPaymentDetail, true);

                                if (pd.VoucherPaymentDetail.Voucher != null)
                                {
                                    var vProv = new VoucherProvider(_currentDb);
                                    // On edit the spent value is recomputed through
                                    // UpdateSpentValueFromDetails instead of being increased, so
                                    // saving an edited document again does not count the same
                                    // payment twice.
                                    vProv.UpdateSpentValueFromDetails(pd.VoucherPaymentDetail.Voucher);
                                }
                            }
                        }

                        if (pd.PaymentMBWayDetail != null && pd.PaymentMBWayDetail.Guid != Guid.Empty)
                        {
                            pd.PaymentMBWayDetail.DocumentGuid = transaction.Guid;

                            PaymentMBWayDetailsProvider paymentProvider;
                            paymentProvider = new PaymentMBWayDetailsProvider(_currentDb);
                            paymentProvider.Save(pd.PaymentMBWayDetail);
                        }
                    }

                    // Folders that no payment claimed are swept: empty ones are deleted, those
                    // whose files are all marked true are deleted with their files, and those with
                    // any false file stay.
                    foreach (var tree in paymentTree)
                    {
                        if (tree.Value.Count == 0)
                            digitalArchiveDirectoryProvider.Delete(new DigitalArchiveDirectory { FolderIdentifier = tree.Key });
                        else if (!tree.Value.ContainsValue(false))
                        {
                            foreach (var key in tree.Value.Keys)
                            {
                                digitalArchiveProvider.Delete(new DigitalArchive
                                {
                                    Guid = key
                                });
                            }

                            digitalArchiveDirectoryProvider.Delete(new DigitalArchiveDirectory { FolderIdentifier = tree.Key });
                        }
                    }

                    // Stored relations, conversion flags and references are cleared here. The
                    // origin relation and the references in the transaction are saved again below,
                    // so they replace the old set.
                    var drProvider = new DocumentsRelationsProvider(_currentDb);
                    foreach (var docsRelation in drProvider.GetAllForDocument(transaction.Number, transaction.Series, transaction.Type))
                        drProvider.Delete(docsRelation);

                    ClearConversionFlag(transaction.Guid);
                    documentReferenceProvider.DeleteAllForDocument(transaction.Guid);

                    var docGuuid = transaction.Guid;

                    BusinessAccountLedgerProvider bprv = new BusinessAccountLedgerProvider(_currentDb);
                    // Ledger rows for this guid are deleted before GenerateLedger runs again, so
                    // only one set of rows reflects the edited document.
                    bprv.DeleteByDocumentGuid(docGuuid);

                    GenerateLedger(transaction);

                    // The issued voucher is kept only when the document is paid with the CO
                    // mechanism or its type is VCH. It is then updated when one exists for the
                    // guid and inserted when not; otherwise it is set void.
                    if (transaction.HasIssuedVoucher)
                    {
                        VoucherProvider vProv = new VoucherProvider(_currentDb);
                        if (transaction.PaymentDetails.Any(x => x.PaymentMechanism == PaymentMechanism.CO.ToString()) || transaction.TypeEntity.InvoiceType.Equals("VCH"))
                        {
                            if (vProv.Exists(transaction.Guid))
                                vProv.UpdateFromDocGuid(transaction.IssuedVoucher);
                            else
                                vProv.Save(transaction.IssuedVoucher);
                        }
                        else
                        {
                            vProv.SetVoid(transaction.IssuedVoucher.Guid);
                        }
                    }
                }

                // An origin relation is stored only when number, series and type are all positive;
                // a zero or negative part means the document has no origin.
                if (transaction.OriginReference.Number > 0 && transaction.OriginReference.Series > 0 && transaction.OriginReference.Type > 0)
                {
                    DocumentsRelationsBE docsRel = new DocumentsRelationsBE();
                    docsRel.DocumentTypeId = transaction.Type;
                    docsRel.SerieId = transaction.Series;
                    docsRel.Number = transaction.Number;
                    docsRel.RelatedDocumentTypeId = transaction.OriginReference.Type;
                    docsRel.RelatedSerieId = transaction.OriginReference.Series;
                    docsRel.RelatedNumber = transaction.OriginReference.Number;

                    DocumentsRelationsProvider provider = new DocumentsRelationsProvider(_currentDb);
                    provider.Save(docsRel);
                }

                if (transaction.DocumentReferences != null && transaction.DocumentReferences.Count > 0)
                {
                    var mobileDelete = false;
                    var mobProvider = new MobileDocumentProvider(_currentDb);
                    foreach (DocumentReferenceBE docRef in transaction.DocumentReferences)
                    {
                        // Scale tickets are marked processed and their reference is deleted
                        // instead of saved, so they do not remain linked.
                        if (docRef.RelationType == DocumentRelationType.ScaleTicket)
                        {
                            var scaleTicketProvider = new ScaleTicketProvider(_currentDb);
                            scaleTicketProvider.SetProcessed(docRef.OriginDocumentGuid);

                            documentReferenceProvider.Delete(docRef);
                            continue;
                        }
                        else if (docRef.RelationType == DocumentRelationType.MobileItemReference || docRef.RelationType == DocumentRelationType.TemporaryTicket)
                        {
                            // Mobile and temporary-ticket references are not saved. Their source
                            // detail is deleted, and the now-empty mobile documents are removed
                            // once, after the loop.
                            mobileDelete = true;
                            mobProvider.DeleteDetail(docRef.OriginBodyGuid);
                            continue;
                        }

                        documentReferenceProvider.Save(docRef);
                    }

                    if (mobileDelete)
                        mobProvider.DeleteEmptyDocuments();

                    // Rectifying fiscal documents flag their origins through ReferenceOrigin;
                    // every other type flags them through Conversion.
                    var referenceRelationType = DocumentRelationType.Conversion;
                    if(transaction.TypeEntity.IsRectifyingFiscalDocument())
                        referenceRelationType = DocumentRelationType.ReferenceOrigin;

                    if(referenceRelationType != DocumentRelationType.Unknown)
                        UpdateConversionFlag(transaction.Guid, transaction.DocumentReferences, referenceRelationType);

                    // Refunds use only the first reference. A MBWay credit note needs the exact
                    // string "Success", and any other text becomes the validation message that
                    // rolls the save back. The Guita refund check runs for every document with
                    // references.
                    if(IsDocumentMBWayAndCreditNote(transaction.InvoiceType, transaction.PaymentType.PaymentMechanism))
                    {
                        var refundResult = GetPaymentDetailToRefundMBWay(transaction, transaction.DocumentReferences[0]);
                        if(refundResult != "Success")
                            throw new DocumentValidationException(refundResult);
                    }
                    var refundGuitaResult = GetPaymentDetailToRefundGuita(transaction, transaction.DocumentReferences[0]);
                    if(!refundGuitaResult.Success)
                        throw new DocumentValidationException(refundGuitaResult.GetErrorMessage());
                }

                if (transaction is SalesDocument)
                {
                    // For a deleted sales document, an existing MB reference is saved with the
                    // "Documento anulado" validation error instead of being removed.
                    if (transaction.Deleted)
                    {
                        var tSales = (SalesDocument)transaction;
                        if (tSales.MBReference != null)
                        {
                            tSales.MBReference.ValidationError = "Documento anulado";

                            var mbProvider = new MBReferenceProvider(_currentDb);
                            mbProvider.Save(tSales.MBReference, true);
                        }
                    }
                    else
                    {
                        var mbReferenceService = GlobalVars.MBReferenceService;
                        // The payment type is looked up again in the global list by Id, so the
                        // SendToCheckingAccount and GenerateMBReference settings come from that
                        // list rather than from the transaction's own copy.
                        var paymentType = GlobalVars.GlobalListPaymentType.FirstOrDefault(x => x.Id == transaction.PaymentType.Id);

                        if (mbReferenceService != null && mbReferenceService.IsValid && paymentType != null && paymentType.SendToCheckingAccount && paymentType.GenerateMBReference)
                        {
                            var trSales = (SalesDocument)transaction;

                            // A reference is created only when there is a positive total and paid
                            // amount, none exists yet, and the type is neither FR nor NC. Its
                            // amount is PaidAmount.
                            if (trSales.TotalAmount > 0 && trSales.PaidAmount > 0 && trSales.MBReference == null
                                && trSales.InvoiceType != "FR" && trSales.InvoiceType != "NC")
                            {
                                // A SubEntity that is not numeric becomes 0. Entity is read with
                                // int.Parse, so a non-numeric Entity throws and rolls the save
                                // back.
                                if (!int.TryParse(mbReferenceService.SubEntity, out int subEntity))
                                    subEntity = 0;

                                var refExists = false;
                                var mbReference = new MBReference(
                                    int.Parse(mbReferenceService.Entity)
                                    , subEntity, trSales.PaidAmount)
                                {
                                    RelationType = Utils.MBDocReferenceRelationType.Document,
                                    RelatedGuid = trSales.Guid
                                };

                                // When the service makes references it fills the data with an
                                // expiry one month after CreateDate and then checks for an
                                // existing one. Otherwise the reference is generated locally,
                                // which also reports whether it already exists.
                                if (mbReferenceService.ServiceGeneratesReferences)
                                {
                                    mbReferenceService.FillReferenceData(mbReference, trSales.CreateDate.AddMonths(1));
                                    refExists = MBReferenceGenerator.Exists(ref mbReference);
                                }
                                else
                                {
                                    MBReferenceGenerator.FillGeneratedReference(ref mbReference, mbReferenceService.SubEntity, true, out refExists);
                                }

                                // Only a new, non-zero reference is stored and attached to the
                                // document.
                                if (!refExists && mbReference.Reference != 0)
                                {
                                    var mbProvider = new MBReferenceProvider(_currentDb);
                                    mbProvider.Save(mbReference, true);

                                    trSales.MBReference = mbReference;
                                }
                            }

                        }
                    }

                }

                //Regista as alterações de custo de acordo com a origem
                var costChangesProvider = new ItemCostChangesProvider(_currentDb);
                // The set is shared by every GenerateStockOrder call in the detail loop.
                var needsToGenerateCostChange = new HashSet<string>();
                Dictionary<string, Tuple<decimal, decimal>> originDocCostDictionary = new Dictionary<string, Tuple<decimal, decimal>>();
                // This reads transaction.IsNew, not the isNew argument. The prices stored for an
                // edited purchase document, keyed by detail guid with the old price in Item1, are
                // kept before their rows are deleted.
                if (!transaction.IsNew && transaction.TypeEntity.DocumentType == (int)DocumentTypes.Purchases)
                {
                    originDocCostDictionary = costChangesProvider.GetCostPricesFromDocument(transaction.Guid.ToString());
                    costChangesProvider.DeleteFromDocument(transaction.Guid.ToString());
                }

                if (transaction.IsSuspended)
                {
                    DeleteDocumentsBodysExtraInfo(transaction.Guid);
                }

                // Computed for the whole document before the loop, ahead of any per-line stock
                // order.
                stockProvider.CalculatePCMToDocument(transaction);

                for (int i = 0; i < transaction.Details.Count; i++)
                {
                    body = new DocumentBodyBE();
                    var detail = transaction.Details[i];

                    if (detail.IsReturn)
                        continue;


                    detail.DocumentGuid = transaction.Guid;
                    // On edit, stock-controlled lines take their flow and behaviour from the
                    // current document type. Inventory lines also read the stock at their
                    // warehouse and tax point date.
                    if (!transaction.IsNew && detail.Item.StockControl)
                    {
                        detail.StockFlow = (StockFlow)transaction.TypeEntity.StockFlow;
                        detail.StockBehavior = (StockBehaviour)transaction.TypeEntity.StockBehaviour;

                        if (detail.StockFlow == StockFlow.inventory)
                        {
                            detail.CurrentStock = stockProvider.Get(detail.ItemKeyId, detail.OriginWarehouse, detail.TaxPointDate);
                        }
                    }

                    // Ingredient lines in document types 0 and 1 that have a warehouse reverse
                    // direction for a negative quantity. For example, -2 ingoing becomes outgoing.
                    // A missing destination is filled with the entity's warehouse.
                    if (detail.StockFlow != 0 && detail.Item.ItemType == (byte)ItemType.Ingredients)
                    {
                        if (transaction.TypeEntity.DocumentType == 0 || transaction.TypeEntity.DocumentType == 1)
                        {
                            if (detail.DestinationWarehouse != 0 || transaction.Entity.WarehouseId != 0)
                            {
                                if (detail.Quantity < 0)
                                {
                                    if (detail.StockFlow == StockFlow.ingoing)
                                        detail.StockFlow = StockFlow.outgoing;
                                    else
                                        detail.StockFlow = StockFlow.ingoing;
                                }

                                if (detail.DestinationWarehouse == 0)
                                    detail.DestinationWarehouse = transaction.Entity.WarehouseId;
                            }
                        }
                    }

                    // Extendable detail data is saved only for the Edv program on SQLite, before
                    // the body is built.
                    if (XDLicence.DefaultXDProg == XDProg.Edv && _currentDb.DbType == (int)IniFile.DatabaseType.SQLite)
                    {
                        ExtendableObjectDataProvider<SalesDocumentDetail> provider =
                            new ExtendableObjectDataProvider<SalesDocumentDetail>(_currentDb);
                        provider.Save(detail, true);
                        provider.SaveExtraTableReference(detail, isNew);
                    }

                    body.FillFromSalesDocumentDetail(detail, transaction);
                    body.LineNumber = i + 1;

                    List<DocumentBodyBE> returnedDetails = null;

                    // detalhes que vão ser representados como referência, geralmente em facturas de rectificação
                    if (detail.Item.ItemType != (byte)ItemType.ProductsComposition && detail.DetailReferences != null && detail.DetailReferences.Count > 0)
                    {
                        // Failures while processing references roll back, are logged and make Save
                        // return false; they are not rethrown.
                        try
                        {
                            foreach (var dtlRef in detail.DetailReferences)
                            {
                                // Conversion references, and every reference on an FRT or RTF
                                // document, have their origin lines re-read so stock, batch and
                                // item-issue orders can be generated for them.
                                if (dtlRef.RelationType == DocumentRelationType.Conversion || transaction.InvoiceType == "FRT" || transaction.InvoiceType == "RTF")
                                {
                                    var referencedBody = DocumentBodySelect(dtlRef.OriginBodyGuid);
                                    var referencedDetail = new SalesDocumentDetail();

                                    if (referencedBody != null)
                                    {
                                        referencedDetail.FillFromBody(transaction, referencedBody);
                                        referencedDetail.Quantity = dtlRef.Quantity;
                                        referencedDetail.AttributesInfo = new ItemDocAttributeInfo { Attributes = GetDetailAttributes(referencedDetail) };
                                        GetDetailBatches(referencedDetail);
                                        new ItemIssueProvider().FillItemIssue(referencedDetail);
                                        // The referenced line temporarily takes this line's
                                        // TaxPointDate so its orders fall on this document's date.
                                        // The old date is still passed along, and is restored
                                        // after the orders are built.
                                        var oldTaxPointDate = referencedDetail.TaxPointDate;
                                        referencedDetail.TaxPointDate = detail.TaxPointDate;
                                        var orderDetails = stockProvider.GenerateStockOrder(referencedDetail.DocumentGuid, referencedDetail, true, transaction.TypeEntity,
                                            false, needsToGenerateCostChange, oldTaxPointDate);
                                        if (orderDetails != null && orderDetails.Count > 0)
                                        {
                                            foreach (var order in orderDetails)
                                            {
                                                // An outgoing origin line with no destination that
                                                // left from a different warehouse is moved onto this
                                                // line. Its order and detail take this document,
                                                // this line's guid and this line's origin warehouse.
                                                if (order.DetailGuid == referencedDetail.Guid && detail.OriginWarehouse != referencedDetail.OriginWarehouse &&
                                                    referencedDetail.DestinationWarehouse == 0 && referencedDetail.StockFlow == StockFlow.outgoing)
                                                {
                                                    order.DocumentGuid = detail.DocumentGuid;
                                                    order.DetailGuid = detail.Guid;
                                                    order.WarehouseId = detail.OriginWarehouse;

                                                    referencedDetail.DocumentGuid = detail.DocumentGuid;
                                                    referencedDetail.Guid = detail.Guid;
                                                    referencedDetail.OriginWarehouse = detail.OriginWarehouse;
                                                }
                                            }

                                            stockOperations.AddRange(orderDetails);
                                        }

                                        GetConvertedBatches(detail, referencedDetail);

                                        batchOperations.AddRange(batchProvider.GenerateBatchOrder(referencedDetail, transaction.TypeEntity, true, false));

                                        itemIssueOperations.AddRange(itemIssueProvider.GenerateItemIssueOrder(referencedDetail, transaction.TypeEntity, true, false));
                                        referencedDetail.TaxPointDate = oldTaxPointDate;
                                    }

                                    // FRT and RTF documents also store a copy of each referenced
                                    // line under this document's keys, with a fresh guid and with
                                    // quantity and every total negated. For example, quantity 3
                                    // and total 30 become -3 and -30. These copies are inserted
                                    // after the line's own body.
                                    if (transaction.InvoiceType == "FRT" || transaction.InvoiceType == "RTF")
                                    {
                                        referencedBody.DocumentGuid = doc.Guid;
                                        referencedBody.Guid = Guid.NewGuid();

                                        referencedBody.Number = doc.Number;
                                        referencedBody.SerieId = doc.SerieId;
                                        referencedBody.DocumentTypeId = doc.DocumentTypeId;

                                        referencedBody.Quantity = -referencedBody.Quantity;
                                        referencedBody.TotalTaxAmount = -referencedBody.TotalTaxAmount;
                                        referencedBody.TotalTaxes = -referencedBody.TotalTaxes;
                                        referencedBody.TotalAmount = -referencedBody.TotalAmount;
                                        referencedBody.TotalIncome = -referencedBody.TotalIncome;
                                        referencedBody.TotalNetAmount = -referencedBody.TotalNetAmount;

                                        if (returnedDetails == null)
                                            returnedDetails = new List<DocumentBodyBE>();

                                        returnedDetails.Add(referencedBody);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            _currentDb.RollbackTransaction();
                            Log.Write(ex);
                            return false;
                        }
                    }

                    try
                    {
                        //Passa os dados da DetCadST para DocumentsBodys
                        stockOperations.AddRange(stockProvider.GenerateStockOrder(transaction.Guid, detail, false, transaction.TypeEntity, false, needsToGenerateCostChange));
                        // The costs are taken from the detail only after GenerateStockOrder has
                        // run for it.
                        body.AverageCostPrice = detail.AverageCostPrice;
                        body.LastCostPrice = detail.LastCostPrice;
                        batchOperations.AddRange(batchProvider.GenerateBatchOrder(detail, transaction.TypeEntity, false, false));
                        itemIssueOperations.AddRange(itemIssueProvider.GenerateItemIssueOrder(detail, transaction.TypeEntity, false, false));

                        // Invoice lines of TaxOverProfit items with tax values get a cloned body
                        // whose tax fields and totals are all zero.
                        if (detail.Item.TaxOverProfit && detail.TaxValues.Count > 0 && transaction.TypeEntity.DocumentType == (int)DocumentTypes.Invoices)
                        {
                            body = body.Clone();

                            body.TotalTaxAmount = 0;
                            body.TotalTaxes = 0;
                            body.TaxId = 0;
                            body.TaxValue = 0;
                            body.SecondTaxAmount = 0;
                            body.SecondTaxId = 0;
                            body.SecondTaxValue = 0;
                            body.TotalAmount = 0;
                            body.TotalIncome = 0;
                            body.TotalNetAmount = 0;
                            body.Total = 0;
                        }

                        // Child details and components become child bodies sharing the parent's
                        // line number.
                        if (detail.ChildDetails != null && detail.ChildDetails.Count > 0)
                        {
                            foreach (var childDetail in detail.ChildDetails)
                            {
                                DocumentBodyBE childBody = new DocumentBodyBE();
                                childBody.FillFromSalesDocumentDetail(childDetail, transaction);
                                childBody.LineNumber = body.LineNumber;

                                if (detail.Item.TaxOverProfit && detail.TaxValues.Count > 0 && transaction.TypeEntity.DocumentType == (int)DocumentTypes.Invoices
                                    && childBody.TaxValue != decimal.Zero)
                                {
                                    // Under the same TaxOverProfit rule, a child carrying tax uses
                                    // its TotalNetAmount as NetPrice.
                                    childBody.NetPrice = childBody.TotalNetAmount;
                                }

                                body.ChildList.Add(childBody);
                            }
                        }

                        if (detail.Components != null && detail.Components.Count > 0)
                        {
                            foreach (var component in detail.Components)
                            {
                                // Each component is attached to the document before its body is
                                // built, and its attributes, batches and serial numbers are saved
                                // here.
                                component.DocumentGuid = detail.DocumentGuid;

                                DocumentBodyBE childBody = new DocumentBodyBE();
                                childBody.FillFromSalesDocumentDetail(detail, component, transaction);
                                childBody.LineNumber = body.LineNumber;

                                body.ChildList.Add(childBody);

                                InsertDetailAttributes(component);
                                SaveBatches(component);
                                SaveSerialNumbers(component);
                            }
                        }

                        // The parent body and its attributes, batches, serial numbers and item
                        // issue are written first, then the children except Menu-type ones, then
                        // the negated reference copies.
                        DocumentBodyInsert(body);
                        InsertDetailAttributes(detail);
                        SaveBatches(detail);
                        SaveSerialNumbers(detail);
                        SaveItemIssue(detail);

                        if (body.ChildList != null && body.ChildList.Count > 0)
                        {
                            foreach (var child in body.ChildList)
                            {
                                if (child.ItemType != (int)ItemType.Menu)
                                {
                                    DocumentBodyInsert(child);
                                }
                            }
                        }


                        if (returnedDetails != null && returnedDetails.Count > 0)
                        {
                            for (int j = 0; j < returnedDetails.Count; j++)
                            {
                                DocumentBodyInsert(returnedDetails[j]);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Line write failures roll back, are logged and rethrown, so the exception
                        // also passes through the outer handler.
                        _currentDb.RollbackTransaction();
                        Log.Write(ex);
                        throw ex;
                    }

                    //alterar o custo por atributo
                    ItemAttributePrices attributePrice = null;
                    // The baseline cost is the item's purchase net price. Under attribute price
                    // mode it is the matching combination's purchase price, or zero when no
                    // combination matches.
                    var itemPurchasePrice = detail.Item.PurchaseNetPrice;
                    if (detail.HasAttributes() && detail.Item.AttributeInfo.AttributePriceInfo != null
                            && detail.Item.AttributeInfo.AttributePriceInfo.HasPriceMode)
                    {
                        attributePrice = detail.Item.AttributeInfo.AttributePriceInfo.GetItemAttributePrice(detail.AttributesInfo.Attributes);

                        if (attributePrice != null)
                        {
                            var attrPurchasePrice = attributePrice.PurchasePrice;
                            itemPurchasePrice = attrPurchasePrice.NetPrice;
                        }
                        else
                        {
                            itemPurchasePrice = default(decimal);
                        }
                    }
                    // When the edited document had a stored cost, a change is logged only if the
                    // net price moved. For example, old 10 and new 12 log 10 to 12. Otherwise a
                    // new cost is compared with the item baseline.
                    if (transaction.TypeEntity.CanChangeCostPrice() && originDocCostDictionary.ContainsKey(detail.Guid.ToString()))
                    {
                        var oldPrices = originDocCostDictionary[detail.Guid.ToString()];
                        if (detail.Quantity != 0 && detail.NetPrice() != oldPrices.Item1)
                        {
                            costChangesProvider.Save(detail.DocumentGuid.ToString(), detail.Guid.ToString(),
                                oldPrices.Item1, detail.NetPrice());
                        }
                    }
                    else if (detail.Quantity != 0 && itemPurchasePrice != detail.NetPrice() && transaction.TypeEntity.CanChangeCostPrice())
                    {
                        costChangesProvider.Save(detail.DocumentGuid.ToString(), detail.Guid.ToString(),
                        itemPurchasePrice, detail.NetPrice());
                    }
                    else if (transaction.TypeEntity.DocumentType == (int)DocumentTypes.Stockbreeding)
                    {
                        // Ingoing or withoutData stockbreeding lines with a positive net price set
                        // the purchase price only when the current one is zero. A ProductionOrder
                        // reference also overwrites the item's price.
                        if (transaction.TypeEntity.StockFlow == (int)StockFlow.ingoing || transaction.TypeEntity.StockFlow == (int)StockFlow.withoutData)
                        {
                            if (attributePrice != null && detail.Quantity != decimal.Zero && detail.NetPrice() > decimal.Zero)
                            {
                                if (itemPurchasePrice == decimal.Zero)
                                {
                                    attributePrice.PurchasePrice = new CommonStructures.Price
                                    {
                                        NetPrice = detail.NetPrice(),
                                        TaxIncludedPrice = detail.TaxIncludedPrice()
                                    };
                                    var attributeProv = new ItemAttributePricesProvider(_currentDb);
                                    attributeProv.UpdatePurchasePrice(attributePrice);
                                }
                            }
                            else if (detail.Quantity != decimal.Zero)
                            {
                                if (itemPurchasePrice == decimal.Zero || transaction.DocumentReferences.Any(x => x.RelationType ==
                                                                        DocumentRelationType.ProductionOrder))
                                {
                                    if (detail.NetPrice() > decimal.Zero)
                                    {
                                        var itemProv = new ItemProvider(_currentDb);
                                        CommonStructures.Price itemPrice = new CommonStructures.Price
                                        {
                                            NetPrice = detail.NetPrice(),
                                            TaxIncludedPrice = detail.TaxIncludedPrice()
                                        };
                                        itemProv.UpdateItemPurchasePrice(detail.ItemKeyId, itemPrice);
                                    }
                                }
                            }
                        }
                    }

                    // New contract items on invoices with StockBehaviour 0, a stock flow and the
                    // ItemContracts module create a contract record when outgoing and void one
                    // otherwise.
                    if (isNew && transaction.TypeEntity.DocumentType == (int)DocumentTypes.Invoices && transaction.TypeEntity.StockBehaviour == 0
                        && transaction.TypeEntity.StockFlow != 0 && XDLicence.IsModuleActive(LicenseModules.ItemContracts)
                        && detail.Item.ItemType == (byte)ItemType.Contract)
                    {
                        if (transaction.TypeEntity.StockFlow == (int)StockFlow.outgoing)
                            GenerateItemContractRecord(transaction, detail);
                        else
                            VoidItemContract(transaction, detail);
                    }
                }

                // The configured contract document is cast to SalesDocument. Each ItemContract
                // reference adds its quantity and the line's value to the contract detail, using
                // TotalAmount when the contract includes tax and TotalNetAmount otherwise.
                if (transaction.DocumentKeyId == GlobalVars.GlobalXConfigBE.OtherConfigurations.ItemContractDocumentType)
                {
                    var checkInDoc = (SalesDocument)transaction;
                    ItemContractDetailRecordProvider contractDetailRecordProvider = new ItemContractDetailRecordProvider(_currentDb);
                    ItemContractRecordProvider contractRecordProvider = new ItemContractRecordProvider(_currentDb);
                    var guids = new List<Guid>();

                    var itemContractReferences = checkInDoc.DocumentReferences.Where(r => r.RelationType == DocumentRelationType.ItemContract);
                    foreach (var item in itemContractReferences)
                    {
                        SalesDocumentDetail detail = checkInDoc.Details.FirstOrDefault(x => x.Guid == item.DestinationBodyGuid);
                        ItemContractRecord contractRec = null;

                        contractRec = contractRecordProvider.Get(item.OriginDocumentGuid);
                        if (contractRec != null)
                        {
                            ItemContractDetailRecord contractDetailRec = contractRec.Details.FirstOrDefault(x => x.Guid == item.OriginBodyGuid);
                            decimal docVal = contractRec.TaxInclude ? detail.TotalAmount : detail.TotalNetAmount;

                            contractDetailRec.TotalQuantity += item.Quantity;
                            contractDetailRec.TotalValue += docVal;
                            contractDetailRecordProvider.Save(contractDetailRec, false);

                            if (!guids.Contains(contractRec.Guid))
                                guids.Add(contractRec.Guid);
                        }
                    }

                    // Each touched contract is re-read once. It is marked fully charged when no
                    // detail is still Valid or when it closes on first use, its total is summed
                    // from the details, and it is marked credited when expired by amount.
                    foreach (var guid in guids)
                    {
                        var rec = contractRecordProvider.Get(guid);
                        if (!rec.Details.Any(x => x.State == ItemContractDetailState.Valid) || rec.CloseOnFirstUse)
                            rec.FullyCharged = true;

                        rec.TotalValue = rec.Details.Sum(x => x.TotalValue);

                        if (rec.State == ItemContractState.ExpiredAmount)
                            rec.Credited = true;

                        contractRecordProvider.Save(rec, false);
                    }
                }

                if (isNew)
                {
                    Entity entity = null;

                    try
                    {
                        //atualiza a data da ultima venda da entidade e do vendedor
                        if (transaction.Entity != null && !String.IsNullOrEmpty(transaction.Entity.KeyId) && GlobalVars.GlobalDictionaryEntities.ContainsKey(transaction.Entity.KeyId))
                        {
                            // The entry is taken from the shared entity dictionary, so
                            // LastPurchase changes on the cached object and is also written to the
                            // database.
                            entity = GlobalVars.GlobalDictionaryEntities[transaction.Entity.KeyId];
                            entity.LastPurchase = transaction.CreateDate;

                            EntityProvider entityProvider = new EntityProvider(_currentDb);
                            entityProvider.UpdateEntityLastPurchase(entity);
                        }

                        if (transaction.SalesMan != null)
                        {
                            transaction.SalesMan.LastSale = transaction.CreateDate;
                            UserProvider userProvider = new UserProvider(_currentDb);
                            userProvider.Save(transaction.SalesMan, false);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failures of the last-sale updates roll back and make Save return false
                        // without an exception.
                        _currentDb.RollbackTransaction();
                        Log.Write(ex);
                        return false;
                    }

                    // These notifications go out before the commit, so they happen even if a later
                    // step rolls the save back.
                    if (entity != null)
                    {
                        DataOperationsManager.OnUpdate(entity);
                    }
                    if (transaction.SalesMan != null)
                    {
                        DataOperationsManager.OnUpdate(transaction.SalesMan);
                    }
                }

                //Atualiza fornecedor do artigo com base na última factura de compra ou anula - FTF, FRF, FSF, FCF
                if (transaction.TypeEntity.DocumentType == (int)DocumentTypes.Purchases)
                {
                    // Supplier info is updated with true for FTF, FRF, FSF, VDF and FCF purchase
                    // types and with false for every other purchase type.
                    var itemSupplierProvider = new ItemSupplierProvider(_currentDb);

                    if (transaction.TypeEntity.InvoiceType == "FTF" ||
                    transaction.TypeEntity.InvoiceType == "FRF" ||
                    transaction.TypeEntity.InvoiceType == "FSF" ||
                    transaction.TypeEntity.InvoiceType == "VDF" ||
                    transaction.TypeEntity.InvoiceType == "FCF")
                    {
                        itemSupplierProvider.UpdateItemSupplierInfo(transaction, true);
                    }
                    else
                    {
                        itemSupplierProvider.UpdateItemSupplierInfo(transaction, false);
                    }
                }


                // Stock is validated only for outgoing types, and only when the
                // ValidateStockOnSave flag is set.
                bool validateStock = FlagSettingsManager.HasFlag(AdvancedFlags.ValidateStockOnSave) && transaction.TypeEntity.StockFlow == (int)StockFlow.outgoing;

                // Costs are rebuilt for withoutData documents and for ingoing stockbreeding
                // documents.
                bool needCostRebuild = transaction.TypeEntity.StockFlow == (int)StockFlow.withoutData ||
                    (transaction.TypeEntity.DocumentType == (int)DocumentTypes.Stockbreeding && transaction.TypeEntity.StockFlow == (int)StockFlow.ingoing);

                // All orders collected from the edit reversal and from every line are applied in
                // one call per kind.
                stockProvider.ApplyStockOrders(stockOperations, needCostRebuild, validateStock);

                batchProvider.ApplyStockOrders(batchOperations, validateStock);

                itemIssueProvider.ApplyStockOrders(itemIssueOperations, validateStock);

                // Only edits recalculate batch stock dates, because they may have removed or moved
                // batch orders.
                if (!isNew)
                    batchProvider.RecalcItemBatchStockDates(batchOperations);

                if (transaction.TypeEntity.DocumentType == (int)DocumentTypes.Invoices ||
                    transaction.TypeEntity.DocumentType == (int)DocumentTypes.Purchases ||
                    (transaction.InvoiceType.Equals("DCP") && transaction.CheckingAccountFlow == 2))
                {
                    // A blank EntityId or "0" skips the checking account entirely.
                    if (!string.IsNullOrWhiteSpace(transaction.EntityId) && transaction.EntityId != "0")
                    {
                        // A negative PaidAmount swaps credit and debit. For example, flow 2 with
                        // PaidAmount -50 becomes 1 and is posted as a debit.
                        if (transaction.PaidAmount < 0)
                        {
                            if (checkingAccountFlow == 2)
                                checkingAccountFlow = 1;
                            else if (checkingAccountFlow == 1)
                                checkingAccountFlow = 2;
                        }

                        // Flow 2 posts a credit and flow 1 a debit; a refused post aborts the
                        // save. Any other flow on an edit removes the document from the checking
                        // account.
                        if (checkingAccountFlow == 2)
                        {
                            if (!SendToCheckingAccount(doc, CheckingAccountType.Credit,
                                transaction.TypeEntity.Description, transaction.Entity, isNew))
                            {
                                throw new Exception(Language.Translate(41184));
                            }
                        }
                        else if (checkingAccountFlow == 1)
                        {
                            if (!SendToCheckingAccount(doc, CheckingAccountType.Debit,
                                transaction.TypeEntity.Description, transaction.Entity, isNew))
                            {
                                throw new Exception(Language.Translate(41184));
                            }
                        }
                        else if (!isNew)
                        {
                            DeleteFromCheckingAccount(doc);
                        }
                    }

                }

                // Points are recorded only for fiscal sale document types.
                if (transaction.TypeEntity.IsFiscalSaleDocument(true))
                {
                    var epLedger = new EntityPointsLedgerProvider(_currentDb);
                    epLedger.Save(transaction);
                }

                // The custom value is cast to bool, so a non-boolean value throws and rolls the
                // save back.
                if (transaction.CustomValues.ContainsKey("rebuildStock") && (bool)transaction["rebuildStock"])
                {
                    stockProvider.RebuildItemStockOrdersForPosteriorInventories(transaction);
                }

                // Everything after the commit runs outside the database transaction, and a failure
                // there no longer undoes the saved document.
                _currentDb.CommitTransaction();

                // Cost prices of later transactions are rebuilt for purchases with a stock flow
                // and for stockbreeding not flagged other. This needs stock orders, or a
                // withoutData stockbreeding document, and is skipped when the
                // DoNotRebuildStockOnPurchasesAndStocks flag is set.
                if ((transaction.TypeEntity.DocumentType == (int)DocumentTypes.Purchases && transaction.TypeEntity.StockFlow != 0) ||
                   (transaction.TypeEntity.DocumentType == (int)DocumentTypes.Stockbreeding && transaction.TypeEntity.StockFlow != (int)StockFlow.other))
                {
                    if (stockOperations.Count > 0 || (transaction.TypeEntity.DocumentType == (int)DocumentTypes.Stockbreeding && transaction.TypeEntity.StockFlow == (int)StockFlow.withoutData))
                    {
                        if (!FlagSettingsManager.HasFlag(AdvancedFlags.DoNotRebuildStockOnPurchasesAndStocks))
                        {
                            var rebuildThread = new BackgroundWorker();
                            rebuildThread.DoWork += delegate (object sender, DoWorkEventArgs e)
                            {
                                try
                                {
                                    // The worker uses a cloned connection so it does not share the
                                    // committed session. It assigns the captured stockProvider
                                    // variable, and Save may return before it finishes.
                                    stockProvider = new ItemStockProvider(_currentDb.Clone());
                                    var posteriorTransactions = stockProvider.GetItemsWithPosteriorTransactions(transaction.Guid);

                                    if (posteriorTransactions != null && posteriorTransactions.Count > 0)
                                    {
                                        foreach (var order in posteriorTransactions)
                                        {
                                            // Each later order takes the average cost, last cost
                                            // and available quantity from the stock at its own
                                            // item, warehouse, date, attribute and document before
                                            // the prices are rebuilt.
                                            var itemStock = stockProvider.Get(order.ItemKeyId, order.WarehouseId, order.OperationDate, ItemAttributeElement.FromKey(order.AttributeCode), order.DocumentGuid);
                                            if (itemStock != null)
                                            {
                                                order.AverageCostPrice = itemStock.AverageCostPrice;
                                                order.LastCostPrice = itemStock.LastCostPrice;
                                                order.Quantity = itemStock.AvailableQuantity;
                                            }
                                        }
                                    }
                                    stockProvider.RebuildLastAndAverageCostPrice(posteriorTransactions);
                                }
                                catch (Exception exc)
                                {
                                    // Worker errors are only logged; the document is already
                                    // committed.
                                    Log.Write(exc);
                                }
                            };
                            rebuildThread.RunWorkerAsync();
                        }
                    }
                }

                // Create or update listeners are notified only after the commit.
                if (isNew) DataOperationsManager.OnCreate(transaction);
                else DataOperationsManager.OnUpdate(transaction);
            }
            catch (Exception ex)
            {
                // Rolls back, logs and rethrows with the original stack trace.
                _currentDb.RollbackTransaction();
                Log.Write(ex);
                throw;
            }

            return true;
        }
    }
}
