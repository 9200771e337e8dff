/*
 * Turns positive totals of isChange rows in invoicePaymentDetails negative, running the same
 * statement on MySQL and SQLite.
 */
using System;

namespace RalnoRa.Data.UpdateScript {
    internal class UpdateScript398 : IUpdateScript {
        public int Version => 398;

        public void ExecuteMySQL(MySqlDA mySqlDA) {
            mySqlDA.ExecuteCommand(UpdateQuery);
        }

        public void ExecuteSQLite(SqliteDA sqliteDA) {
            sqliteDA.ExecuteCommand(UpdateQuery);
        }

        /// <summary>
        /// Only totals above zero match, so a second run changes nothing: 5 becomes -5, then no
        /// longer matches.
        /// </summary>
        private string UpdateQuery => @"UPDATE invoicePaymentDetails 
                                    SET 
                                        total = - total
                                    WHERE
                                        isChange AND total > 0;";
    }
}
