/*
 * A parameter whose Value is the key of an entity of type E, with the entity and its description
 * resolved through a lookup service registered for E. Setting Value asks that service for the
 * description and entity. BaseValueChanged routes a BaseValue holding either an entity or a key
 * into the same state. FindEntity runs the service's search, optionally limited to ValueList, and
 * stores the found key through Value; the ReportSearch command calls it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using RalnoRa.Framework;
using Services = RalnoRa.Framework.Services;
using RalnoRa.GC.Reports.Utils;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// Para ser utilizado em entidades como, Cliente, Artigo, Condigo Postal, Pais.
    /// </summary>
    /// <typeparam name="T">key (Id)</typeparam>
    /// <typeparam name="E">Type of the Entity to SEARCH</typeparam>
    public class ReportParameterLookup<T, E> : ReportParameter<T>
    {
        private E _selectedEntity;
        private string _description;

        private List<E> _valueList;
        /// <summary>
        /// This stays null when no service is registered for E or the service fails the type check;
        /// keys then pass through with no entity or description.
        /// </summary>
        private IEntityLookup<E,T> _search;
        private DelegateCommand<CommandParameter> _reportSearch;

        public ReportParameterLookup()
        {
            // Drops the handler the base constructor attached, so only the lookup handler below
            // runs.
            ClearEvents();
            ValueChanged += BaseValueChanged;
            IsEnabled = true;

            _reportSearch = new DelegateCommand<CommandParameter>("reportSearch", ExecuteReportSearch);

            // Only a presenter that passes InheritsFrom against IEntityLookup<E,T> is kept as the
            // search.
            var presenter = Services.EntityLookupService.GetService(typeof(E));
            if (presenter != null && presenter.GetType().InheritsFrom(typeof(IEntityLookup<E,T>)))
            {
                _search = (IEntityLookup<E,T>)presenter;
            }
        }

        ~ReportParameterLookup()
        {
        }

        /// <summary>
        /// An entity in BaseValue supplies the key and description through the service. The key is
        /// stored via base.Value, so the overriding setter does not look it up again. A key in
        /// BaseValue goes through the overriding setter. A null BaseValue matches neither test and
        /// changes nothing.
        /// </summary>
        private void BaseValueChanged(object sender, EventArgs e)
        {
            if (BaseValue is E)
            {
                E entity = (E)BaseValue;
                T key = default(T);
                string description = string.Empty;
                if (_search != null)
                {
                    _search.GetKeyAndDescription(entity, out key, out description);
                }

                base.Value = key;
                _description = description;
                _selectedEntity = entity;

                RaisePropertyChanged("SelectedEntity");
                RaisePropertyChanged("EntityDescription");

                SelectedChangedExecute(new CommandParameter("BaseValue"));
            }
            else if (BaseValue is T)
            {
                Value = (T)BaseValue;
            }
        }

        public E SelectedEntity
        {
            get
            {
                return _selectedEntity;
            }
        }

        /// <summary>
        /// GetDescription takes the key by ref, so the key it hands back, not the one passed in, is
        /// what gets stored. With no service, the entity becomes default and the previous
        /// description is kept. SelectionChanged fires on each set, even when the key is unchanged.
        /// </summary>
        public override T Value
        {
            get
            {
                return base.Value;
            }
            set
            {
                E entity = default(E);
                if (_search != null)
                {
                    _description = _search.GetDescription(ref value, out entity);
                }

                base.Value = value;
                _selectedEntity = entity;

                RaisePropertyChanged("SelectedEntity");
                RaisePropertyChanged("EntityDescription");

                SelectedChangedExecute(new CommandParameter("Value"));
            }
        }



        /// <summary>
        /// 
        /// </summary>
        /// <param name="canStringSearch"></param>
        /// <param name="searchString"></param>
        public void FindEntity(bool canStringSearch = true, String searchString = null)
        {
            FindEntity(null, canStringSearch, searchString);
        }

        /// <summary>
        /// When this list is set, the search runs over it instead of the service's own source.
        /// </summary>
        public List<E> ValueList {
            get { return _valueList; }
            set { _valueList = value; }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="canStringSearch"></param>
        /// <param name="searchString"></param>
        public void FindEntity(object parent, bool canStringSearch = true, String searchString = null)
        {
            if (canStringSearch)
            {
                if (String.IsNullOrEmpty(searchString))
                {
                    if (Value != null)
                    {
                        searchString = Value.ToString();
                    }
                }
            }
            else
            {
                searchString = null;
            }

            T key = default(T);
            String description = "";

            if (_search != null)
            {
                if (_valueList != null)
                {
                    _selectedEntity = _search.Find(parent, this._valueList, searchString, out key, out description);
                }
                else
                {
                    _selectedEntity = _search.Find(parent, searchString, out key, out description);
                }
            }

            if (_selectedEntity != null)
            {
                Value = key;

                Description = description;

                SelectedChangedExecute(new CommandParameter("FindEntity"));
            }
        }

        public string EntityDescription
        {
            get
            {
                return _description;
            }
        }

        #region Model

        public DelegateCommand<CommandParameter> ReportSearch
        {
            get
            {
                return _reportSearch;
            }
            set
            {
                _reportSearch = value;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="param"></param>
        public void ExecuteReportSearch(CommandParameter param)
        {
            if (param != null)
            {
                if (param.CommandId == "reportSearch")
                {
                    if (param.ExtraData is Boolean)
                    {
                        FindEntity((Boolean)param.ExtraData);
                    }
                    else if (param.ExtraData is String)
                    {
                        FindEntity(true, (String)param.ExtraData);
                    }
                    else
                    {
                        FindEntity(false);
                    }
                }
                else
                {
                    FindEntity(false);
                }
            }
            else
            {
                FindEntity(false);
            }
        }

        /// <summary>
        /// Only the getter is overridden, so the inherited setter still stores a view type, but
        /// every read returns Lookup.
        /// </summary>
        public override ParameterViewType ViewType
        {
            get { return ParameterViewType.Lookup; }
        }

        private double _valueWidth = 90;

        public override double ValueWidth {
            get { return _valueWidth; }
            set { _valueWidth = value; }
        }

        private bool _showDescription = true;

        public bool ShowDescription { 
            get { return _showDescription; }
            set { _showDescription = value; }
        }
        #endregion

        /// <summary>
        /// Also rebuilds the command, since a copied command would still call ExecuteReportSearch
        /// on the original object.
        /// </summary>
        public void SetEvents()
        {
            ValueChanged = null;
            ValueChanged += BaseValueChanged;
            _reportSearch = new DelegateCommand<CommandParameter>("reportSearch", ExecuteReportSearch);
        }

        public override void SelectedChangedExecute(CommandParameter param)
        {
            if (SelectionChanged != null)
            {
                SelectionChanged(this, new EventArgs());
            }
        }

        public override ReportParameter Clone()
        {
            // The copy shares ValueList, the search service and the selected entity with the
            // original.
            ReportParameterLookup<T, E> result = (ReportParameterLookup<T, E>)MemberwiseClone();

            result.SetEvents();
            return result;
        }
    }
}
