/*
 * Saves a covenants agreement across three tables in one transaction, and switches a customer's
 * agreement off or on. Save writes the agreement row, then the customer row that points at it
 * through CovenantId, then deletes and rewrites the item rows keyed by the agreement Id. Any
 * failure rolls all of this back and is rethrown. Plug-ins are told only after a successful
 * commit. UpdateCovenantsAgreementInactive instead logs its failures and returns false.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// Writes covenants agreements: the agreement itself (CovenantsAgreement), the customer's
    /// agreement (CustomerCovenantAgreements, keyed by CustomerCovenantAgreementId, pointing at the
    /// agreement by CovenantId) and its items (CovenantAgreementItems, whose Id is the
    /// agreement's), the tables the covenants report joins.
    /// </summary>
    public class CovenantsAgreementProvider
    {
        /// <summary>
        /// The database whose transaction Save opens, commits or rolls back; fixed by the
        /// constructor.
        /// </summary>
        private DbUniversal _currentDb;

        public CovenantsAgreementProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public CovenantsAgreementProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// Saves the agreement, the customer's agreement and its items in one transaction; the
        /// items stored before are replaced. Plug-ins are told after the commit.
        /// </summary>
        public bool Save(CovenantsAgreement entity, bool isNew)
        {
            try
            {
                // Every write up to the commit belongs to this transaction, so the three tables
                // change together or not at all.
                _currentDb.StartTransaction();

                // isNew picks an insert that supplies the Id, or an update keyed by it. The same
                // 13 parameters serve both statements.
                string agreementSql = isNew
                    ? @"INSERT INTO CovenantsAgreement (Id, Name, Description, DescriptionInDocument, IsGlobal, PeriodicityType, PeriodicityValue,
                            DocumentTypeToConvert, DocumentSerie, DocumentType, PaymentMode, PriceType, WithTax)
                        VALUES (@p_id, @p_name, @p_description, @p_descriptionInDocument, @p_isGlobal, @p_periodicityType, @p_periodicityValue,
                            @p_documentTypeToConvert, @p_documentSerie, @p_documentType, @p_paymentMode, @p_priceType, @p_withTax)"
                    : @"UPDATE CovenantsAgreement SET Name = @p_name, Description = @p_description, DescriptionInDocument = @p_descriptionInDocument,
                            IsGlobal = @p_isGlobal, PeriodicityType = @p_periodicityType, PeriodicityValue = @p_periodicityValue,
                            DocumentTypeToConvert = @p_documentTypeToConvert, DocumentSerie = @p_documentSerie, DocumentType = @p_documentType,
                            PaymentMode = @p_paymentMode, PriceType = @p_priceType, WithTax = @p_withTax
                        WHERE Id = @p_id";
                // Ids are passed as the text from ToString, and PriceType as its int value.
                _currentDb.ExecuteCommand(agreementSql,
                    _currentDb.CreateParameter("@p_id", entity.Id.ToString()),
                    _currentDb.CreateParameter("@p_name", entity.Name),
                    _currentDb.CreateParameter("@p_description", entity.Description),
                    _currentDb.CreateParameter("@p_descriptionInDocument", entity.DescriptionInDocument),
                    _currentDb.CreateParameter("@p_isGlobal", entity.IsGlobal),
                    _currentDb.CreateParameter("@p_periodicityType", entity.PeriodicityType),
                    _currentDb.CreateParameter("@p_periodicityValue", entity.PeriodicityValue),
                    _currentDb.CreateParameter("@p_documentTypeToConvert", entity.DocumentTypeToConvert),
                    _currentDb.CreateParameter("@p_documentSerie", entity.DocumentSerie),
                    _currentDb.CreateParameter("@p_documentType", entity.DocumentType),
                    _currentDb.CreateParameter("@p_paymentMode", entity.PaymentMode),
                    _currentDb.CreateParameter("@p_priceType", (int)entity.PriceType),
                    _currentDb.CreateParameter("@p_withTax", entity.WithTax));

                // The customer row has its own key, CustomerCovenantAgreementId, and links to the
                // agreement by storing the agreement's Id in CovenantId.
                string customerSql = isNew
                    ? @"INSERT INTO CustomerCovenantAgreements (Id, CovenantId, EntityKeyId, InicialDate, FinalDate, NextDate, LastProcessDate, PaymentMode,
                            IgnoreCustomerDiscount, Inactive, ExtraReference, ExtraReference2, IssueDirectDebit, DebitDirectAccount)
                        VALUES (@p_id, @p_covenantId, @p_entityKeyId, @p_initialDate, @p_finalDate, @p_nextDate, @p_lastProcessDate, @p_paymentMode,
                            @p_ignoreCustomerDiscount, @p_inactive, @p_extraReference, @p_extraReference2, @p_issueDirectDebit, @p_debitDirectAccount)"
                    : @"UPDATE CustomerCovenantAgreements SET CovenantId = @p_covenantId, EntityKeyId = @p_entityKeyId, InicialDate = @p_initialDate,
                            FinalDate = @p_finalDate, NextDate = @p_nextDate, LastProcessDate = @p_lastProcessDate, PaymentMode = @p_paymentMode,
                            IgnoreCustomerDiscount = @p_ignoreCustomerDiscount, Inactive = @p_inactive, ExtraReference = @p_extraReference,
                            ExtraReference2 = @p_extraReference2, IssueDirectDebit = @p_issueDirectDebit, DebitDirectAccount = @p_debitDirectAccount
                        WHERE Id = @p_id";
                // ExtraReference, ExtraReference2 and DebitDirectAccount are stored as SQL NULL
                // when null. The four dates are passed as they are.
                _currentDb.ExecuteCommand(customerSql,
                    _currentDb.CreateParameter("@p_id", entity.CustomerCovenantAgreementId.ToString()),
                    _currentDb.CreateParameter("@p_covenantId", entity.Id.ToString()),
                    _currentDb.CreateParameter("@p_entityKeyId", entity.EntityKeyId),
                    _currentDb.CreateParameter("@p_initialDate", entity.InitialDate),
                    _currentDb.CreateParameter("@p_finalDate", entity.FinalDate),
                    _currentDb.CreateParameter("@p_nextDate", entity.NextDate),
                    _currentDb.CreateParameter("@p_lastProcessDate", entity.LastProcessDate),
                    _currentDb.CreateParameter("@p_paymentMode", entity.PaymentMode),
                    _currentDb.CreateParameter("@p_ignoreCustomerDiscount", entity.IgnoreCustomerDiscount),
                    _currentDb.CreateParameter("@p_inactive", entity.Inactive),
                    _currentDb.CreateParameter("@p_extraReference", (object)entity.ExtraReference ?? DBNull.Value),
                    _currentDb.CreateParameter("@p_extraReference2", (object)entity.ExtraReference2 ?? DBNull.Value),
                    _currentDb.CreateParameter("@p_issueDirectDebit", entity.IssueDirectDebit),
                    _currentDb.CreateParameter("@p_debitDirectAccount", (object)entity.DebitDirectAccount ?? DBNull.Value));

                // Deleting before inserting makes Save replace the items: an agreement with 3
                // stored items saved with 2 ends with only those 2. For a new agreement this
                // delete simply matches nothing.
                _currentDb.ExecuteCommand("DELETE FROM CovenantAgreementItems WHERE Id = @p_id", _currentDb.CreateParameter("@p_id", entity.Id.ToString()));
                // A null ItemList counts as empty, so saving with null removes every stored item.
                foreach (CovenantAgreementItem item in entity.ItemList ?? new List<CovenantAgreementItem>())
                {
                    // Each item row carries the agreement's Id, so all items of one agreement
                    // share that key. A null AttributesKey is stored as NULL.
                    _currentDb.ExecuteCommand(
                        @"INSERT INTO CovenantAgreementItems (Id, ItemKeyId, Description, Quantity, NetPrice, TaxIncludedPrice, UnitPrice, Discount, AttributesKey)
                          VALUES (@p_id, @p_itemKeyId, @p_description, @p_quantity, @p_netPrice, @p_taxIncludedPrice, @p_unitPrice, @p_discount, @p_attributesKey)",
                        _currentDb.CreateParameter("@p_id", entity.Id.ToString()),
                        _currentDb.CreateParameter("@p_itemKeyId", item.ItemKeyId),
                        _currentDb.CreateParameter("@p_description", item.Description),
                        _currentDb.CreateParameter("@p_quantity", item.Quantity),
                        _currentDb.CreateParameter("@p_netPrice", item.NetPrice),
                        _currentDb.CreateParameter("@p_taxIncludedPrice", item.TaxIncludedPrice),
                        _currentDb.CreateParameter("@p_unitPrice", item.UnitPrice),
                        _currentDb.CreateParameter("@p_discount", item.Discount),
                        _currentDb.CreateParameter("@p_attributesKey", (object)item.AttributesKey ?? DBNull.Value));
                }

                // Only here do the agreement, customer and item changes become permanent.
                _currentDb.CommitTransaction();
            }
            catch (Exception ex)
            {
                // Rolling back restores the deleted items as well as the two rows. The exception
                // is then logged and rethrown, so the caller sees it and no plug-in is told.
                _currentDb.RollbackTransaction();
                Log.Write(ex);
                throw;
            }

            // This runs outside the try, so an exception from a plug-in reaches the caller after
            // the data is already committed.
            RalnoRa.Plugins.Manager.DocumentExtensionManager.CovenantAgreementSave(entity);
            // Save only ever returns true; every failure surfaces as an exception instead.
            return true;
        }

        /// <summary>
        /// Turns the customer's agreement off or on again; turning it on also sets the date of its
        /// next run.
        /// </summary>
        public bool UpdateCovenantsAgreementInactive(Guid customerCovenantAgreementId, bool inactive, DateTime nextDate)
        {
            try
            {
                var parameters = new List<DbParameter>
                {
                    _currentDb.CreateParameter("@p_id", customerCovenantAgreementId.ToString()),
                    _currentDb.CreateParameter("@p_inactive", inactive)
                };
                string sql = "UPDATE CustomerCovenantAgreements SET Inactive = @p_inactive WHERE Id = @p_id";
                // Only switching the agreement on sets NextDate. Switching it off leaves the
                // stored NextDate as it was and ignores the nextDate argument.
                if (!inactive)
                {
                    parameters.Add(_currentDb.CreateParameter("@p_nextDate", nextDate));
                    sql = "UPDATE CustomerCovenantAgreements SET Inactive = @p_inactive, NextDate = @p_nextDate WHERE Id = @p_id";
                }
                // False when no customer agreement has the id.
                return _currentDb.ExecuteCommand(sql, parameters.ToArray()) > 0;
            }
            catch (Exception ex)
            {
                // Unlike Save, errors here are logged and reported as false rather than thrown.
                Log.Write(ex);
                return false;
            }
        }
    }
}
