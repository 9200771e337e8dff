/*
 * Stores and restores per-user layout settings for a view model: a layout string, a list of saved
 * panel names and a panel count. Each Save and Load first works out a storage key, either the
 * view's id or a name built from the model type and, for view models with a property filter, the
 * current filter value, then hands it to ConfigHelper with SecondaryIdMode.User. The three methods
 * repeat the same key logic, so a change in one must be made in all, or saved settings will no
 * longer be found on load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RalnoRa.Utils;

namespace RalnoRa.Framework
{
    /// <summary>
    /// Plain settings container whose three properties are what ConfigHelper writes and reads back;
    /// it keeps no other state.
    /// </summary>
    public class EntityModelSettings
    {
        int _panelsCount;
        List<string> _savedPanels;
        string _layoutManagerString;
        public int PanelsCount
        {
            get { return _panelsCount; }
            set { _panelsCount = value; }
        }
        public List<string> SavedPanels
        {
            get { return _savedPanels; }
            set { _savedPanels = value; }
        }
        public string LayoutManagerString
        {
            get { return _layoutManagerString; }
            set { _layoutManagerString = value; }
        }

        /// <summary>
        /// Only builds an instance from the three values; nothing is written, so a caller that
        /// needs the settings stored still has to pass the result to Save.
        /// </summary>
        public static EntityModelSettings SaveDefaultSettings(string layoutManagerString, List<string> savedPanels, int panelsCount)
        {
            return new EntityModelSettings()
            { PanelsCount = panelsCount, SavedPanels = savedPanels, LayoutManagerString = layoutManagerString };
        }

        /// <summary>
        /// Writes ems synchronously on the calling thread. With useViewId the key is
        /// viewModel.ViewId, replaced by SettingViewId when that is not null or empty; otherwise
        /// the key is derived from the model type name.
        /// </summary>
        public static void Save(ViewModelBase viewModel, EntityModelSettings ems, bool useViewId = false, string SettingViewId = null)
        {
            if (useViewId)
            {
                var viewId = viewModel.ViewId;
                if (!string.IsNullOrEmpty(SettingViewId))
                {
                    viewId = SettingViewId;
                }
                ConfigHelper.Save(viewId, ems, SecondaryIdMode.User);
            }
            else
            {
                // Default key: model type Order gives "Order.EntityModelSettings". It stays in
                // force when the view model is not IEntityExtraFieldData, filtering is off, or
                // CurrentPropertyValue is null.
                string fileName = viewModel.ModelType.Name + "." + typeof(EntityModelSettings).Name;

                IEntityExtraFieldData vm = viewModel as IEntityExtraFieldData;

                if (vm != null && vm.AllowPropertyFilter)
                {
                    if (vm.CurrentPropertyValue != null)
                    {
                        // A filter value whose type implements the generic IDictionary gets a key
                        // built from its dictionary keys; any other value is formatted through its
                        // ToString.
                        var theInterfaces = vm.CurrentPropertyValue.GetType().GetInterfaces();
                        if (theInterfaces.Count() > 0)
                        {
                            bool isGenericDic = false;
                            // Each matching interface rebuilds the same name, so a type
                            // implementing several closed IDictionary interfaces still ends with
                            // one result.
                            foreach (var currentInterface in theInterfaces)
                            {
                                if (currentInterface.IsGenericType && currentInterface.GetGenericTypeDefinition() == typeof(IDictionary<,>))
                                {
                                    string dicProps = "";
                                    // Keys are read through the non-generic IDictionary in its
                                    // enumeration order, each followed by an underscore; a null
                                    // key adds only the underscore.
                                    foreach (var item in ((IDictionary)(vm.CurrentPropertyValue)).Keys)
                                    {
                                        dicProps += item?.ToString() + "_";
                                    }
                                    // No dot comes before the suffix here: keys "A" and "B" on
                                    // model Order give "Order_A_B_EntityModelSettings".
                                    fileName = String.Format("{0}_{1}{2}", viewModel.ModelType.Name, dicProps, typeof(EntityModelSettings).Name);
                                    isGenericDic = true;
                                }
                            }
                            if (!isGenericDic)
                            {
                                // A scalar filter value 42 on model Order gives
                                // "Order_42.EntityModelSettings".
                                fileName = String.Format("{0}_{1}.{2}", viewModel.ModelType.Name, vm.CurrentPropertyValue, typeof(EntityModelSettings).Name);
                            }
                        }
                        else
                        {
                            // A type with no interfaces at all gets the same scalar form as above.
                            fileName = String.Format("{0}_{1}.{2}", viewModel.ModelType.Name, vm.CurrentPropertyValue, typeof(EntityModelSettings).Name);
                        }                        
                    }
                }

                ConfigHelper.Save(fileName, ems, SecondaryIdMode.User);
            }
        }

        /// <summary>
        /// Same key rules as the other Save, but the object is built and written on a
        /// BackgroundWorker thread, so the call returns before anything is stored and the caller
        /// gets no completion signal.
        /// </summary>
        public static void Save(ViewModelBase viewModel, string layoutSettings, List<string> savedPanels, int panelsCount, bool useViewId = false, string SettingViewId = null)
        {
            var source = new System.ComponentModel.BackgroundWorker();
            // The lambda captures viewModel and savedPanels by reference, so ViewId, ModelType and
            // CurrentPropertyValue are read on the worker thread when it runs, and changes made to
            // the list before the write can end up in the stored settings.
            source.DoWork += (o, e) =>
            {
                EntityModelSettings ems = new EntityModelSettings()
                { PanelsCount = panelsCount, SavedPanels = savedPanels, LayoutManagerString = layoutSettings };

                if (useViewId)
                {
                    var viewId = viewModel.ViewId;
                    if (!string.IsNullOrEmpty(SettingViewId))
                    {
                        viewId = SettingViewId;
                    }
                    ConfigHelper.Save(viewId, ems, SecondaryIdMode.User);
                }
                else
                {
                    string fileName = viewModel.ModelType.Name + "." + typeof(EntityModelSettings).Name;

                    IEntityExtraFieldData vm = viewModel as IEntityExtraFieldData;

                    if (vm != null && vm.AllowPropertyFilter)
                    {
                        if (vm.CurrentPropertyValue != null)
                        {
                            var theInterfaces = vm.CurrentPropertyValue.GetType().GetInterfaces();
                            if (theInterfaces.Count() > 0)
                            {
                                bool isGenericDic = false;
                                foreach (var currentInterface in theInterfaces)
                                {
                                    if (currentInterface.IsGenericType && currentInterface.GetGenericTypeDefinition() == typeof(IDictionary<,>))
                                    {
                                        string dicProps = "";
                                        foreach (var item in ((IDictionary)(vm.CurrentPropertyValue)).Keys)
                                        {
                                            dicProps += item?.ToString() + "_";
                                        }
                                        fileName = String.Format("{0}_{1}{2}", viewModel.ModelType.Name, dicProps, typeof(EntityModelSettings).Name);
                                        isGenericDic = true;
                                    }
                                }
                                if (!isGenericDic)
                                {
                                    fileName = String.Format("{0}_{1}.{2}", viewModel.ModelType.Name, vm.CurrentPropertyValue, typeof(EntityModelSettings).Name);
                                }
                            }
                            else
                            {
                                fileName = String.Format("{0}_{1}.{2}", viewModel.ModelType.Name, vm.CurrentPropertyValue, typeof(EntityModelSettings).Name);
                            }                            
                        }
                    }
                    ConfigHelper.Save(fileName, ems, SecondaryIdMode.User);
                }
            };
            // Starts the worker; DoWork then runs on a thread-pool thread.
            source.RunWorkerAsync();
        }

        /// <summary>
        /// Reads settings with the same key rules as Save, so useViewId and SettingViewId must
        /// match the values used when saving. Returns null when ConfigHelper.Load throws or itself
        /// returns null, so callers must check for null before using the result.
        /// </summary>
        public static EntityModelSettings Load(ViewModelBase viewModel, bool useViewId = false, string SettingViewId = null)
        {
            EntityModelSettings ems = null;
            if (useViewId)
            {
                var viewId = viewModel.ViewId;
                if (!string.IsNullOrEmpty(SettingViewId))
                {
                    viewId = SettingViewId;
                }
                try
                {
                    ems = ConfigHelper.Load<EntityModelSettings>(viewId, SecondaryIdMode.User);
                }
                catch { }
            }
            else
            {
                // Mirrors the Save key derivation step for step; any difference here would point
                // Load at another key than the one written.
                string fileName = viewModel.ModelType.Name + "." + typeof(EntityModelSettings).Name;

                IEntityExtraFieldData vm = viewModel as IEntityExtraFieldData;

                if (vm != null && vm.AllowPropertyFilter)
                {
                    if (vm.CurrentPropertyValue != null)
                    {
                        var theInterfaces = vm.CurrentPropertyValue.GetType().GetInterfaces();
                        if (theInterfaces.Count() > 0)
                        {
                            bool isGenericDic = false;
                            foreach (var currentInterface in theInterfaces)
                            {
                                if (currentInterface.IsGenericType && currentInterface.GetGenericTypeDefinition() == typeof(IDictionary<,>))
                                {
                                    string dicProps = "";
                                    foreach (var item in ((IDictionary)(vm.CurrentPropertyValue)).Keys)
                                    {
                                        dicProps += item?.ToString() + "_";
                                    }
                                    fileName = String.Format("{0}_{1}{2}", viewModel.ModelType.Name, dicProps, typeof(EntityModelSettings).Name);
                                    isGenericDic = true;
                                }
                            }
                            if (!isGenericDic)
                            {
                                fileName = String.Format("{0}_{1}.{2}", viewModel.ModelType.Name, vm.CurrentPropertyValue, typeof(EntityModelSettings).Name);
                            }
                        }
                        else
                        {
                            fileName = String.Format("{0}_{1}.{2}", viewModel.ModelType.Name, vm.CurrentPropertyValue, typeof(EntityModelSettings).Name);
                        }                        
                    }
                }

                try
                {
                    ems = ConfigHelper.Load<EntityModelSettings>(fileName, SecondaryIdMode.User);
                }
                catch { }
            }
            return ems;
        }

    }
}
