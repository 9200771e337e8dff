using System;

namespace RalnoRa.Utils
{
    /// <summary>
    /// Flags. IgnoreNotBrowsable is 0, so HasFlag(IgnoreNotBrowsable) is always true. Bits combine,
    /// for example InLists | InQuicksearches = 1 + 2 = 3.
    /// </summary>
    [FlagsAttribute]
    public enum BrowsableFlagTypes
    {
        IgnoreNotBrowsable = 0,
        InLists = 1,
        InQuicksearches = 2,
        InReports = 4,
        InEditViews = 8,
        ReadOnly = 16,
        /// <summary>
        /// Apesar de ter a
        /// propriedade Browsable = True, não é mostrado na Listview
        /// SO Tem efeito se a bit Browsable estiver activa.
        /// Para usar: em combinação com 1-InLists e 2-InQuicksearches
        /// </summary>
        IgnoreInList = 32,
        /// <summary>
        ///  Pode tem os mesmos efeitos que a bit 128 "DefaultNotVisible"
        /// Mas não aplica isso na Get do Quicksearach
        /// Para usar: em combinação com 128-DefaultNotVisible
        /// </summary>
        InQuicksearchesNotDefault = 64,
        /// <summary>
        /// Ignora a Get Default do Quicksearch
        /// Para usar: 4182 (que inclui a 64)
        /// </summary>
        DefaultNotVisible = 128,
        /// <summary>
        /// Ignora a Get Default do Objecto
        /// Para usar: em combinação com 2-InQuicksearches
        /// </summary>
        DefaultNotVisibleInObject = 256,
        /// <summary>
        /// Bits used by the report and dashboard libraries. Each takes a bit of its own.
        /// </summary>
        ExportOnly = 1 << 9,
        AddForPreview = 1 << 10,
        ContextMenuItem = 1 << 11,
        NeverSerialize = 1 << 12,
        NeverMerge = 1 << 13,
        HideTree = 1 << 14,
        HideFromLayoutView = 1 << 15,
        Extended = 1 << 16,
        AdvancedReviewOnly = 1 << 17,
        Flags_1 = 1 << 18,
        Flags_4 = 1 << 19,
        AvoidExcel = 1 << 20,
        ShowOnWidget = 1 << 21,
        Required = 1 << 22,
        UnSelectable = 1 << 23,
        Calendar = 1 << 24,
        LogEntity = 1 << 25,
        Internal = 1 << 26,
        ObjectDependency = 1 << 27,
        Options = 1 << 28,
        SDG = 1 << 29,
        TS = 1 << 30,
        /// <summary>
        /// Other names the libraries use for the bits above.
        /// </summary>
        Grid = InLists,
        GridView = InLists,
        GridColumn = InLists,
        GridList = InLists,
        List = InLists,
        Table = InLists,
        AdvancedGridView = InLists,
        AdvancedGridBoundColumn = InLists,
        Visible = InLists,
        DefaultBrowsable = InLists,
        ThirdLevelBrowsable = InLists,
        Entity = InLists,
        Item = InLists,
        ColumnSelection = InLists,
        ColumnSelector = InLists,
        ArchiveTable = InLists,
        Filter = InQuicksearches,
        DialogFilterAdvanced = InQuicksearches,
        SearchVisibility = InQuicksearches,
        ParamBrowsable = InQuicksearches,
        LinkParameter = InQuicksearches,
        Report = InReports,
        ReportColumns = InReports,
        ReportsGenerator = InReports,
        ReportsGroupBy = InReports,
        ReportGraphicsGenerator = InReports,
        Print = InReports,
        PrintableInPortrait = InReports,
        PrintableInMobile = InReports,
        Editor = InEditViews,
        Modify = InEditViews,
        AllForms = InEditViews,
        JustToForm = InEditViews,
        ReadOnlyForm = ReadOnly,
        NoMainEdit = ReadOnly,
        CreateNotBrowsable = ReadOnly,
        NoBrowsable = IgnoreInList,
        ExcludeAll = IgnoreInList,
        ExceptChilds = IgnoreInList,
        ExcludeFromReportColumns = IgnoreInList,
        ExcludeFromReportSummaryColumns = IgnoreInList,
        BrowsableOnlyOnCode = IgnoreInList,
        ExcludeFromVisibleColumns = IgnoreInList,
        InvisibleInColumnConfiguration = IgnoreInList,
        SearchableHidden = InQuicksearchesNotDefault,
        DoNotUseInComboGridColumnFilters = InQuicksearchesNotDefault,
        Hidden = DefaultNotVisible,
        DefaultHidden = DefaultNotVisible,
        NotVisibleForecolunList = DefaultNotVisible,
        TestHidden = DefaultNotVisible,
        RUN_TIME_HIDE = DefaultNotVisible,
        HideSearch = DefaultNotVisible,
        ExcludeSearch = DefaultNotVisible,
        HideGuid = DefaultNotVisible,
        Csv = ExportOnly,
        IgnoreInExport = AvoidExcel,
        DO_NOT_EXPORT = AvoidExcel,
        Contextual = ContextMenuItem,
        ContextMenuColumnChooser = ContextMenuItem,
        ExtraDataField = Extended,
        AdvancedDetails = AdvancedReviewOnly,
        IsInternal = Internal,
        InternalUsage = Internal,
        Debug = Internal,
        Remote = Internal,
        All = InLists | InQuicksearches | InReports | InEditViews,
    }
}
