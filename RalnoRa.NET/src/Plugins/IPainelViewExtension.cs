/*
 * Describes a panel: ViewType is read-only, while id, name, title and content are settable.
 */
using System;

namespace RalnoRa.Plugins
{
	public interface IPainelViewExtension
	{
		Guid PainelId { get; set; }

		string PainelName { get; set; }

		string PainelTitle { get; set; }

		Type ViewType { get; }

		object PainelContent { get; set; }
	}
}
