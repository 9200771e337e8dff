/*
 * Inserts one declared amount of a cashier closure and reads back the id the database assigned, in
 * the same command. The session is referenced by its Guid written as text, not by a numeric
 * session Id.
 */
using System;
using System.Data.Common;
using RalnoRa.Entities;

namespace RalnoRa.Data
{
    /// <summary>
    /// Writes the amounts declared at a cashier closure (table CashierAccountSessionDeclarations).
    /// </summary>
    public class CashierAccountSessionDeclarationProvider
    {
        /// <summary>
        /// The database every insert runs on, fixed by the constructor.
        /// </summary>
        private readonly DbUniversal _currentDb;

        public CashierAccountSessionDeclarationProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public CashierAccountSessionDeclarationProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// Inserts the declaration and gives it the id the database assigned.
        /// </summary>
        public void Insert(CashierAccountSessionDeclaration declaration)
        {
            // The insert and SELECT LAST_INSERT_ID() are sent as one batch. The scalar that comes
            // back is therefore the id generated by this insert on this connection.
            string sql = @"insert into CashierAccountSessionDeclarations
                            (Amount, CashierAccountSessionGuid, CurrencyId, Description, PaymentGroupId, PaymentTypeId)
                            values
                            (@p_amount, @p_sessionGuid, @p_currencyId, @p_description, @p_paymentGroupId, @p_paymentTypeId);
                           SELECT LAST_INSERT_ID();";

            DbParameter[] parameters = {
                                        _currentDb.CreateParameter("@p_amount", declaration.Amount),
                                        _currentDb.CreateParameter("@p_sessionGuid", declaration.CashierAccountSessionGuid.ToString()),
                                        _currentDb.CreateParameter("@p_currencyId", declaration.CurrencyId),
                                        _currentDb.CreateParameter("@p_description", (object)declaration.Description ?? DBNull.Value),
                                        _currentDb.CreateParameter("@p_paymentGroupId", declaration.PaymentGroupId),
                                        _currentDb.CreateParameter("@p_paymentTypeId", declaration.PaymentTypeId)
                                       };

            object id = _currentDb.ExecuteScalarCommand(sql, parameters);
            // If the scalar is null or not an integer, declaration.Id keeps its former value and
            // no error is raised.
            if (id != null && int.TryParse(id.ToString(), out int newId))
                declaration.Id = newId;
        }
    }
}
