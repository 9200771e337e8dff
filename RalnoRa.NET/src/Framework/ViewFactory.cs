using System.Collections.Generic;

namespace RalnoRa.Framework
{
    /// <summary>
    /// Opens views for view models; the host that shows views supplies it (ViewFactoryService).
    /// </summary>
    public abstract class ViewFactory
    {
        public abstract IViewManager ViewManager { get; }

        /// <summary>
        /// The view open for the view model's ViewId, or a new one appended to the manager.
        /// </summary>
        public abstract IView CreateOrAppendView(ViewModelBase viewModel);
    }

    /// <summary>
    /// A wizard the host shows (WizardFactoryService). ShowManager runs it over the data given
    /// and returns what the user chose in results (null when cancelled).
    /// </summary>
    public abstract class WizardFactory
    {
        public abstract void ShowManager(out List<object> results, object data);
    }
}
