/*
 * Holds a grid's saved filter description, applied filter text and visible column names, with a
 * shallow copy through ICloneable.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Utils;

namespace RalnoRa.Framework
{
    public class GridDetailDescriptorSettings: ICloneable
    {
        string _filterDesc;
        string _appliedFilter;
        List<string> _visibleColumns;

        public string FilterDesc
        {
            get { return _filterDesc; }
            set { _filterDesc = value; }
        }

        public string AppliedFilter
        {
            get { return _appliedFilter; }
            set { _appliedFilter = value; }
        }

        public List<string> VisibleColumns
        {
            get { return _visibleColumns; }
            set { _visibleColumns = value; }
        }

        /// <summary>
        /// MemberwiseClone shares the VisibleColumns list, so adding or removing names in a copy
        /// changes the original too.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
