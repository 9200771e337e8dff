/*
 * Because T is contravariant, an extension for a base view model type also fits derived types;
 * Close returns bool.
 */
using System.ComponentModel.Composition;
using RalnoRa.Framework;

namespace RalnoRa.Plugins
{
    public interface ISimpleViewExtensions<in T> : ISimpleViewExtensions where T : ViewModelBase
    {
        void Bind(T viewModel);
        void Show(T viewModel);
        void Hide(T viewModel);
        bool Close(T viewModel);
    }
}
