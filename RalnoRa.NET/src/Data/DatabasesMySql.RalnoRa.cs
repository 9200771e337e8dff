/*
 * Defines a chain of MySQL schema upgrade steps, one class per DbScriptRunFromVersion value, each
 * subclassing DatabaseInitializerBase. Every step passes its MySqlDA and version to the base
 * constructor and overrides three hooks: a dictionary of columns to add, a SQL string to execute,
 * and a SQL string for the post-execute stage. Most steps build their dictionary by calling the
 * inherited AddDatabaseColumn once per column and then returning the inherited
 * ColumnCreationDictionary. A hook returns an empty string when its step has no SQL for that
 * stage.
 */
using MySqlConnector;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// Upgrade step for Version202020 that adds only one integer column to the entities table and
    /// runs no SQL.
    /// </summary>
    public class MySqlInit202020 : DatabaseInitializerBase
    {
        /// <summary>
        /// The version value given to the base is the only thing that distinguishes this step from
        /// its siblings, so each subclass must pass its own DbScriptRunFromVersion member.
        /// </summary>
        public MySqlInit202020(MySqlDA db) : base(db, DbScriptRunFromVersion.Version202020)
        {
        }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            // The "1" string is passed as the column's default, unlike the "0" that the later
            // integer columns use.
            AddDatabaseColumn(new DbInt("entities", "IdentificationNumberInd", false, "1"));
            // Returns the inherited dictionary that AddDatabaseColumn has just filled, so the
            // column added above is included in the result.
            return ColumnCreationDictionary;
        }
        public override string GetExecuteCommands()
        {
            // An empty string here means this step has no SQL for the execute stage.
            return string.Empty;
        }
        public override string GetPostExecuteCommands()
        {
            return string.Empty;
        }
    }
    /// <summary>
    /// Upgrade step for Version202022 that adds one boolean flag to items with a "0" default.
    /// </summary>
    public class MySqlInit202022 : DatabaseInitializerBase
    {
        public MySqlInit202022(MySqlDA db) : base(db, DbScriptRunFromVersion.Version202022)
        {
        }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            AddDatabaseColumn(new DbBool("items", "InformativeTax", false, "0"));
            return ColumnCreationDictionary;
        }
        public override string GetExecuteCommands()
        {
            return string.Empty;
        }
        public override string GetPostExecuteCommands()
        {
            return string.Empty;
        }
    }
    /// <summary>
    /// Upgrade step for Version202024 whose only change is SQL; it adds no columns.
    /// </summary>
    public class MySqlInit202024 : DatabaseInitializerBase
    {
        public MySqlInit202024(MySqlDA db) : base(db, DbScriptRunFromVersion.Version202024)
        {
        }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            // Returns a fresh empty dictionary rather than the inherited ColumnCreationDictionary,
            // so no columns are requested for this version.
            return new Dictionary<string, string>();
        }
        public override string GetExecuteCommands()
        {
            // MySQL's MODIFY COLUMN replaces the whole column definition, so any attributes not
            // repeated here, such as NOT NULL or a default, are not kept on TechnicalReport.
            return "alter table serviceOrder modify column TechnicalReport varchar(4000);";
        }
        public override string GetPostExecuteCommands()
        {
            return string.Empty;
        }
    }
    /// <summary>
    /// Upgrade step for Version202026 that adds columns to four tables and inserts one
    /// document-type row when the installation is flagged as Brazil.
    /// </summary>
    public class MySqlInit202026 : DatabaseInitializerBase
    {
        public MySqlInit202026(MySqlDA db) : base(db, DbScriptRunFromVersion.Version202026)
        {
        }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            AddDatabaseColumn(new DbText("salesnfce", "additionalinfo", true, string.Empty));
            AddDatabaseColumn(new DbBool("pricetables", "IsCloudTable", false, "0"));
            AddDatabaseColumn(new DbLongText("ItemsGroups", "ExternalReferences", true, string.Empty));
            AddDatabaseColumn(new DbInt("itemstaxesbrasil", "ISSCode", false, "0"));
            // In decimal(12,6), six of the twelve digits come after the point, so ISSTax holds at
            // most six integer digits, e.g. 999999.999999.
            AddDatabaseColumn(new DbDecimal("itemstaxesbrasil", "ISSTax", 12, 6, false, "0"));
            AddDatabaseColumn(new DbBool("itemstaxesbrasil", "HoldISS", false, "0"));

            return this.ColumnCreationDictionary;
        }
        public override string GetExecuteCommands()
        {
            // Starts empty so that non-Brazil installations get an empty command and nothing is
            // run.
            string result = "";
            // The row is inserted only when GlobalVars.GlobalIsBrazil is true. INSERT IGNORE makes
            // MySQL skip a row that would break a primary or unique key, so running the step again
            // does not fail on a duplicate.
            if (GlobalVars.GlobalIsBrazil)
                result = "INSERT IGNORE INTO `XConfigDocumentsTypes` (`EntityType`, `Description`, `CheckingAccountFlow`, `StockFlow`, `KeyId`, `DocumentType`, `CashierFlow`, `InvoiceType`, `PrintSystemType`, `CertificationPT`, `LimitValue`, `NifLimit`, `FullInfoLimit`, `ReplacementDocumentTypeId`, `SyncStamp`, `GlobalDocument`, `KeepPDF`, `Keep`, `Instances`, `ReportLayout`, `IsTaxIncluded`, `SendEmail`, `IsValued`, `StockBehaviour`, `DefaultEntityType`, `VoucherExpirationDays`, `VoucherDeductibleAfter`, `ExtraTableRequired`, `PrintSortByItemgroup`, `HtmlLayout`, `Inactive`, `IsAdvancement`, `MandatoryExtraReference`, `SerialNumbersRequest`, `BatchesRequest`, `MoveSetting`, `ShowCostChanges`, `DocumentOrder`)    VALUES (1, 'NFSe', 1, 2, 'NFS', 0, 1, 'FT', 1, 0, '9999999.000000', '9999999.000000', '0.000000', NULL, '2019-02-01 17:54:09', 0, 0, 0, 3, 'Default', 0, 0, 1, 0, 0, 0, 0, 0, 0, 'Default', 0, 0, 0, 0, 0, 0, 0, 3);";
            return result;
        }
        public override string GetPostExecuteCommands()
        {
            return string.Empty;
        }
    }
    /// <summary>
    /// Upgrade step for Version202027 that adds the same ATCUD varchar(50) column to the document
    /// counters table and five document header tables.
    /// </summary>
    public class MySqlInit202027 : DatabaseInitializerBase
    {
        public MySqlInit202027(MySqlDA db) : base(db, DbScriptRunFromVersion.Version202027)
        {
        }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            AddDatabaseColumn(new DbVarchar("XConfigDocumentsCounters", "ATCUD", 50, false));
            AddDatabaseColumn(new DbVarchar("DocumentsHeaders", "ATCUD", 50, false));
            AddDatabaseColumn(new DbVarchar("docheaderscanceled", "ATCUD", 50, false));
            AddDatabaseColumn(new DbVarchar("docheadersmanual", "ATCUD", 50, false));
            AddDatabaseColumn(new DbVarchar("SuspendedDocumentsHeaders", "ATCUD", 50, false));
            AddDatabaseColumn(new DbVarchar("receiptsheaders", "ATCUD", 50, false));
            return this.ColumnCreationDictionary;
        }
        public override string GetExecuteCommands()
        {
            return string.Empty;
        }
        public override string GetPostExecuteCommands()
        {
            return string.Empty;
        }
    }
    /// <summary>
    /// Upgrade step for Version202101 that adds subscription and contingency columns, plus a
    /// delivery decimal column.
    /// </summary>
    public class MySqlInit202101 : DatabaseInitializerBase
    {
        public MySqlInit202101(MySqlDA db) : base(db, DbScriptRunFromVersion.Version202101)
        {
        }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            AddDatabaseColumn(new DbDateTime("entities", "QeroSubscriptionDate", true, string.Empty));
            AddDatabaseColumn(new DbVarchar("qerocontingency", "PhoneNumber", 20, false));
            AddDatabaseColumn(new DbInt("qerocontingency", "ExclusiveTerminal", false, "0"));
            AddDatabaseColumn(new DbDateTime("qerocontingency", "ExpiryDate", true, string.Empty));
            AddDatabaseColumn(new DbDateTime("qerocontingency", "CreationDate", false, string.Empty));
            // Adds ATCUD to documentsHeadersSub, which is not among the tables that received ATCUD
            // in the Version202027 step.
            AddDatabaseColumn(new DbVarchar("documentsHeadersSub", "ATCUD", 50, false));
            // RepiqueValue uses decimal(12,6), the same precision as ISSTax in Version202026.
            AddDatabaseColumn(new DbDecimal("DeliveryStatus", "RepiqueValue", 12, 6, false, "0"));

            return this.ColumnCreationDictionary;
        }
        public override string GetExecuteCommands()
        {
            return string.Empty;
        }
        public override string GetPostExecuteCommands()
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Upgrade step for Version202102 that adds one varchar(36) column to DeliveryItem.
    /// </summary>
    public class MySqlInit202102 : DatabaseInitializerBase
    {
        public MySqlInit202102(MySqlDA db) : base(db, DbScriptRunFromVersion.Version202102)
        {
        }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            AddDatabaseColumn(new DbVarchar("DeliveryItem", "DetailGuid", 36, true));

            return this.ColumnCreationDictionary;
        }
        public override string GetExecuteCommands()
        {
            return string.Empty;
        }
        public override string GetPostExecuteCommands()
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Upgrade step for Version202104 that adds a movement-type column to QeroContingency and a
    /// discount amount to five header tables, then redefines BenefCode.
    /// </summary>
    public class MySqlInit202104 : DatabaseInitializerBase
    {
        public MySqlInit202104(MySqlDA db) : base(db, DbScriptRunFromVersion.Version202104)
        {
        }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            AddDatabaseColumn(new DbTinyInt("QeroContingency", "MovementType", false, "0"));
            // decimal(18,6) leaves twelve integer digits, twice as many as the decimal(12,6)
            // columns elsewhere in these steps.
            AddDatabaseColumn(new DbDecimal("SuspendedDocumentsHeaders", "QeroDiscountAmount", 18, 6, false, "0"));
            AddDatabaseColumn(new DbDecimal("DocumentsHeaders", "QeroDiscountAmount", 18, 6, false, "0"));
            AddDatabaseColumn(new DbDecimal("DocHeadersCanceled", "QeroDiscountAmount", 18, 6, false, "0"));
            AddDatabaseColumn(new DbDecimal("DocHeadersManual", "QeroDiscountAmount", 18, 6, false, "0"));
            AddDatabaseColumn(new DbDecimal("DocumentsHeadersSub", "QeroDiscountAmount", 18, 6, false, "0"));

            return this.ColumnCreationDictionary;
        }
        public override string GetExecuteCommands()
        {
            // As with any MODIFY, this replaces the full definition of BenefCode with VARCHAR(10),
            // so existing values must fit in ten characters under the server's handling of longer
            // strings.
            return "ALTER TABLE itemstaxesbrasil MODIFY BenefCode VARCHAR(10)";
        }
        public override string GetPostExecuteCommands()
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Upgrade step for Version202105 that adds error-tracking columns to QeroContingency and a
    /// Discarded flag to onlineorderslog.
    /// </summary>
    public class MySqlInit202105 : DatabaseInitializerBase
    {
        public MySqlInit202105(MySqlDA db) : base(db, DbScriptRunFromVersion.Version202105)
        {
        }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            AddDatabaseColumn(new DbTinyInt("QeroContingency", "ErrorSource", false, "0"));
            AddDatabaseColumn(new DbVarchar("QeroContingency", "ErrorDescription", 500, false));
            AddDatabaseColumn(new DbInt("QeroContingency", "Attempts", false, "0"));
            AddDatabaseColumn(new DbBool("onlineorderslog", "Discarded", false, "0"));

            return this.ColumnCreationDictionary;
        }
        public override string GetExecuteCommands()
        {
            return string.Empty;
        }
        public override string GetPostExecuteCommands()
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Upgrade step for Version202106 that adds a SyncStamp timestamp to five header tables and two
    /// customer-related columns.
    /// </summary>
    public class MySqlInit202106: DatabaseInitializerBase
    {
        public MySqlInit202106(MySqlDA db) : base(db, DbScriptRunFromVersion.Version202106)
        {
        }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            // Each SyncStamp column uses now() as its default, so rows inserted afterwards without
            // an explicit value get the insert time.
            AddDatabaseColumn(new DbTimeStamp("DocumentsHeaders", "SyncStamp", true, "now()"));
            AddDatabaseColumn(new DbTimeStamp("DocHeadersCanceled", "SyncStamp", true, "now()"));
            AddDatabaseColumn(new DbTimeStamp("DocumentsHeadersSub", "SyncStamp", true, "now()"));
            AddDatabaseColumn(new DbTimeStamp("DocHeadersManual", "SyncStamp", true, "now()"));
            AddDatabaseColumn(new DbTimeStamp("SuspendedDocumentsHeaders", "SyncStamp", true, "now()"));
            AddDatabaseColumn(new DbVarchar("documentsheadersextradata", "CustomerPhoneNumber", 20, true));
            AddDatabaseColumn(new DbBool("entityaddresses", "DefaultShipmentAddress", false, "0"));

            return this.ColumnCreationDictionary;
        }
        public override string GetExecuteCommands()
        {
            return string.Empty;
        }
        public override string GetPostExecuteCommands()
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Upgrade step for Version202118 that adds SessionDate to deliverystatus and then backfills it
    /// in the post-execute stage.
    /// </summary>
    public class MySqlInit202118 : DatabaseInitializerBase
    {
        public MySqlInit202118(MySqlDA db) : base(db, DbScriptRunFromVersion.Version202118)
        {
        }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            // SessionDate is added as a nullable column, so existing rows begin with NULL until
            // the post-execute UPDATE fills them.
            AddDatabaseColumn(new DbDateTime("deliverystatus", "SessionDate", true, string.Empty));

            return this.ColumnCreationDictionary;
        }
        public override string GetExecuteCommands()
        {
            return string.Empty;
        }
        public override string GetPostExecuteCommands()
        {
            // Copies OrderDate into SessionDate only where SessionDate is still NULL, so rows that
            // already have a value are left alone and a repeated run changes nothing further. The
            // UPDATE relies on the SessionDate column added by this step already existing when it
            // runs.
            return "UPDATE deliverystatus SET SessionDate = OrderDate WHERE SessionDate IS NULL;";
        }
    }
}
