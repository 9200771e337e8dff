/*
 * Pairs a mouse-down event with a MouseDown method; MEF exports every implementer.
 */
using System;
using System.ComponentModel.Composition;

namespace RalnoRa.Plugins
{
	[InheritedExport(typeof(ISpy))]
	public interface ISpy
	{
		event EventHandler OnMouseDown;

		void MouseDown();
	}
}
