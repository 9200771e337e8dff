using System;
using System.Collections;
using System.Collections.Generic;
using RalnoRa.Utils;

namespace RalnoRa.Framework
{
    /// <summary>
    /// Untyped base that a tree view can work with. The Can* checks allow everything until
    /// overridden.
    /// </summary>
    public abstract class PresenterBase : ITreeView
    {
        public virtual Type BaseType { get; protected set; }

        public virtual bool CanDelete(object value)
        {
            return true;
        }

        public virtual bool CanSave(object value)
        {
            return true;
        }

        public virtual bool CanCreateNew(object value)
        {
            return true;
        }

        public virtual bool CanEdit(object value)
        {
            return true;
        }

        public virtual bool AllowTreeViewSearch {
            get { return false; }
        }

        /// <summary>
        /// An empty key or parent field name by default means no tree relation has been configured.
        /// </summary>
        public virtual string KeyFieldName
        {
            get { return string.Empty; }
        }

        public virtual string ParentFieldName
        {
            get { return string.Empty; }
        }

        public virtual TreeDerivationMode DerivationMode
        {
            get { return TreeDerivationMode.Selfreference; }
        }

        /// <summary>
        /// Get the master data
        /// </summary>
        /// <param name="LoadFullData">
        /// If "false" will return the master data and the references as ID (this option it's to optimize the memory used)
        /// If "true" will return the master data and the references as objects complete
        /// </param>
        /// <returns></returns>
        public abstract IList GetAll(bool LoadFullData = false);

        public abstract bool Save(object value, bool isNew);
        public abstract bool Delete(object value);

        /// <summary>
        /// Returns null unless overridden. The typed subclass routes this call to GetEntity.
        /// </summary>
        public virtual object GetEntityById<K>(K id)
        {
            return null;
        }

    }

    public abstract class PresenterBase<T> : PresenterBase
    {
        /// <summary>
        /// BaseType is fixed to T here, so untyped callers can tell which entity the presenter
        /// serves.
        /// </summary>
        public PresenterBase()
        {
            this.BaseType = typeof(T);
        }

        /// <summary>
        /// Returns default(T) until overridden, which is null for reference types.
        /// </summary>
        public virtual T GetEntity<K>(K id)
        {
            return default(T);
        }
        public override object GetEntityById<K>(K id)
        {
            return GetEntity(id);
        }

        /// <summary>
        /// Get the master data
        /// </summary>
        /// <param name="LoadFullData">
        /// If "false" will return the master data and the references as ID (this option it's to optimize the memory used)
        /// If "true" will return the master data and the references as objects complete
        /// </param>
        /// <returns></returns>
        public abstract List<T> GetEntityList(bool LoadFullData = false);

        /// <summary>
        /// This typed overload sits beside the untyped abstract Save, so a subclass has to
        /// implement both.
        /// </summary>
        public abstract bool Save(T value, bool isNew);

        public abstract bool Delete(T value);
    }

}
