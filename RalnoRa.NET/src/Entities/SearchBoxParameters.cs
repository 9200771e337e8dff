/*
 * Bundles the settings for a search box as plain auto-properties with no logic: a source object,
 * string values for entity fields and holders, and flags for the new-entity button, filtered
 * search, focus moving, searching on zero, and extra-table or dynamic-report search.
 */
namespace RalnoRa.Entities
{
    public class SearchBoxParameters
    {
        public object Source { get; set; }
        public string EntityField { get; set; }
        public string EntityDescriptionField { get; set; }
        public string EntityDescriptionHolder { get; set; }
        public string CurrentEntityHolder { get; set; }
        public string GlobalListHolder { get; set; }
        public string PresenterHolder { get; set; }
        public bool NewEntityButtonVisible { get; set; }
        public string ReturnEntityHolder { get; set; }
        public bool AllowFilteredSearch { get; set; }
        public bool FocusNextEnabled { get; set; }
        public bool SearchWhenZero { get; set; }
        public bool SearchExtraTable { get; set; }
        public bool SearchDynamicReport { get; set; }
        public string DynamicReportGuidHolder { get; set; }
    }
}
