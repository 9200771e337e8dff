/*
 * Reads payment types from XConfigPaymentTypes, either one by Id or all of them in display order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RalnoRa.Data.Providers;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// Payment types (table XConfigPaymentTypes). The column PaymentGroup is the type's Group.
    /// </summary>
    public class PaymentTypeProvider
    {
        /// <summary>
        /// The trailing space keeps the appended WHERE or ORDER BY text separate. Group needs
        /// backquotes because GROUP is a reserved word in MySQL.
        /// </summary>
        private const string Select = "SELECT t.*, t.PaymentGroup AS `Group` FROM XConfigPaymentTypes t ";

        private readonly DbUniversal _currentDb;

        public PaymentTypeProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public PaymentTypeProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        public PaymentTypeBE Get(int id)
        {
            var row = _currentDb.GetDataRow(Select + "WHERE t.Id = @p_id;", _currentDb.CreateParameter("@p_id", id));
            // When no type has that Id, Get returns null.
            return row == null ? null : DataRowMapper.Fill(new PaymentTypeBE(), row);
        }

        public List<PaymentTypeBE> GetAll()
        {
            // Types with the same SortOrder come lowest Id first.
            return DataRowMapper.FillAll<PaymentTypeBE>(_currentDb.GetDataTable(Select + "ORDER BY t.SortOrder, t.Id;"));
        }
    }
}
