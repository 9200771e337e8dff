/*
 * MEF's InheritedExport exports each implementing class as IAccounting, without an Export
 * attribute on the class itself.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using RalnoRa.Framework;
using RalnoRa.Interfaces;

namespace RalnoRa.Plugins
{
	[InheritedExport(typeof(IAccounting))]
	public interface IAccounting
	{
		List<GCAccountingEntryPoint> GetAccountingFormats();
	}
}
