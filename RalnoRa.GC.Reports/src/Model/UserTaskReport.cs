/*
 * Defines the row models for user task reports. UserTaskBaseReportData holds one task: ids and
 * priority are hidden, and the visible fields carry localized captions and column widths. Two
 * Layout fields are flagged only for the graphics report generator. Two read-only properties look
 * up the assigned user and the creating user in the global employee list. The three subclasses add
 * no members and differ only in their class translation id, which gives each task report its own
 * row type.
 */
using System;
using RalnoRa.Entities;
using RalnoRa.Utils;
using RalnoRa.Utils.Printing;
using System.Linq;


namespace RalnoRa.GC.Reports.Model
{
    [RalnoRa.Utils.ClassTranslation(39144)]
    public class UserTaskBaseReportData
    {
        [BrowsableFlags(BrowsableFlagTypes.Hidden)]
        public Int32 Id { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.Hidden)]
        [DisplayNameLocalized(31499)]
        public Int32 ResourceId { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.Hidden)]
        [DisplayNameLocalized(37501)]
        public Int32 UserId { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.Hidden)]
        [DisplayNameLocalized(39210)]
        public Int32 CreatedUser { get; set; }

        /// <summary>
        /// Priority is hidden while PriorityHolder is shown as text; nothing here derives one from
        /// the other.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.Hidden)]
        [DisplayNameLocalized(14414)]
        public int Priority { get; set; }

        [DisplayNameLocalized(39153)]
        [ColumnWidth(50)]
        public bool IsCompleted { get; set; }

        [DisplayNameLocalized(39152)]
        [ColumnWidth(50)]
        public String PriorityHolder { get; set; }

        [DisplayNameLocalized(39148)]
        [ColumnWidth(80)]
        public DateTime EndTime { get; set; }

        [DisplayNameLocalized(39145)]
        [ColumnWidth(150)]
        public String Subject { get; set; }

        [DisplayNameLocalized(39146)]
        [ColumnWidth(80)]
        public String UserName { get; set; }

        [DisplayNameLocalized(39147)]
        [ColumnWidth(80)]
        public DateTime StartTime { get; set; }

        [DisplayNameLocalized(39149)]
        [ColumnWidth(80)]
        [PercentageCompletedCellTemplate]
        public int PercentComplete { get; set; }

        [DisplayNameLocalized(39150)]
        [ColumnWidth(80)]
        public String Department { get; set; }

        [DisplayNameLocalized(39151)]
        [ColumnWidth(80)]
        public String Project { get; set; }

        [DisplayNameLocalized(39154)]
        [ColumnWidth(80)]
        public String CreatedUserName { get; set; }

        /// <summary>
        /// Flagged only for the graphics report generator, so it stays out of the grid column set.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.ReportGraphicsGenerator)]
        public String LayoutUserName { get; set; }
        [BrowsableFlags(BrowsableFlagTypes.ReportGraphicsGenerator)]
        public String LayoutProject { get; set; }

        /// <summary>
        /// Looks the user up on each read with a linear search of GlobalVars.GlobalListEmployee.
        /// Returns null when UserId is 0 or when no employee has that id.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.Hidden)]
        [DisplayNameLocalized(30548)]
        public UserBE AssignedTo => UserId != 0 ? GlobalVars.GlobalListEmployee.FirstOrDefault(x => x.Id == UserId) : null;

        /// <summary>
        /// Does the same lookup for the creator, keyed on CreatedUser, and likewise returns null
        /// for 0 or an unknown id.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.Hidden)]
        [DisplayNameLocalized(38446)]
        public UserBE Owner => CreatedUser != 0 ? GlobalVars.GlobalListEmployee.FirstOrDefault(x => x.Id == CreatedUser) : null;
    }

    [RalnoRa.Utils.ClassTranslation(39141)]
    public class UserTaskByUserReportData : UserTaskBaseReportData
    {

    }
    [RalnoRa.Utils.ClassTranslation(39142)]
    public class UserTaskByDepartmentReportData : UserTaskBaseReportData
    {

    }
    [RalnoRa.Utils.ClassTranslation(39143)]
    public class UserTaskByProjectReportData : UserTaskBaseReportData
    {

    }
}
