/*
 * Represents one export log row shown in a report grid. Attributes on each property set its column
 * caption, width and cell template, and Id is hidden from the grid. UserHolder is not stored; each
 * read looks up the global employee list for the employee whose Id equals UserId.
 */
using System.Linq;
using System.ComponentModel;
using System;
using RalnoRa.Utils;
using RalnoRa.Framework;
using RalnoRa.Utils.Localization;
using RalnoRa.GC.Reports.Model;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Entities;
using RalnoRa.GC.Reports.Utils;


namespace RalnoRa.GC.Reports.Reports
{
    public class ExportLogReportData
    {
        /// <summary>
        /// Backing fields start at 0 or null until the properties are set.
        /// </summary>
        int _id, _userId, _terminal;
        string _viewId, _fileExtension;
        DateTime _osDate;

        [Browsable(false)]
        public int Id { get { return _id; } set { _id = value; } }

        [DisplayNameLocalized(ColumnTranslation.ReportDateColumn_Title_osdate)]
        [ColumnWidth(120)]
        [DateCellTemplate(true, false)]
        public DateTime OSDate { get { return _osDate; } set { _osDate = value; } }

        [DisplayNameLocalized(ColumnTranslation.ExportLogReportColumn_Title_UserKeyId)]
        [EntityLinkCellTemplate(typeof(UserBE))]
        [EntityType(typeof(UserBE), "UserId")]
        [ColumnWidth(120)]
        [SensitiveDataCellTemplate(typeof(UserBE), "Id", "UserId")]
        public int UserId { get { return _userId; } set { _userId = value; } }

        [DisplayNameLocalized(ColumnTranslation.DocumentColumn_Title_UserName)]
        [ColumnWidth(200)]
        [SensitiveDataCellTemplate(typeof(UserBE), "Name", "UserId")]
        public string UserHolder
        {
            get
            {
                // Searches the list on every read; if ids repeat, FirstOrDefault returns the first
                // match.
                UserBE user = GlobalVars.GlobalListEmployee.FirstOrDefault(x => x.Id == _userId);
                if (user != null)
                {
                    return user.Name;
                }
                else
                {
                    // Returns an empty string rather than null when no employee has this UserId,
                    // for example a UserId of 0 on a row that was never filled.
                    return "";
                }
            }
        }

        [DisplayNameLocalized(ColumnTranslation.ExportLogReportColumn_Title_ViewId)]
        [ColumnWidth(200)]
        public string ViewId { get { return _viewId; } set { _viewId = value; } }

        [DisplayNameLocalized(ColumnTranslation.ReportDateColumn_Title_FileExtension)]
        [ColumnWidth(200)]
        public string FileExtension { get { return _fileExtension; } set { _fileExtension = value; } }

        [DisplayNameLocalized(ColumnTranslation.AuditLogColumn_Title_Terminal)]
        [EntityLinkCellTemplate(typeof(TerminalBE))]
        [ColumnWidth(70)]
        public int Terminal { get { return _terminal; } set { _terminal = value; } }
    }
}
