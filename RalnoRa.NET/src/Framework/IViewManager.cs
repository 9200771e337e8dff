/*
 * Manages views keyed by a string ViewId. It registers, appends and preloads views, shows them new
 * or cached with an entity object, and renames ids. It also checks whether a view exists and lists
 * the loaded views.
 */
using System;
using System.Collections.Generic;

namespace RalnoRa.Framework
{
    public interface IViewManager
    {
        void AppendView(ViewModelBase ViewModel, IView view);
        void RegisterView(IView view);
        bool ViewExists(string ViewId);
        void ShowView(string ViewId, Object EntityObject);
        IView GetView(string ViewId);
        void ShowNewView(Object EntityObject, IView view);
        void PreloadView(ViewModelBase ViewModel, IView view);
        void ShowCachedView(string ViewId, Object EntityObject);
        void ReplaceViewId(string oldViewId, string newViewId);
        List<IView> GetLoadedViewes();
    }
}
