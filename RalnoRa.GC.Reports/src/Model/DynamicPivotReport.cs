/*
 * Adapts a DynamicReport to the pivot report contract by handing name, values, columns, query and
 * refresh on to the wrapped report. The constructor copies the wrapped report's parameter groups
 * into this report's own ParameterGroups list, so both reports share the same group objects.
 * Fields builds the pivot field list from the wrapped report's data fields each time it is read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Collections.ObjectModel;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.Model
{
    public class DynamicPivotReport : PivotReportBase
    {
        #region Declarations

        private DynamicReport _dynamicReport;

        #endregion

        #region Constructor

        public DynamicPivotReport(DynamicReport dynamicReport)
        {
            _dynamicReport = dynamicReport;

            // Only the group references are added to a list that belongs to this report, so groups
            // added to the wrapped report later do not appear here.
            foreach (ReportParameterGroup reportParameterGroup in _dynamicReport.ParameterGroups)
            {
                this.ParameterGroups.Add(reportParameterGroup);
            }
        }

        #endregion

        #region Properties

        public DynamicReport DynamicReport
        {
            get { return _dynamicReport; }
            // Replacing the report here leaves ParameterGroups alone, so they still hold the
            // groups copied in the constructor.
            set { _dynamicReport = value; }
        }

        public override List<PivotGridField> Fields
        {
            get
            {
                // A new list of new fields is built on every read, so changes made to a returned
                // field are not seen on the next read.
                List<PivotGridField> fields = new List<PivotGridField>();

                foreach (DynamicReportField @field in _dynamicReport.Data.Fields)
                {
                    // The grid name is the field name with a leading underscore, while FieldName
                    // keeps the raw data name; for a field Amount, Name is _Amount and FieldName
                    // is Amount.
                    var pivotGridField = new PivotGridField
                    {
                        Area = @field.Area,
                        Name = "_" + @field.Name,
                        FieldName = @field.Name,
                    };

                    if (!string.IsNullOrEmpty(@field.Caption))
                    {
                        pivotGridField.Caption = @field.Caption;
                    }

                    // Explicit formatting wins; otherwise only decimal fields get the quantity
                    // format, and fields of any other type get no cell format.
                    if (!string.IsNullOrEmpty(@field.Formatting))
                    {
                        pivotGridField.CellFormat = @field.Formatting;
                    }
                    else if (@field.FieldType == typeof(decimal))
                    {
                        pivotGridField.CellFormat = Formats.QuantityFormat;
                    }

                    fields.Add(pivotGridField);
                }

                return fields;
            }
        }

        public override string Name
        {
            get { return _dynamicReport.Name; }
        }

        public override IList Values
        {
            get { return _dynamicReport.Values; }
        }

        public override Type ValuesType
        {
            get { return _dynamicReport.ValuesType; }
        }

        public override ObservableCollection<Column> Columns
        {
            get { return _dynamicReport.Columns; }
        }

        #endregion

        #region Methods

        public override void Refresh()
        {
            // Refreshes the wrapped report rather than running the base query pipeline; this
            // report reads its values through from that report.
            _dynamicReport.Refresh();
        }

        public override ReportQuery GetQuery()
        {
            return _dynamicReport.GetQuery();
        }

        public override IList GetValuesFromDataTable(DataTable data)
        {
            return _dynamicReport.GetValuesFromDataTable(data);
        }

        public override void SetValues(IList values)
        {
            
        }

        public override string ReportGuid
        {
            get
            {
                return "B3CD2BE0-2730-47F4-AB5A-A48048478333";
            }
        }

        #endregion
    }
}
