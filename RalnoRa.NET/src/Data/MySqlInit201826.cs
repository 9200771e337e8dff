/*
 * Schema step for DbScriptRunFromVersion.Version201826 on MySQL. It adds no columns, creates the
 * ItemContractDetailRecord and ItemContractRecord tables, and later removes the TotalQuantity and
 * TotalValue columns from itemcontractdetail when they are present. The class works only through
 * its three overrides, which return column instructions or SQL text to DatabaseInitializerBase.
 * None of them executes SQL itself.
 */
using System;
using System.Collections.Generic;

namespace RalnoRa.Data
{
    public class MySqlInit201826 : DatabaseInitializerBase
    {
        /// <summary>
        /// Hands the MySqlDA and this step's version tag to the base. This class stores no state of
        /// its own.
        /// </summary>
        public MySqlInit201826(MySqlDA db) : base(db, DbScriptRunFromVersion.Version201826) { }

        /// <summary>
        /// No column instructions are added here, so ColumnCreationDictionary is returned as it
        /// already stands.
        /// </summary>
        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            return this.ColumnCreationDictionary;
        }

        public override string GetExecuteCommands()
        {
            // Both CREATE statements use IF NOT EXISTS, so running the text again leaves existing
            // tables and their data untouched. Each statement ends in a semicolon, so the joined
            // text splits cleanly into two statements. Value and quantity columns are DECIMAL(18,
            // 6) and default to 0, and each table indexes ItemKeyId as ItemKeyIdX.
            return string.Empty +
                        @"CREATE TABLE IF NOT EXISTS ItemContractDetailRecord
                        (
                            Guid                    VARCHAR(50)     NOT NULL PRIMARY KEY,
                            RecordGuid              VARCHAR(50)     NOT NULL,
                            ItemKeyId               VARCHAR(25)     NOT NULL,
                            ComponentKeyId          VARCHAR(25)     NOT NULL,
                            DetailType              INTEGER         NOT NULL,
                            Max_Value               DECIMAL(18, 6)  NOT NULL DEFAULT 0,
                            MaxQuantity             DECIMAL(18, 6)  NOT NULL DEFAULT 0,
                            AttributeCode           VARCHAR(100),
                            RecordDate              DATETIME NOT NULL,
                            TotalValue              DECIMAL(18, 6)  NOT NULL DEFAULT 0,
                            TotalQuantity           DECIMAL(18, 6)  NOT NULL DEFAULT 0,
                            INDEX `ItemKeyIdX` (`ItemKeyId`)
                        ); " +
                        @"CREATE TABLE IF NOT EXISTS ItemContractRecord
                        (
                            Guid                VARCHAR(50)     NOT NULL PRIMARY KEY,
                            ExpireTimeUnit      INTEGER         NOT NULL DEFAULT 1,
                            ExpireTime          INTEGER         NOT NULL DEFAULT 0,
                            Max_Value           DECIMAL(18,6)   NOT NULL DEFAULT 0,
                            TaxInclude          BOOLEAN         NOT NULL,
                            ItemKeyId           VARCHAR(25)     NOT NULL,
                            RecordDate          DATETIME        NOT NULL,
                            EntityKeyId         VARCHAR(25)     NOT NULL,
                            DocumentGuid        VARCHAR(50)     NOT NULL,
                            DocumentDetailGuid  VARCHAR(50)     NOT NULL,
                            TotalValue          DECIMAL(18,6)   NOT NULL DEFAULT 0,
                            ExpiredDate         DATETIME        NOT NULL,
                            Credited            BOOLEAN         NOT NULL,
                            FullyCharged        BOOLEAN         NOT NULL,
                            Inactive            BOOLEAN         NOT NULL,
                            INDEX `ItemKeyIdX` (`ItemKeyId`)
                        ); ";
        }

        public override string GetPostExecuteCommands()
        {
            string sql = string.Empty;
            // A drop is appended only when ColumnExists reports the column, because MySQL rejects
            // dropping a column that is not there. Once both columns are gone, both checks fail
            // and the method returns an empty string.
            if (Database.ColumnExists("itemcontractdetail", "TotalQuantity"))
                sql += "alter table itemcontractdetail drop column TotalQuantity;";
            if (Database.ColumnExists("itemcontractdetail", "TotalValue"))
                sql += "alter table itemcontractdetail drop column TotalValue;";
                
            return sql;
        }

    }
}
