/*
 * Describes a grid detail: the columns to show, the model type they came from and the applied
 * filter, raising change notifications for the filter and the columns. Clone copies the column
 * list so a copy can be edited apart from its source.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using RalnoRa.Utils;

namespace RalnoRa.Framework
{
    public class GridDetailDescriptor : DetailDescriptor
    {
        public static string DefaultModel = "default";
        Type _modelType;
        string _appliedFilter;
        /// <summary>
        /// Columns come from modelType.GetColumns(); the chained constructor runs first, and only
        /// afterwards are the width flag and ModelType set, so the other constructor leaves
        /// ModelType null.
        /// </summary>
        public GridDetailDescriptor(string bindingFieldName, Type modelType, string header, bool useGeneratorStyleWithWidth = false)
            : this(bindingFieldName, modelType.GetColumns(), header)
        {
            _useGeneratorStyleWithWidth = useGeneratorStyleWithWidth;
            _modelType = modelType;
        }

        public GridDetailDescriptor(string bindingFieldName, ObservableCollection<Column> columns, string header = null)
            : base(bindingFieldName,header)
        {
            _columns = columns;
        }

        public Type ModelType
        {
            get { return _modelType; }
            set { _modelType = value; }
        }

        public string AppliedFilter
        {
            get { return _appliedFilter; }
            set { 
                _appliedFilter = value; OnPropertyChanged("AppliedFilter");       
            }
        }

        bool _useGeneratorStyleWithWidth;
        public bool UseGeneratorStyleWithWidth
        {
            get { return _useGeneratorStyleWithWidth; }
            set { _useGeneratorStyleWithWidth = value; }
        }


        ObservableCollection<Column> _columns;
        public ObservableCollection<Column> Columns
        {
            get { return _columns; }
            set { 
                _columns = value;
                OnPropertyChanged("Columns");
            }
        }

        /// <summary>
        /// Each Column is cloned into a new collection, so editing the copy's columns leaves the
        /// original's unchanged; other fields such as ModelType stay shared, and Columns must not
        /// be null or Select throws.
        /// </summary>
        public override object Clone()
        {
            var returnValue = (GridDetailDescriptor)this.MemberwiseClone();
            var newCols = Columns.Select(objEntity => (Column)objEntity.Clone()).ToList();
            returnValue.Columns = new ObservableCollection<Column>(newCols);
            return returnValue;
        }

        public override DetailDescriptorTypes DetailDescriptorType
        {
            get
            {
                return DetailDescriptorTypes.Grid;
            }
        }

    }
}
