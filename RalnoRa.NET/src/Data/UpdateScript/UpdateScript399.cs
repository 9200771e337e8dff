/*
 * Moves each customer's addresses out of customeraddress for one schema step. Execute first
 * snapshots each customer's lowest-Id address into temp_customeraddress, outside any transaction.
 * Inside a transaction it then copies that address onto the customer's entities row and deletes it
 * from customeraddress. It adds address type 99 and copies every remaining address into
 * entityaddresses as type 99 with entity type 0, then restores the snapshot rows. For a customer
 * with addresses Id 3, 5 and 9, the entity takes Id 3's fields, entityaddresses gains the rows
 * from 5 and 9, and customeraddress still holds all three; the finally then drops the snapshot.
 */
using System;

namespace RalnoRa.Data.UpdateScript {
    /// <summary>
    /// Implements IUpdateScript, so it exposes a Version and one entry point per database kind;
    /// both entry points lead to the same Execute.
    /// </summary>
    internal class UpdateScript399 : IUpdateScript {
        public int Version => 399;

        /// <summary>
        /// Hands off to Execute, which chooses the SQL text from the connection's DatabaseType, not
        /// from which entry point was called.
        /// </summary>
        public void ExecuteMySQL(MySqlDA mySqlDA) {
            // MySqlDA is passed where Execute takes ISqlDA, so it must implement that interface
            // for this to compile.
            Execute(mySqlDA);
        }

        /// <summary>
        /// Uses the same steps as ExecuteMySQL; only the dialect branch inside Execute differs.
        /// </summary>
        public void ExecuteSQLite(SqliteDA sqliteDA) {
            // SqliteDA goes in as ISqlDA as well, so the temp-table and transaction steps are
            // shared by both databases.
            Execute(sqliteDA);
        }

        /// <summary>
        /// Order matters: the snapshot must exist before the delete, and the finally drops it
        /// whether the transaction commits or rolls back.
        /// </summary>
        void Execute(ISqlDA db) {
            // Runs before StartTransaction and outside the try block. If this command throws, no
            // transaction is opened and the finally below never runs, so nothing is dropped. The
            // delete later in the script relies on this snapshot to know which rows to take out
            // and put back.
            db.ExecuteCommand(CreateTempTableQuery); 
            // The try covers the transaction and the single data command. Its finally therefore
            // runs once the snapshot exists, whether the step succeeds or fails.
            try {
                // The update, delete and three inserts all run inside this one transaction. A
                // failure at any point rolls all of them back together, so entities,
                // customeraddress and entityaddresses are never left half-changed.
                db.StartTransaction();

                // DatabaseType 1 selects the MySQL dialect; any other value takes the SQLite text,
                // which cannot use UPDATE with JOIN.
                if (db.DatabaseType == 1) {
                        // The whole multi-statement text is passed as one command. All five
                        // statements either complete in this call or throw out of it to the catch.
                        db.ExecuteCommand(UpdateQueryMySql);
                    }
                else {
                    // The SQLite text does the same steps in the same order. It filters with
                    // correlated subqueries and an IN list instead of the joins the MySQL text
                    // uses.
                    db.ExecuteCommand(UpdateQuerySqlLite);
                }

                // Reached only when the data command returned without throwing, so the commit
                // covers the full set of statements.
                db.CommitTransaction();
            }
            catch (Exception e) {
                // Rolling back restores the tables, but the inserted addresstype 99 row would make
                // a rerun fail on a duplicate key if that row somehow survived.
                db.RollbackTransaction();
                // A bare throw rethrows the same exception with its stack intact. The caller still
                // sees the step fail after the rollback, and the finally block still runs before
                // the exception leaves Execute.
                throw;
            }finally {
                // Runs after a commit and also after the catch block's rollback and rethrow. The
                // snapshot table therefore does not outlive a completed call. If this drop itself
                // throws during the failure path, its exception replaces the one rethrown above.
                db.ExecuteCommand(DropTempTableQuery);
            }
        }

        /// <summary>
        /// Each customer's lowest-Id address is copied onto the entity; customers with no address
        /// row keep their entity fields unchanged because of the inner joins.
        /// </summary>
        string UpdateQueryMySql => @" 
                                        UPDATE entities
                                        INNER JOIN  customeraddress AS ca ON (ca.CustomerKeyId=entities.KeyId)
                                        INNER JOIN (
			                                        SELECT MIN(Id) AS IdMin
			                                        FROM customeraddress as srcTbl
			                                        GROUP BY CustomerKeyId
			                                        ) as caSrc
                                        ON (caSrc.IdMin=ca.Id)
                                        SET entities.Address=ca.address,
	                                        entities.PortNumber=ca.Number,
                                            entities.Complement=ca.Complement,
                                            entities.Neighborhood=ca.Neighborhood,
                                            entities.City=ca.City,
	                                        entities.PostalCode=ca.ZipCode,
                                            entities.Reference=ca.Reference,
                                            entities.DeliveryRegionId=ca.DeliveryRegionId
                                            ;
                                       
                                        DELETE customeraddress
                                        FROM customeraddress
                                        INNER JOIN temp_customeraddress ON (temp_customeraddress.Id=customeraddress.Id);
                                        
                                        INSERT INTO addresstype
                                        VALUES (99, 'Delivery');

                                        INSERT INTO entityaddresses (AddressType, EntityType, EntityKeyId, AddressLine1, portNumber, Neighborhood, Complement, Reference, DeliveryRegionId, City, PostalCode)
                                        SELECT 99, 0, CustomerKeyId, Address, Number, Neighborhood, Complement, Reference, DeliveryRegionId, City, ZipCode
                                        FROM customeraddress;

                                        INSERT INTO customeraddress
                                        SELECT * FROM temp_customeraddress; ";


        /// <summary>
        /// Same effect as the MySQL text: every correlated subquery orders by Id with LIMIT 1 to
        /// pick the lowest-Id address, and the EXISTS filter stops customers without addresses from
        /// being set to null.
        /// </summary>
        string UpdateQuerySqlLite => @"
                                UPDATE entities
                                SET Address = (
                                    SELECT address
                                    FROM customeraddress
                                    WHERE keyId = CustomerKeyId
                                    ORDER BY Id
                                    LIMIT 1
                                ),
                                PortNumber = (
                                    SELECT Number
                                    FROM customeraddress
                                    WHERE keyId = CustomerKeyId
                                    ORDER BY Id
                                    LIMIT 1
                                ),
                                Complement = (
                                    SELECT Complement
                                    FROM customeraddress
                                    WHERE keyId = CustomerKeyId
                                    ORDER BY Id
                                    LIMIT 1
                                ),
                                Neighborhood = (
                                    SELECT Neighborhood
                                    FROM customeraddress
                                    WHERE keyId = CustomerKeyId
                                    ORDER BY Id
                                    LIMIT 1
                                ),
                                City = (
                                    SELECT City
                                    FROM customeraddress
                                    WHERE keyId = CustomerKeyId
                                    ORDER BY Id
                                    LIMIT 1
                                ),
                                PostalCode = (
                                    SELECT ZipCode
                                    FROM customeraddress
                                    WHERE keyId = CustomerKeyId
                                    ORDER BY Id
                                    LIMIT 1
                                ),
                                Reference = (
                                    SELECT Reference
                                    FROM customeraddress
                                    WHERE keyId = CustomerKeyId
                                    ORDER BY Id
                                    LIMIT 1
                                ),
                                DeliveryRegionId = (
                                    SELECT DeliveryRegionId
                                    FROM customeraddress
                                    WHERE keyId = CustomerKeyId
                                    ORDER BY Id
                                    LIMIT 1
                                )
                                WHERE EXISTS (
                                    SELECT 1
                                    FROM customeraddress
                                    WHERE keyId = CustomerKeyId
                                );
                               
                                DELETE FROM customeraddress
                                WHERE Id IN (SELECT Id FROM temp_customeraddress);
                                
                                INSERT INTO addresstype
                                VALUES (99, 'Delivery');

                                INSERT INTO entityaddresses (AddressType, EntityType, EntityKeyId, AddressLine1, portNumber, Neighborhood, Complement, Reference, DeliveryRegionId, City, PostalCode)
                                SELECT 99, 0, CustomerKeyId, Address, Number, Neighborhood, Complement, Reference, DeliveryRegionId, City, ZipCode
                                FROM customeraddress;

                                INSERT INTO customeraddress
                                SELECT * FROM temp_customeraddress; ";


        /// <summary>
        /// Snapshot of one row per customer before anything is deleted; it lives outside the
        /// transaction and is rebuilt only if absent, so a leftover table from an earlier run is
        /// reused as is.
        /// </summary>
        string CreateTempTableQuery => @"
                                        CREATE TABLE IF NOT EXISTS temp_customeraddress AS
                                        SELECT *
                                        FROM customeraddress
                                        WHERE Id IN (
                                            SELECT MIN(Id)
                                            FROM customeraddress
                                            GROUP BY CustomerKeyId
                                        )
                                        ORDER BY Id;";

        /// <summary>
        /// IF EXISTS lets the drop succeed even when the table is already gone, so the finally
        /// block does not add a second error.
        /// </summary>
        string DropTempTableQuery => "DROP TABLE IF EXISTS temp_customeraddress;";
    }
}
