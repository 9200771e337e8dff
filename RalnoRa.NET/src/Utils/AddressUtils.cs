using System;
using System.Linq;

namespace RalnoRa.Utils
{
    /// <summary>
    /// Address text built from its parts.
    /// </summary>
    public static class AddressUtils
    {
        /// <summary>
        /// One address line: street, door number and complement, in the order the country writes
        /// them. Brazil (BR) writes "Street, 123 - Complement"; elsewhere "Street 123 Complement".
        /// Missing parts are left out; with none the result is an empty string.
        /// </summary>
        public static string FormatAddress(string address, string complement, string portNumber, string country)
        {
            address = (address ?? string.Empty).Trim();
            complement = (complement ?? string.Empty).Trim();
            portNumber = (portNumber ?? string.Empty).Trim();

            if (string.Equals((country ?? string.Empty).Trim(), "BR", StringComparison.OrdinalIgnoreCase))
            {
                string line = address;
                if (portNumber.Length > 0)
                    line = line.Length > 0 ? line + ", " + portNumber : portNumber;
                if (complement.Length > 0)
                    line = line.Length > 0 ? line + " - " + complement : complement;
                return line;
            }

            return string.Join(" ", new[] { address, portNumber, complement }.Where(x => x.Length > 0));
        }
    }
}
