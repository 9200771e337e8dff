/*
 * A list parameter whose entries come from running its SQL Query through ReportDataProvider on a
 * BackgroundWorker. The first result column becomes the key, and the second column becomes the
 * caption; when there is only one column, its text is the caption too. The new ValueList is
 * announced again once the worker completes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using RalnoRa.GC.Reports.Data;

namespace RalnoRa.GC.Reports.Model
{
    public class ReportParameterQuery<T> : ReportParameterList<T>
    {
        private String _query;

        /// <summary>
        /// This field and its setter replace the list class's coercion, so any view type is
        /// accepted and Query is the starting one.
        /// </summary>
        private ParameterViewType _viewType;

        public ReportParameterQuery()
        {
            this._viewType = ParameterViewType.Query;
        }

        public String Query
        {
            get
            {
                return _query;
            }
            set
            {
                _query = value;
            }
        }

        #region Model
        public override ParameterViewType ViewType
        {
            get
            {
                return this._viewType;
            }
            set
            {
                this._viewType = value;
            }
        }
        #endregion

        /// <summary>
        /// Each call starts a new worker. Adding entries to ValueList raises no notice, so the
        /// completed handler announces the filled list. That handler also runs when the work
        /// throws, because BackgroundWorker passes the exception through e.Error.
        /// </summary>
        public void Refresh()
        {
            BackgroundWorker refresher = new BackgroundWorker();
            refresher.DoWork += (sender, e) =>
                {
                    ReportDataProvider provider = ReportDataProvider.GetInstance();
                    ReportQuery query = new ReportQuery() { Sql = Query };

                    var dataReturned = provider.ExecuteQuery(query);

                    ValueList = new List<KeyValuePair<T, string>>();

                    foreach (System.Data.DataRow row in dataReturned.Rows)
                    {
                        // For example, a row of (7, "Seven") gives key 7 and caption "Seven".
                        if (row.Table.Columns.Count == 1)
                            ValueList.Add(new KeyValuePair<T, string>((T)Convert.ChangeType(row[0], typeof(T)), row[0].ToString()));
                        else if(row.Table.Columns.Count > 1)
                            ValueList.Add(new KeyValuePair<T, string>((T)Convert.ChangeType(row[0], typeof(T)), row[1].ToString()));
                    }

                    // For a non-nullable value type T, the null test is never true, so no first
                    // entry is picked automatically.
                    if (Value == null && ValueList.Count > 0)
                        Value = ValueList[0].Key;
                };
            refresher.RunWorkerCompleted += (sender, e) =>
                {
                    RaisePropertyChanged("ValueList");
                };

            refresher.RunWorkerAsync();
        }
    }
}
