using System;
using System.Collections.Generic;
using RalnoRa.Entities;

namespace RalnoRa.Framework
{
    /// <summary>
    /// Base of the view models the views bind to. BaseModel is the object shown (an entity, a
    /// report...), ModelType its type, and ModelKeyType/ModelKeyString its key when it has one.
    /// Related report views are linked to it and refreshed through RefreshReport.
    /// </summary>
    public abstract class ViewModelBase : BindableBase
    {
        private readonly List<ViewModelBase> _linkedViewModels = new List<ViewModelBase>();
        private string _viewId = Guid.NewGuid().ToString();
        private EntityReportSettings _reportSettings = new EntityReportSettings();

        /// <summary>
        /// Raised when BaseModel changed (another object loaded, or the same one saved).
        /// </summary>
        public event EventHandler BaseModelUpdated;

        /// <summary>
        /// Raised when the linked report views must run their queries again.
        /// </summary>
        public event EventHandler RefreshReport;

        /// <summary>
        /// Identifies the open view; unique per instance unless set.
        /// </summary>
        public virtual string ViewId
        {
            get { return _viewId; }
            set { _viewId = value; }
        }

        public abstract object BaseModel { get; }

        public virtual Type ModelType
        {
            get { return BaseModel == null ? null : BaseModel.GetType(); }
        }

        /// <summary>
        /// Type of the model's key; null when the model has none.
        /// </summary>
        public virtual Type ModelKeyType
        {
            get { return null; }
        }

        /// <summary>
        /// The model's key as text; null when the model has none.
        /// </summary>
        public virtual string ModelKeyString
        {
            get { return null; }
        }

        /// <summary>
        /// The reports opened from this view (kept with the user's settings).
        /// </summary>
        public EntityReportSettings ReportSettings
        {
            get { return _reportSettings; }
            set { _reportSettings = value; }
        }

        public IList<ViewModelBase> LinkedViewModels
        {
            get { return _linkedViewModels.AsReadOnly(); }
        }

        /// <summary>
        /// Links a view opened from this one (a report about this model). A cached view stays
        /// linked when refreshed instead of being reopened, so it is only added once.
        /// </summary>
        public virtual void LinkTo(ViewModelBase viewModel, bool cached)
        {
            if (viewModel == null || viewModel == this)
            {
                return;
            }
            if (cached && _linkedViewModels.Contains(viewModel))
            {
                return;
            }
            _linkedViewModels.Add(viewModel);
        }

        public void OnBaseModelUpdated()
        {
            BaseModelUpdated?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged("BaseModel");
        }

        public void OnRefreshReport()
        {
            RefreshReport?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// A view model over one model of type T.
    /// </summary>
    public abstract class ViewModelBase<T> : ViewModelBase
    {
        private T _model;

        public T Model
        {
            get { return _model; }
            set
            {
                _model = value;
                OnBaseModelUpdated();
            }
        }

        public override object BaseModel
        {
            get { return _model; }
        }

        public override Type ModelType
        {
            get { return typeof(T); }
        }
    }
}
