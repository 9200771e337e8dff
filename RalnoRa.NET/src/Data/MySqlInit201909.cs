/*
 * Adds the STTax column to itemstaxesbrasil and, only for clients whose country code is 55, fills
 * that table from items. The column is registered in GetColumnCreationDictionary, and
 * GetExecuteCommands has nothing to run. The copy lives in GetPostExecuteCommands because its
 * INSERT names STTax, so it relies on that column already being present.
 */
using System.Collections.Generic;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    public class MySqlInit201909 : DatabaseInitializerBase
    {
        public MySqlInit201909( MySqlDA db )
            : base( db, DbScriptRunFromVersion.Version201909 )
        {
        }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            AddDatabaseColumn( new DbDecimal( "itemstaxesbrasil", "STTax", 12, 6, false, "" ) );

            return ColumnCreationDictionary;
        }

        public override string GetExecuteCommands()
        {
            string executeCommands = string.Empty;

            return executeCommands;
        }

        public override string GetPostExecuteCommands()
        {
            string postExecCommands = string.Empty;

            // For any other country code the method returns an empty string, so no rows are
            // copied.
            if( RalnoRa.Utils.XDLicence.ClientCountryCode == 55)
            {
                // INSERT IGNORE skips items whose KeyId already exists as an ItemKeyId instead of
                // aborting the statement, so running it again leaves existing rows unchanged. The
                // 26 target columns line up with 26 selected values: KeyId through FcpTax are
                // copied from items (18 values), and the eight literal zeros fill FcpSTTax,
                // RedBCTax, MVASTTax, RedBCSTTax, ICMSSTTax, DifTax, CredSNTax and STTax.
                postExecCommands += $@"INSERT IGNORE INTO itemstaxesbrasil (
	                            ItemKeyId, 
	                            Cfop, 
	                            NcmCode, 
	                            NcmRegion, 
	                            CestCode, 
	                            IcmsCode, 
	                            IcmsTax, 
	                            PisInCode, 
	                            PisInTax, 
	                            PisOutCode, 
	                            PisOutTax, 
	                            CofinsInCode, 
	                            CofinsInTax, 
	                            CofinsOutCode, 
	                            CofinsOutTax, 
	                            IpiCode, 
	                            IpiTax, 
	                            FcpTax, 
	                            FcpSTTax, 
	                            RedBCTax, 
	                            MVASTTax, 
	                            RedBCSTTax, 
	                            ICMSSTTax, 
	                            DifTax, 
	                            CredSNTax,
                                STTax) 
                            SELECT KeyId, 
	                            Cfop, 
	                            NcmCode, 
	                            NcmRegion, 
	                            CestCode, 
	                            IcmsCode, 
	                            IcmsTax, 
	                            PisInCode, 
	                            PisInTax, 
	                            PisOutCode, 
	                            PisOutTax, 
	                            CofinsInCode, 
	                            CofinsInTax, 
	                            CofinsOutCode, 
	                            CofinsOutTax, 
	                            IpiCode, 
	                            IpiTax, 
	                            FcpTax, 
	                            0, 
	                            0, 
	                            0, 
	                            0, 
	                            0, 
	                            0, 
	                            0, 
	                            0 
                            FROM items;";
            }

            return postExecCommands;
        }
    }
}
