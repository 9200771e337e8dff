using System.Collections.Generic;
using System.Linq;
using RalnoRa.Entities;

namespace RalnoRa.Data
{
    /// <summary>
    /// What the batch and issue stock-order providers share: the lines whose movements they make.
    /// </summary>
    internal static class StockOrderLines
    {
        /// <summary>The lines and, with includeComponents, the components of composite lines.</summary>
        public static IEnumerable<SalesDocumentDetail> LinesAndComponents(List<SalesDocumentDetail> details, bool includeComponents)
        {
            if (details == null)
                return Enumerable.Empty<SalesDocumentDetail>();
            return details.SelectMany(detail => includeComponents && detail.Components != null
                ? new[] { detail }.Concat(detail.Components)
                : new[] { detail });
        }
    }
}
