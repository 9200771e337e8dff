using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace RalnoRa.Utils.Localization
{
    /// <summary>
    /// Country codes: the international calling code the licence carries (351, 55, 244...) to its
    /// ISO 3166-1 alpha-2 code, and the alpha-2 list with country names.
    /// </summary>
    public static class Localization
    {
        /// <summary>
        /// Calling code to alpha-2. Where several countries share a code (1, 7, 44...), the first
        /// one listed is the one returned.
        /// </summary>
        private static readonly string _callingCodes =
            "351:PT,55:BR,244:AO,258:MZ,34:ES,33:FR,44:GB,1:US,39:IT,49:DE,41:CH,352:LU,32:BE,31:NL,43:AT,45:DK,46:SE,47:NO," +
            "358:FI,353:IE,354:IS,30:GR,48:PL,420:CZ,421:SK,36:HU,40:RO,359:BG,385:HR,386:SI,381:RS,387:BA,382:ME,389:MK,355:AL," +
            "370:LT,371:LV,372:EE,375:BY,380:UA,373:MD,7:RU,90:TR,357:CY,356:MT,377:MC,376:AD,378:SM,423:LI,350:GI,298:FO,299:GL," +
            "238:CV,245:GW,239:ST,670:TL,853:MO,212:MA,213:DZ,216:TN,218:LY,20:EG,221:SN,225:CI,233:GH,234:NG,237:CM,241:GA," +
            "242:CG,243:CD,254:KE,255:TZ,256:UG,260:ZM,263:ZW,264:NA,267:BW,27:ZA,230:MU,261:MG,52:MX,54:AR,56:CL,57:CO,58:VE," +
            "51:PE,591:BO,593:EC,595:PY,598:UY,506:CR,507:PA,502:GT,503:SV,504:HN,505:NI,53:CU,509:HT,86:CN,81:JP,82:KR,852:HK," +
            "886:TW,91:IN,92:PK,880:BD,94:LK,62:ID,60:MY,65:SG,66:TH,84:VN,63:PH,61:AU,64:NZ,972:IL,971:AE,966:SA,974:QA,965:KW," +
            "973:BH,968:OM,962:JO,961:LB,98:IR,964:IQ";

        private static Dictionary<int, string> _countryByCallingCode;
        private static Dictionary<string, string> _iso31661Alpha2;
        private static Dictionary<string, string> _alpha3ToAlpha2;
        private static readonly object _lock = new object();

        /// <summary>
        /// Alpha-2 code for a calling code, e.g. 351 gives "PT". An unknown code gives null.
        /// </summary>
        public static string GetCountryCode(int callingCode)
        {
            if (_countryByCallingCode == null)
            {
                var dic = new Dictionary<int, string>();
                foreach (string pair in _callingCodes.Split(','))
                {
                    string[] parts = pair.Split(':');
                    int code = int.Parse(parts[0], CultureInfo.InvariantCulture);
                    if (!dic.ContainsKey(code))
                    {
                        dic.Add(code, parts[1]);
                    }
                }
                _countryByCallingCode = dic;
            }

            string iso;
            return _countryByCallingCode.TryGetValue(callingCode, out iso) ? iso : null;
        }

        /// <summary>
        /// Every ISO 3166-1 alpha-2 code the runtime knows, with the country's name, sorted by
        /// code. The dictionary is shared, so callers must not change it.
        /// </summary>
        public static Dictionary<string, string> GetISO31661Alpha2()
        {
            LoadRegions();
            return _iso31661Alpha2;
        }

        /// <summary>
        /// Turns a country id given as alpha-3 ("PRT") or alpha-2 ("pt") into the alpha-2 code
        /// ("PT"). Anything else is returned trimmed and unchanged; null or blank gives an empty
        /// string.
        /// </summary>
        public static string ConvertToISOAplha2(string countryId)
        {
            if (string.IsNullOrWhiteSpace(countryId))
            {
                return string.Empty;
            }

            LoadRegions();

            string id = countryId.Trim().ToUpperInvariant();
            string iso;
            if (id.Length == 3 && _alpha3ToAlpha2.TryGetValue(id, out iso))
            {
                return iso;
            }
            if (id.Length == 2 && _iso31661Alpha2.ContainsKey(id))
            {
                return id;
            }
            return countryId.Trim();
        }

        private static void LoadRegions()
        {
            if (_iso31661Alpha2 != null)
            {
                return;
            }

            lock (_lock)
            {
                if (_iso31661Alpha2 != null)
                {
                    return;
                }

                var names = new SortedDictionary<string, string>(StringComparer.Ordinal);
                var alpha3 = new Dictionary<string, string>(StringComparer.Ordinal);
                foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
                {
                    RegionInfo region;
                    try
                    {
                        region = new RegionInfo(culture.Name);
                    }
                    catch (ArgumentException)
                    {
                        continue;
                    }

                    string code = region.TwoLetterISORegionName.ToUpperInvariant();
                    // Numeric or macro-region codes ("029", "419") are not countries.
                    if (code.Length != 2 || !code.All(char.IsLetter))
                    {
                        continue;
                    }
                    if (!names.ContainsKey(code))
                    {
                        names.Add(code, region.EnglishName);
                    }
                    string code3 = region.ThreeLetterISORegionName.ToUpperInvariant();
                    if (code3.Length == 3 && !alpha3.ContainsKey(code3))
                    {
                        alpha3.Add(code3, code);
                    }
                }

                _alpha3ToAlpha2 = alpha3;
                _iso31661Alpha2 = new Dictionary<string, string>(names);
            }
        }
    }
}
