/*
 * Widens address columns and, for licences whose client country is not Brazil, fills blank entity
 * cities from the state column. Each engine runs its steps inside one transaction, rolls back when
 * any command throws and rethrows so the caller sees the failure. SQLite only gets the city copy,
 * while the column changes run on MySQL alone.
 */
using System;
using RalnoRa.Utils;

namespace RalnoRa.Data.UpdateScript {
    internal class UpdateScript400 : IUpdateScript {
        public int Version => 400;

        public void ExecuteMySQL(MySqlDA mySqlDA) {
            try {
                mySqlDA.StartTransaction();
                mySqlDA.ExecuteCommand(AlterTableEntitiesMySQL);
                mySqlDA.ExecuteCommand(AlterTableEntityaddressesMySQL);

                // The city copy runs only when the licence country code differs from
                // Phone.BRAZIL_CODE, so for Brazil the city values stay as they are.
                if (XDLicence.ClientCountryCode != Phone.BRAZIL_CODE) {
                    mySqlDA.ExecuteCommand(MigrateStateToCity); 
                }
                mySqlDA.CommitTransaction();

            }
            catch (Exception e) {
                mySqlDA.RollbackTransaction();
                // The bare throw keeps the original stack trace after the rollback.
                throw;
            }
        }

        public void ExecuteSQLite(SqliteDA sqliteDA) {
            try {
                sqliteDA.StartTransaction();
                if (RalnoRa.Utils.XDLicence.ClientCountryCode != Phone.BRAZIL_CODE) {
                    sqliteDA.ExecuteCommand(MigrateStateToCity);
                }
                sqliteDA.CommitTransaction();
            }catch (Exception e) {
                sqliteDA.RollbackTransaction();
                throw;
            }
        }

        /// <summary>
        /// MODIFY COLUMN replaces each whole column definition with the one written here.
        /// </summary>
        private string AlterTableEntitiesMySQL => @"
                                        ALTER TABLE entities
                                        MODIFY COLUMN AddressLine2 VARCHAR(200),
                                        MODIFY COLUMN Neighborhood VARCHAR(100),
                                        MODIFY COLUMN complement VARCHAR(100);";

        private string AlterTableEntityaddressesMySQL => @"
                                        ALTER TABLE entityaddresses
                                        MODIFY COLUMN AddressLine1 VARCHAR(200),
                                        MODIFY COLUMN AddressLine2 VARCHAR(200),
                                        MODIFY COLUMN city VARCHAR(50),
                                        MODIFY COLUMN postalCode VARCHAR(20),
                                        MODIFY COLUMN country VARCHAR(20),
                                        MODIFY COLUMN neighborhood VARCHAR(100),
                                        MODIFY COLUMN complement VARCHAR(100),
                                        MODIFY COLUMN state VARCHAR(50);";

        /// <summary>
        /// Matches both empty-string and NULL cities: a row with city 'X' keeps it, while city ''
        /// with state 'Y' ends with city 'Y'.
        /// </summary>
        private string MigrateStateToCity =>
                                        "UPDATE entities SET city = state where city='' OR city is null;";
    }
}
