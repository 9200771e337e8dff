using System.ComponentModel.Composition;

namespace RalnoRa.Plugins
{
    /// <summary>
    /// What every entity extension is, whatever its entity type: MEF exports each implementer
    /// under this contract (PluginManagerExtension.EntityPlugins), and callers pick those of the
    /// entity they hold by casting to IEntityExtensions&lt;T&gt;.
    /// </summary>
    [InheritedExport(typeof(IEntityExtensions))]
    public interface IEntityExtensions
    {
    }

    /// <summary>
    /// What every view extension is, whatever its view model: MEF exports each implementer under
    /// this contract (PluginManagerExtension.PluginList), and callers pick those of their view
    /// model by casting to ISimpleViewExtensions&lt;T&gt;.
    /// </summary>
    [InheritedExport(typeof(ISimpleViewExtensions))]
    public interface ISimpleViewExtensions
    {
    }
}
