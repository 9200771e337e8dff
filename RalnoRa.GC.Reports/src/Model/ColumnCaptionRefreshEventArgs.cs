/*
 * Event data that carries a list of report columns for the ColumnCaptionRefresh event, which
 * ReportBase raises through RefreshColumnCaptions.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Framework;

namespace RalnoRa.GC.Reports.Model
{
    public class ColumnCaptionRefreshEventArgs : EventArgs
    {
        public ColumnCaptionRefreshEventArgs(List<Column> columns)
        {
            Columns = columns;
        }

        public List<Column> Columns { get; private set; }
    }
}
