/*
 * Adds the UseAutoFill column to BatchType from the constructor and creates the
 * CloudwareIntegrationPayments table for DbScriptRunFromVersion.Version202002. There is no
 * post-execute work.
 */
using System.Collections.Generic;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    public class MySqlInit202002 : DatabaseInitializerBase
    {
        public MySqlInit202002( MySqlDA db )
            : base( db, DbScriptRunFromVersion.Version202002 )
        {
            AddDatabaseColumn( new DbBool( "BatchType", "UseAutoFill", false, "0" ) );
        }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            return ColumnCreationDictionary;
        }

        public override string GetExecuteCommands()
        {
            string executeCommands = string.Empty;

            // The composite key (DocGuid, PaymentId) lets the same PaymentId appear under many
            // documents but only once per document. IF NOT EXISTS keeps a rerun from failing.
            executeCommands += @"CREATE TABLE IF NOT EXISTS CloudwareIntegrationPayments
                        (
                            DocGuid             VARCHAR(50)     NOT NULL,
                            PaymentId           VARCHAR(50)     NOT NULL,
                            PRIMARY KEY (DocGuid, PaymentId)
                        ); ";

            return executeCommands;
        }

        public override string GetPostExecuteCommands()
        {
            string postExecCommands = string.Empty;

            return postExecCommands;
        }
    }
}
