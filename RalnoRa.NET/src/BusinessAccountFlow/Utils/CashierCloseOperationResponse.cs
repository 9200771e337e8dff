/*
 * Extends FunctionResponse with warnings gathered during a cashier close operation. Callers add
 * warnings one at a time and later read them back joined into a single message.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RalnoRa.Entities;

namespace RalnoRa.BusinessAccountFlow.Utils
{
    public class CashierCloseOperationResponse : FunctionResponse
    {
        public List<string> WarningList { get; } = new List<string>();

        public CashierCloseOperationResponse()
        {
        }

        public CashierCloseOperationResponse(bool success) : base(success)
        {
        }

        public bool ContainsWarnings => WarningList.Any();

        public void AddWarning(string warning)
        {
            WarningList.Add(warning);
        }

        /// <summary>
        /// Returns null, not an empty string, when there are no warnings; otherwise it puts each
        /// warning on its own line, with a newline after the last one too.
        /// </summary>
        public string GetWarningMessage()
        {
            if (!WarningList.Any())
            {
                return null;
            }

            var sb = new StringBuilder();
            WarningList.ForEach(w => sb.AppendLine(w));
            return sb.ToString();
        }
    }
}
