/*
 * MEF exports each implementer; GetEntryPoint returns its add-in entry point.
 */
using System.ComponentModel.Composition;
using RalnoRa.Framework;

namespace RalnoRa.Plugins
{
	[InheritedExport(typeof(IEntryPoint))]
	public interface IEntryPoint
	{
		GCAddinEntryPoint GetEntryPoint();
	}
}
