/*
 * View contract: show, close, a ViewClosed event, id, ribbon, window type and view model.
 */
using System;

namespace RalnoRa.Framework
{
    public interface IView
    {
        event EventHandler<ViewClosedEventArgs> ViewClosed;
        Object Ribbon { get; }
        String ViewId { get; }
        void Show();
        void Show(Object Entity);
        void Close();
        RalnoRa.Utils.WindowTypes Type { get; }
        ViewModelBase ViewModel { get; }
    }

    /// <summary>
    /// The VM-typed ViewModel hides the base member, so the one called depends on the static
    /// reference type.
    /// </summary>
    public interface IView<VM> : IView where VM : ViewModelBase
    {
        VM ViewModel { get; }

    }
}
