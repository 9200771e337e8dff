/*
 * Builds an in-memory listing with one row for every attribute combination of every cached item
 * that has attributes, without running a database query. Refresh fills the list from global caches
 * and raises ReportRefreshed. GetValuesFromDataTable ignores its table and returns that same list,
 * and SetValues replaces it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using RalnoRa.Utils.Printing;

namespace RalnoRa.GC.Reports.Reports
{
    [ClassTranslation(46371)]
    [ReportDataType(typeof(AttributeListingData))]
    public class AttributeListingReport : ReportBase
    {
        private List<AttributeListingData> _values;

        public AttributeListingReport()
        {
            // Columns come from the AttributeListingData properties. Those whose field name starts
            // with AttributeId_ are switched to visible by default, and the rest keep what
            // GetColumns gave them.
            _columns = Extensions.GetColumns(typeof(AttributeListingData));
            foreach (var item in _columns.Where(x => x.FieldName.StartsWith("AttributeId_")))
            {
                item.VisibleDefault = true;
            }
        }

        public override string ColumnGenerator => "columnGeneratorStyleWithWidth";


        public override string Name => Language.Translate(46371);

        public override IList Values => _values;

        public override Type ValuesType => typeof(AttributeListingData);

        public override void Refresh()
        {
            // Each call starts a new list, so rows from an earlier refresh never carry over. Until
            // the first Refresh or SetValues, Values is null.
            _values = new List<AttributeListingData>();

            foreach (var item in GlobalVars.GlobalListItemBE.Where(x => x.AttributeInfo.HasAttributes))
            {
                foreach (var combination in item.AttributeInfo.GenerateAllCombinations(false))
                {
                    var data = new AttributeListingData()
                    {
                        ItemKeyId = item.KeyId,
                        Description = item.Description,
                        GroupId = item.GroupId
                    };

                    // A GroupId of 0 skips the lookup. An id not found in the group cache leaves
                    // GroupDescription null through the ?. operator.
                    if (data.GroupId != 0)
                    {
                        data.GroupDescription = GlobalVars.GlobalListItemGroups.Find(x => x.Id == data.GroupId)?.Description;
                    }
                    data.Attributes = combination;
                    _values.Add(data);
                    
                }

            }
            
            ReportRefreshed?.Invoke(this, EventArgs.Empty);
        }        

        public override ReportQuery GetQuery()
        {
            return null;
        }

        public override IList GetValuesFromDataTable(DataTable data)
        {
            return _values;
        }

        private ObservableCollection<Column> _columns;

        public override ObservableCollection<Column> Columns => _columns;

        public override void SetValues(IList values)
        {
            _values = (List<AttributeListingData>)values;
        }

        public override string ReportGuid => "A6B9226D-A515-400A-B334-87C8AF6361A5";
    }
}
