/*
 * Keeps translation keys as constants, grouped in static classes by the callers that use them.
 * String keys sit in Words, ResourcesIds, ColumnTranslation, ColumnTranslations,
 * ClassTranslations, StringId, LanguageStrings and the nested TK.Reports classes, and int phrase
 * ids sit in the nested Culture classes. Nothing here holds state or runs code.
 */
namespace RalnoRa.GC.Reports
{
    // Phrase keys that some reports name by member instead of by phrase id. Their phrase ids are
    // not in the repository, so each key is its own name and Language.Translate(string) gives the
    // usual fallback text for it ("<key>:TRANSLATE"). The Culture keys carry their phrase id in
    // their names, and that id is their value.

    public static class Words
    {
        /// <summary>
        /// Each value equals its member name, so the text looked up is the name itself. Because
        /// these are const, the string is copied into each calling assembly at build time, and a
        /// changed value reaches those callers only after they are rebuilt.
        /// </summary>
        public const string Account = "Account";
        public const string AccountBalance = "AccountBalance";
        public const string AccountHeading = "AccountHeading";
        public const string AccountHeadingBalance = "AccountHeadingBalance";
        public const string AccountManageridColumn = "AccountManageridColumn";
        public const string Actually = "Actually";
        public const string AllAccounts = "AllAccounts";
        public const string Amount = "Amount";
        public const string Balance = "Balance";
        public const string BusinessAccount = "BusinessAccount";
        public const string BusinessAccountLedger = "BusinessAccountLedger";
        public const string ClickHereToSetTheEndDate = "ClickHereToSetTheEndDate";
        public const string ClickHereToSetTheInitialDate = "ClickHereToSetTheInitialDate";
        public const string DateFilter = "DateFilter";
        public const string DefaultBudget = "DefaultBudget";
        public const string Document = "Document";
        public const string Documents = "Documents";
        public const string EndDateLabel = "EndDateLabel";
        /// <summary>
        /// Makeractualnetamountnegative keeps this exact spelling and casing as its key. Changing
        /// the value looks up a different key and so shows a different fallback text, while
        /// changing the name breaks every caller that names it.
        /// </summary>
        public const string Makeractualnetamountnegative = "Makeractualnetamountnegative";
        public const string NoAccountHeadingAvailable = "NoAccountHeadingAvailable";
        public const string Noinformationtodisplay = "Noinformationtodisplay";
        public const string ProductDescriptionhDepreciation = "ProductDescriptionhDepreciation";
        public const string ProductIdhGridColumn = "ProductIdhGridColumn";
        public const string ShowAccountBalance = "ShowAccountBalance";
        public const string ShowDefaultBudget = "ShowDefaultBudget";
        public const string StartDate = "StartDate";
        /// <summary>
        /// Times and TotalTime are separate keys, so translating one leaves the other on its
        /// fallback.
        /// </summary>
        public const string Times = "Times";
        public const string TotalTime = "TotalTime";
    }

    /// <summary>
    /// ResourcesIds.WithTaxes and LanguageStrings.WithTaxes hold the same string, so both look up
    /// one key, and a translation added for it shows under either class.
    /// </summary>
    public static class ResourcesIds
    {
        /// <summary>
        /// AllTerminals, FilterByTerminal, Terminal and TerminalList are four distinct keys, even
        /// though they share a word.
        /// </summary>
        public const string AllTerminals = "AllTerminals";
        public const string FilterByTerminal = "FilterByTerminal";
        public const string FilterOption = "FilterOption";
        public const string FinalYear = "FinalYear";
        public const string GeneralValues = "GeneralValues";
        public const string InitialCustomer = "InitialCustomer";
        public const string InitialYear = "InitialYear";
        public const string NetValues = "NetValues";
        public const string Period = "Period";
        public const string Taxes = "Taxes";
        public const string Terminal = "Terminal";
        public const string TerminalList = "TerminalList";
        public const string ViewBy = "ViewBy";
        public const string WithTaxes = "WithTaxes";
    }

    /// <summary>
    /// ColumnTranslation and ColumnTranslations differ by one letter, and none of their members
    /// appears in both. A caller that names the wrong class therefore fails to build instead of
    /// silently reading another key.
    /// </summary>
    public static class ColumnTranslation
    {
        public const string AuditLogColumn_Title_Terminal = "AuditLogColumn_Title_Terminal";
        public const string DocumentColumn_Title_EntityEmail = "DocumentColumn_Title_EntityEmail";
        public const string DocumentColumn_Title_UserName = "DocumentColumn_Title_UserName";
        /// <summary>
        /// EntityColumn_ConatctEmail has this spelling in both name and value. Editing only one of
        /// them makes the key differ from the member that callers name.
        /// </summary>
        public const string EntityColumn_ConatctEmail = "EntityColumn_ConatctEmail";
        public const string EntityColumn_MobilePhone3 = "EntityColumn_MobilePhone3";
        public const string EntityColumn_OutraTelefone = "EntityColumn_OutraTelefone";
        public const string EntityColumn_PhoneControl = "EntityColumn_PhoneControl";
        public const string EntityColumn_PhoneControl2 = "EntityColumn_PhoneControl2";
        public const string EntityColumn_PublicationDate = "EntityColumn_PublicationDate";
        public const string EntityColumn_TelPhone = "EntityColumn_TelPhone";
        public const string EntityColumn_TelPhone2 = "EntityColumn_TelPhone2";
        public const string EntityColumn_Title_ContactName = "EntityColumn_Title_ContactName";
        public const string EntityColumn_Title_KeyId = "EntityColumn_Title_KeyId";
        public const string EntityColumn_Title_Name = "EntityColumn_Title_Name";
        public const string EntityColumn_Title_Type = "EntityColumn_Title_Type";
        public const string Entity_Field_Title_Email2 = "Entity_Field_Title_Email2";
        public const string ExportLogReportColumn_Title_UserKeyId = "ExportLogReportColumn_Title_UserKeyId";
        public const string ExportLogReportColumn_Title_ViewId = "ExportLogReportColumn_Title_ViewId";
        public const string ReportDateColumn_Title_FileExtension = "ReportDateColumn_Title_FileExtension";
        /// <summary>
        /// ReportDateColumn_Title_osdate is lower case after the last underscore, and that casing
        /// is part of the key.
        /// </summary>
        public const string ReportDateColumn_Title_osdate = "ReportDateColumn_Title_osdate";
    }

    /// <summary>
    /// The twelve month keys are listed alphabetically, not in calendar order; the order of the
    /// members has no effect on their values.
    /// </summary>
    public static class ColumnTranslations
    {
        public const string Report_April = "Report_April";
        public const string Report_August = "Report_August";
        public const string Report_December = "Report_December";
        public const string Report_February = "Report_February";
        public const string Report_January = "Report_January";
        public const string Report_July = "Report_July";
        public const string Report_June = "Report_June";
        public const string Report_March = "Report_March";
        public const string Report_May = "Report_May";
        public const string Report_November = "Report_November";
        public const string Report_October = "Report_October";
        public const string Report_September = "Report_September";
        /// <summary>
        /// The two TotalTaxReport keys sit in this class beside the month keys, not in
        /// ColumnTranslation.
        /// </summary>
        public const string TotalTaxReport_Total = "TotalTaxReport_Total";
        public const string TotalTaxReport_Year = "TotalTaxReport_Year";
    }

    /// <summary>
    /// The customer and supplier keys are two separate strings, so each can be translated on its
    /// own.
    /// </summary>
    public static class ClassTranslations
    {
        public const string TotalEntityByYearMonthReport_Customer = "TotalEntityByYearMonthReport_Customer";
        public const string TotalEntityByYearMonthReport_Supplier = "TotalEntityByYearMonthReport_Supplier";
    }

    /// <summary>
    /// StringId.EntityName and StringId.ItemKeyId are separate from TK.Reports.Data.EntityKeyId and
    /// TK.Reports.Data.Name, because their strings differ.
    /// </summary>
    public static class StringId
    {
        public const string EntityName = "EntityName";
        public const string Item = "Item";
        public const string ItemDescription = "ItemDescription";
        public const string ItemKeyId = "ItemKeyId";
        public const string StockQuantity = "StockQuantity";
        public const string TRXDate = "TRXDate";
        public const string TRXDocument = "TRXDocument";
        public const string TRXEntity = "TRXEntity";
        public const string TRXQuantity = "TRXQuantity";
    }

    /// <summary>
    /// The three ChartType keys are independent strings, and nothing here ties them together.
    /// </summary>
    public static class LanguageStrings
    {
        public const string ChartType = "ChartType";
        public const string ChartTypeBar = "ChartTypeBar";
        public const string ChartTypeSpline = "ChartTypeSpline";
        public const string OtherParameters = "OtherParameters";
        public const string TotalSalesPurchasesByMonthChart = "TotalSalesPurchasesByMonthChart";
        public const string WithTaxes = "WithTaxes";
    }

    /// <summary>
    /// TK nests Reports and then Data, so callers write the full path, for example
    /// TK.Reports.Data.Total.
    /// </summary>
    public static class TK
    {
        public static class Reports
        {
            /// <summary>
            /// InitialDate and InitialDateCaption, like EndDate and EndDateCaption, are distinct
            /// keys, and each needs its own translation.
            /// </summary>
            public const string DateSelect = "DateSelect";
            public const string EndDate = "EndDate";
            public const string EndDateCaption = "EndDateCaption";
            public const string InitialDate = "InitialDate";
            public const string InitialDateCaption = "InitialDateCaption";
            public const string TopSuppliers = "TopSuppliers";
            public const string TopTable = "TopTable";
            public const string TotalByEntity = "TotalByEntity";
            public const string TotalSalesByEntity = "TotalSalesByEntity";

            /// <summary>
            /// Data holds the keys that sit one level below Reports, under the path
            /// TK.Reports.Data.
            /// </summary>
            public static class Data
            {
                public const string EntityKeyId = "EntityKeyId";
                public const string Name = "Name";
                public const string PostalCode = "PostalCode";
                public const string Salesman = "Salesman";
                public const string Total = "Total";
                public const string TotalCost = "TotalCost";
                /// <summary>
                /// TotalProfit, TotalCost and Total are three separate keys despite the shared
                /// prefix.
                /// </summary>
                public const string TotalProfit = "TotalProfit";
            }
        }
    }

    /// <summary>
    /// Unlike the classes above, Culture holds int constants, so they go where an int phrase id is
    /// taken, as in the reports' own Language.Translate(45125) calls.
    /// </summary>
    public static class Culture
    {
        public static class EnumTranslation
        {
            /// <summary>
            /// The number inside each name repeats the value, so a changed value needs the name
            /// changed with it, or the two disagree.
            /// </summary>
            public const int Translation_10163_Comments = 10163;
            public const int Translation_14119_Receipt = 14119;
            public const int Translation_20041_Credit = 20041;
            public const int Translation_30137_Direct_Debit = 30137;
            public const int Translation_35155_Code = 35155;
            public const int Translation_35156_Name = 35156;
            public const int Translation_35268_Doc_shortname = 35268;
            public const int Translation_38833_Todas = 38833;
            public const int Translation_43178_Reference_Type = 43178;
            public const int Translation_43179_Document = 43179;
            public const int Translation_43180_Account = 43180;
            public const int Translation_43182_Other = 43182;
            public const int Translation_43183_Entity = 43183;
            public const int Translation_43184_Reference = 43184;
            public const int Translation_43185_Amount = 43185;
            public const int Translation_43186_Paid = 43186;
            public const int Translation_43187_Paid_Date = 43187;
            public const int Translation_43188_Sinconizing_Validation = 43188;
            public const int Translation_43189_Reference_Validation = 43189;
            public const int Translation_43190_Solved = 43190;
            public const int Translation_43191_Validation_Motive = 43191;
            public const int Translation_43192_Validation_Date = 43192;
            public const int Translation_43193_Validation_User = 43193;
        }

        /// <summary>
        /// EnumClassTranslation is kept apart from EnumTranslation and holds a single id.
        /// </summary>
        public static class EnumClassTranslation
        {
            public const int Report_38823_Manual_Payments_by_Cashier = 38823;
        }
    }
}
