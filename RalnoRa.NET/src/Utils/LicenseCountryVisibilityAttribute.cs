using System;
using System.Linq;

namespace RalnoRa.Utils
{
    /// <summary>
    /// Shows a property or enum member only when the licence's country is one of those given.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Class, AllowMultiple = false)]
    public class LicenseCountryVisibilityAttribute : Attribute
    {
        public LicenseCountryVisibilityAttribute(params CountryCode[] countries)
        {
            Countries = countries ?? new CountryCode[0];
        }

        public CountryCode[] Countries { get; private set; }

        public bool IsVisible(int countryCode)
        {
            return Countries.Any(c => (int)c == countryCode);
        }
    }
}
