/*
 * Holds the data for one licence and its holder, and works out display values from a few stored
 * codes. An instance is filled either property by property after the parameterless constructor, or
 * from five specific columns of a DataRow. Setting Product is the only way Program and ProgramLine
 * change: the setter asks Converter.ProductConverter for the pair and stores it next to the
 * product. Country is worked out on every read, first by turning the integer CountryCode into a
 * two-letter code with GetCountryCode, then into a name through a dictionary. All instances share
 * that dictionary, and it is filled on first use. SoftwareCertificateNumber, ProgramString and
 * ProgramLineString are likewise recomputed from CountryCode, Program and ProgramLine each time
 * they are read.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;

namespace RalnoRa.License
{
    /// <summary>
    /// Apart from Product, every settable property stores its value as given. The only derived
    /// state is the product trio (_product, _program, _programLine) and the read-only text
    /// properties computed from it and from CountryCode.
    /// </summary>
    public class LicenceData
    {
        /// <summary>
        /// Backing field for Product. Only the Product setter writes it, together with _program and
        /// _programLine, so the three stay consistent as long as nothing else assigns them.
        /// </summary>
        private XDProducts _product;
        /// <summary>
        /// Set from _product through Converter.ProductConverter. It keeps its enum default until
        /// Product is first set, so on a new instance Program and ProgramString report that
        /// default.
        /// </summary>
        private XDProg _program;
        /// <summary>
        /// Starts as Easy rather than the enum default, so ProgramLine and ProgramLineString report
        /// Easy until Product is assigned. After that the value comes from
        /// Converter.ProductConverter.
        /// </summary>
        private XDProgLine _programLine = XDProgLine.Easy;

        /// <summary>
        /// These string properties default to the empty string rather than null, so callers can
        /// read and concatenate them on a new instance without null checks. The DataRow constructor
        /// leaves them at these values when a column is absent.
        /// </summary>
        public string Number { get; set; } = "";
        /// <summary>
        /// new DateTime(1, 1, 1) is the same instant as DateTime.MinValue, which is also what unset
        /// DateTime properties such as CreationDate and ActiveProtectionDate hold by default.
        /// </summary>
        public DateTime DateWork { get; set; } = new DateTime(1, 1, 1);
        public string ComercialName { get; set; } = "";
        public string FiscalName { get; set; } = "";
        public string Address { get; set; } = "";
        public string PostalCode { get; set; } = "";
        public string City { get; set; } = "";
        public string State { get; set; } = "";
        public string Vat { get; set; } = "";
        public string PhoneNumber { get; set; } = "";
        public string PartnerKeyId { get; set; } = "";
        public string PartnerName { get; set; } = "";
        public string SubPartnerKeyId { get; set; } = "";
        public string SubPartnerName { get; set; } = "";
        public string Email { get; set; } = "";
        /// <summary>
        /// Kept apart from the Modules list. This class does not derive either one from the other,
        /// so setting one does not update the other.
        /// </summary>
        public string ModulesString { get; set; } = "";

        /// <summary>
        /// Leaves every property at its initializer or type default. Modules and
        /// ChildLicensesHolder stay null until assigned.
        /// </summary>
        public LicenceData()
        {
        }

        /// <summary>
        /// Copies only five columns from the row: Number, XDActiveProtectionDate, BusinessModel,
        /// ClientVat and SendVerificationCode. Each is read only when the table has that column and
        /// the cell is not DBNull, so a partial row leaves the other properties at their defaults
        /// instead of failing. A null dr throws NullReferenceException on the first access. A
        /// present but unconvertible value throws from its Convert call, and no object is built.
        /// </summary>
        public LicenceData(DataRow dr)
        {
            // The Columns.Contains test comes first because DataRow.IsNull and the string indexer
            // throw ArgumentException for an unknown column name. Short-circuit evaluation means a
            // missing column is never looked up.
            if (dr.Table.Columns.Contains("Number") && !dr.IsNull("Number"))
            {
                // ToString on the cell gives the value's own text form, so a numeric Number column
                // becomes its decimal digits.
                Number = dr["Number"].ToString();
            }

            // The column name carries an XD prefix that the property lacks. Renaming either side
            // makes Contains fail, so the date stops loading without any error.
            if (dr.Table.Columns.Contains("XDActiveProtectionDate") && !dr.IsNull("XDActiveProtectionDate"))
            {
                // Convert.ToDateTime accepts a DateTime cell as it is, but parses a string cell
                // with the current culture. A text date stored in another culture's format can
                // throw FormatException or be read with day and month swapped.
                ActiveProtectionDate = Convert.ToDateTime(dr["XDActiveProtectionDate"]);
            }

            if (dr.Table.Columns.Contains("BusinessModel") && !dr.IsNull("BusinessModel"))
            {
                // Convert.ToInt32 accepts any numeric cell type. A double or decimal value is
                // rounded to the nearest integer, with halves going to the even number, so 2.5
                // becomes 2 and 3.5 becomes 4.
                BusinessModel = Convert.ToInt32(dr["BusinessModel"]);
            }

            // The VAT number comes from the ClientVat column, not from a column named Vat. A row
            // with only a Vat column leaves the property empty.
            if (dr.Table.Columns.Contains("ClientVat") && !dr.IsNull("ClientVat"))
            {
                Vat = dr["ClientVat"].ToString();
            }

            if (dr.Table.Columns.Contains("SendVerificationCode") && !dr.IsNull("SendVerificationCode"))
            {
                // Convert.ToBoolean makes any non-zero numeric cell true and zero false. A string
                // cell must read "True" or "False" (case-insensitive, surrounding whitespace
                // allowed), or FormatException is thrown.
                SendVerificationCode = Convert.ToBoolean(dr["SendVerificationCode"]);
            }
        }

        /// <summary>
        /// Neither constructor sets this, so it holds DateTime.MinValue until assigned.
        /// </summary>
        public DateTime CreationDate { get; set; }

        /// <summary>
        /// The setter is the single place that keeps Program and ProgramLine in step with the
        /// product.
        /// </summary>
        public XDProducts Product
        {
            get => _product;
            set
            {
                // The conversion runs before any field is written, so if
                // Converter.ProductConverter throws, the previous product, program and line all
                // stay as they were. The pair's Key becomes the program and its Value the line.
                var keyValuePair = Converter.ProductConverter(value);

                // All three fields are assigned together. Writing _product directly anywhere else
                // would leave Program and ProgramLine describing the old product.
                _product = value;
                _program = keyValuePair.Key;
                _programLine = keyValuePair.Value;
            }
        }

        /// <summary>
        /// Read-only. The only way to change it is to set Product.
        /// </summary>
        public XDProg Program => _program;

        /// <summary>
        /// Read-only as well. It starts as Easy and afterwards follows Product.
        /// </summary>
        public XDProgLine ProgramLine => _programLine;

        /// <summary>
        /// Filled by the DataRow constructor from XDActiveProtectionDate when that cell is present;
        /// otherwise it is DateTime.MinValue.
        /// </summary>
        public DateTime ActiveProtectionDate { get; set; }

        public int ActiveProtectionType { get; set; }

        /// <summary>
        /// Worked out on every read in two steps. GetCountryCode turns CountryCode into a
        /// two-letter code, which then indexes ISO31661Alpha2. For example 34 gives "ES" and then
        /// "España", while 0 or any unlisted number falls to the default "PT" and gives "Portugal".
        /// The Dictionary indexer throws KeyNotFoundException for a code with no entry, so every
        /// code GetCountryCode can return needs a matching Add.
        /// </summary>
        public string Country => ISO31661Alpha2[GetCountryCode(CountryCode)];

        /// <summary>
        /// Integer read by GetCountryCode and also compared directly with 244 in
        /// SoftwareCertificateNumber. It is not range-checked, and its default of 0 maps to "PT".
        /// </summary>
        public int CountryCode { get; set; }

        /// <summary>
        /// Builds the code-to-name table in the static _iSO31661Alpha2 field the first time any
        /// instance reads it, then returns that same shared dictionary every time. Callers get the
        /// live object, so an Add or Remove made through this property is seen by every
        /// LicenceData.
        /// </summary>
        internal Dictionary<string, string> ISO31661Alpha2
        {
            get
            {
                // The table is filled only while it is empty, so later reads go straight to the
                // return. Adding a key that is already present throws ArgumentException, so each
                // code may appear only once in the list below.
                if (_iSO31661Alpha2.Count <= 0)
                {
                    // Keys are the two-letter codes that GetCountryCode returns. Values are the
                    // display names that Country exposes.
                    _iSO31661Alpha2.Add("AF", "Afghanistan");
                    _iSO31661Alpha2.Add("AL", "Albania");
                    _iSO31661Alpha2.Add("DZ", "Algeria");
                    _iSO31661Alpha2.Add("AS", "American Samoa");
                    _iSO31661Alpha2.Add("AD", "Andorra");
                    _iSO31661Alpha2.Add("AO", "Angola");
                    _iSO31661Alpha2.Add("AI", "Anguilla");
                    _iSO31661Alpha2.Add("AQ", "Antarctica");
                    _iSO31661Alpha2.Add("AG", "Antigua and Barbuda");
                    _iSO31661Alpha2.Add("AR", "Argentina");
                    _iSO31661Alpha2.Add("AM", "Armenia");
                    _iSO31661Alpha2.Add("AW", "Aruba");
                    _iSO31661Alpha2.Add("AU", "Australia");
                    _iSO31661Alpha2.Add("AT", "Austria");
                    _iSO31661Alpha2.Add("AZ", "Azerbaijan");
                    _iSO31661Alpha2.Add("BS", "Bahamas");
                    _iSO31661Alpha2.Add("BH", "Bahrain");
                    _iSO31661Alpha2.Add("BD", "Bangladesh");
                    _iSO31661Alpha2.Add("BB", "Barbados");
                    _iSO31661Alpha2.Add("BY", "Belarus");
                    _iSO31661Alpha2.Add("BE", "Belgium");
                    _iSO31661Alpha2.Add("BZ", "Belize");
                    _iSO31661Alpha2.Add("BJ", "Benin");
                    _iSO31661Alpha2.Add("BM", "Bermuda");
                    _iSO31661Alpha2.Add("BT", "Bhutan");
                    _iSO31661Alpha2.Add("BO", "Bolivia");
                    _iSO31661Alpha2.Add("BA", "Bosnia and Herzegovina");
                    _iSO31661Alpha2.Add("BW", "Botswana");
                    _iSO31661Alpha2.Add("BR", "Brazil");
                    _iSO31661Alpha2.Add("BN", "Brunei");
                    _iSO31661Alpha2.Add("BG", "Bulgaria");
                    _iSO31661Alpha2.Add("BF", "Burkina Faso");
                    _iSO31661Alpha2.Add("BI", "Burundi");
                    _iSO31661Alpha2.Add("KH", "Cambodia");
                    _iSO31661Alpha2.Add("CA", "Canada");
                    _iSO31661Alpha2.Add("CM", "Cameroon");
                    _iSO31661Alpha2.Add("CV", "Cape Verde");
                    _iSO31661Alpha2.Add("KY", "Cayman Islands");
                    _iSO31661Alpha2.Add("CF", "Central African Republic");
                    _iSO31661Alpha2.Add("TD", "Chad");
                    _iSO31661Alpha2.Add("CL", "Chile");
                    _iSO31661Alpha2.Add("CN", "China");
                    _iSO31661Alpha2.Add("CO", "Colombia");
                    _iSO31661Alpha2.Add("KM", "Comoros");
                    _iSO31661Alpha2.Add("CD", "Democratic Republic of the Congo");
                    _iSO31661Alpha2.Add("CK", "Cook Islands");
                    _iSO31661Alpha2.Add("CR", "Costa Rica");
                    _iSO31661Alpha2.Add("HR", "Croatia");
                    _iSO31661Alpha2.Add("CU", "Cuba");
                    _iSO31661Alpha2.Add("CY", "Cyprus");
                    _iSO31661Alpha2.Add("CZ", "Czech Republic");
                    _iSO31661Alpha2.Add("DK", "Denmark");
                    _iSO31661Alpha2.Add("DJ", "Djibouti");
                    _iSO31661Alpha2.Add("DM", "Dominica");
                    _iSO31661Alpha2.Add("DO", "Dominican Republic");
                    _iSO31661Alpha2.Add("EC", "Ecuador");
                    _iSO31661Alpha2.Add("EG", "Egypt");
                    _iSO31661Alpha2.Add("SV", "El Salvador");
                    _iSO31661Alpha2.Add("GQ", "Equatorial Guinea");
                    _iSO31661Alpha2.Add("ER", "Eritrea");
                    _iSO31661Alpha2.Add("EE", "Estonia");
                    _iSO31661Alpha2.Add("ET", "Ethiopia");
                    _iSO31661Alpha2.Add("FK", "Falkland Islands");
                    _iSO31661Alpha2.Add("FO", "Faroe Islands");
                    _iSO31661Alpha2.Add("FJ", "Fiji");
                    _iSO31661Alpha2.Add("FI", "Finland");
                    _iSO31661Alpha2.Add("FR", "France");
                    _iSO31661Alpha2.Add("GF", "French Polynesia");
                    _iSO31661Alpha2.Add("GA", "Gabon");
                    _iSO31661Alpha2.Add("GM", "Gambia");
                    _iSO31661Alpha2.Add("GE", "Georgia");
                    _iSO31661Alpha2.Add("DE", "Germany");
                    _iSO31661Alpha2.Add("GH", "Ghana");
                    _iSO31661Alpha2.Add("GI", "Gibraltar");
                    _iSO31661Alpha2.Add("GR", "Greece");
                    _iSO31661Alpha2.Add("GL", "Greenland");
                    _iSO31661Alpha2.Add("GD", "Grenada");
                    _iSO31661Alpha2.Add("GU", "Guam");
                    _iSO31661Alpha2.Add("GT", "Guatemala");
                    _iSO31661Alpha2.Add("GN", "Guinea");
                    _iSO31661Alpha2.Add("GW", "Guinea-Bissau");
                    _iSO31661Alpha2.Add("GY", "Guyana");
                    _iSO31661Alpha2.Add("HT", "Haiti");
                    _iSO31661Alpha2.Add("IT", "Italy");
                    _iSO31661Alpha2.Add("HN", "Honduras");
                    _iSO31661Alpha2.Add("HK", "Hong Kong");
                    _iSO31661Alpha2.Add("HU", "Hungary");
                    _iSO31661Alpha2.Add("IS", "Iceland");
                    _iSO31661Alpha2.Add("IN", "India");
                    _iSO31661Alpha2.Add("ID", "Indonesia");
                    _iSO31661Alpha2.Add("IR", "Iran");
                    _iSO31661Alpha2.Add("IQ", "Iraq");
                    _iSO31661Alpha2.Add("IE", "Ireland");
                    _iSO31661Alpha2.Add("IL", "Israel");
                    _iSO31661Alpha2.Add("JM", "Jamaica");
                    _iSO31661Alpha2.Add("JP", "Japan");
                    _iSO31661Alpha2.Add("JO", "Jordan");
                    _iSO31661Alpha2.Add("KE", "Kenya");
                    _iSO31661Alpha2.Add("KI", "Kiribati");
                    _iSO31661Alpha2.Add("KW", "Kuwait");
                    _iSO31661Alpha2.Add("KG", "Kyrgyzstan");
                    _iSO31661Alpha2.Add("LA", "Laos");
                    _iSO31661Alpha2.Add("LV", "Latvia");
                    _iSO31661Alpha2.Add("LB", "Lebanon");
                    _iSO31661Alpha2.Add("LS", "Lesotho");
                    _iSO31661Alpha2.Add("LR", "Liberia");
                    _iSO31661Alpha2.Add("LY", "Libya");
                    _iSO31661Alpha2.Add("LI", "Liechtenstein");
                    _iSO31661Alpha2.Add("LT", "Lithuania");
                    _iSO31661Alpha2.Add("LU", "Luxembourg");
                    _iSO31661Alpha2.Add("MO", "Macau");
                    _iSO31661Alpha2.Add("MK", "Macedonia");
                    _iSO31661Alpha2.Add("MG", "Madagascar");
                    _iSO31661Alpha2.Add("MW", "Malawi");
                    _iSO31661Alpha2.Add("MY", "Malaysia");
                    _iSO31661Alpha2.Add("MV", "Maldives");
                    _iSO31661Alpha2.Add("ML", "Mali");
                    _iSO31661Alpha2.Add("MT", "Malta");
                    _iSO31661Alpha2.Add("MH", "Marshall Islands");
                    _iSO31661Alpha2.Add("MQ", "Mauritania");
                    _iSO31661Alpha2.Add("MR", "Mauritius");
                    _iSO31661Alpha2.Add("MU", "Mayotte");
                    _iSO31661Alpha2.Add("MX", "Mexico");
                    _iSO31661Alpha2.Add("FM", "Micronesia");
                    _iSO31661Alpha2.Add("MD", "Moldova");
                    _iSO31661Alpha2.Add("MC", "Monaco");
                    _iSO31661Alpha2.Add("MN", "Mongolia");
                    _iSO31661Alpha2.Add("ME", "Montenegro");
                    _iSO31661Alpha2.Add("MS", "Montserrat");
                    _iSO31661Alpha2.Add("MA", "Morocco");
                    _iSO31661Alpha2.Add("MZ", "Mozambique");
                    _iSO31661Alpha2.Add("NA", "Namibia");
                    _iSO31661Alpha2.Add("NR", "Nauru");
                    _iSO31661Alpha2.Add("NP", "Nepal");
                    _iSO31661Alpha2.Add("NL", "Netherlands");
                    _iSO31661Alpha2.Add("NC", "New Caledonia");
                    _iSO31661Alpha2.Add("NZ", "New Zealand");
                    _iSO31661Alpha2.Add("NI", "Nicaragua");
                    _iSO31661Alpha2.Add("NE", "Niger");
                    _iSO31661Alpha2.Add("NG", "Nigeria");
                    _iSO31661Alpha2.Add("NU", "Niue");
                    _iSO31661Alpha2.Add("MP", "Northern Mariana Islands");
                    _iSO31661Alpha2.Add("NO", "Norway");
                    _iSO31661Alpha2.Add("OM", "Oman");
                    _iSO31661Alpha2.Add("PK", "Pakistan");
                    _iSO31661Alpha2.Add("PW", "Palau");
                    _iSO31661Alpha2.Add("PS", "Panama");
                    _iSO31661Alpha2.Add("PA", "Papua New Guinea");
                    _iSO31661Alpha2.Add("PY", "Paraguay");
                    _iSO31661Alpha2.Add("PE", "Peru");
                    _iSO31661Alpha2.Add("PH", "Philippines");
                    _iSO31661Alpha2.Add("PN", "Pitcairn Islands");
                    _iSO31661Alpha2.Add("PL", "Poland");
                    _iSO31661Alpha2.Add("PT", "Portugal");
                    _iSO31661Alpha2.Add("QA", "Qatar");
                    _iSO31661Alpha2.Add("CG", "Republic of the Congo");
                    _iSO31661Alpha2.Add("RO", "Romania");
                    _iSO31661Alpha2.Add("RU", "Russia");
                    _iSO31661Alpha2.Add("RW", "Rwanda");
                    _iSO31661Alpha2.Add("BL", "Saint Barthelemy");
                    _iSO31661Alpha2.Add("SH", "Saint Helena");
                    _iSO31661Alpha2.Add("KN", "Saint Kitts and Nevis");
                    _iSO31661Alpha2.Add("LC", "Saint Lucia");
                    _iSO31661Alpha2.Add("MF", "Saint Martin");
                    _iSO31661Alpha2.Add("PM", "Saint Pierre and Miquelon");
                    _iSO31661Alpha2.Add("VC", "Saint Vincent and the Grenadines");
                    _iSO31661Alpha2.Add("WS", "Samoa");
                    _iSO31661Alpha2.Add("SM", "San Marino");
                    _iSO31661Alpha2.Add("ST", "Sao Tome and Principe");
                    _iSO31661Alpha2.Add("SA", "Saudi Arabia");
                    _iSO31661Alpha2.Add("SN", "Senegal");
                    _iSO31661Alpha2.Add("RS", "Serbia");
                    _iSO31661Alpha2.Add("SC", "Seychelles");
                    _iSO31661Alpha2.Add("SL", "Sierra Leone");
                    _iSO31661Alpha2.Add("SG", "Singapore");
                    _iSO31661Alpha2.Add("SK", "Slovakia");
                    _iSO31661Alpha2.Add("SI", "Slovenia");
                    _iSO31661Alpha2.Add("SB", "Solomon Islands");
                    _iSO31661Alpha2.Add("SO", "Somalia");
                    _iSO31661Alpha2.Add("ZA", "South Africa");
                    // "ES" maps to the name "España", so Country returns that text for CountryCode
                    // 34.
                    _iSO31661Alpha2.Add("ES", "España");
                    _iSO31661Alpha2.Add("LK", "Sri Lanka");
                    _iSO31661Alpha2.Add("SD", "Sudan");
                    _iSO31661Alpha2.Add("SR", "Suriname");
                    _iSO31661Alpha2.Add("SZ", "Swaziland");
                    _iSO31661Alpha2.Add("SE", "Sweden");
                    _iSO31661Alpha2.Add("CH", "Switzerland");
                    _iSO31661Alpha2.Add("SY", "Syria");
                    _iSO31661Alpha2.Add("TW", "Taiwan");
                    _iSO31661Alpha2.Add("TJ", "Tajikistan");
                    _iSO31661Alpha2.Add("TZ", "Tanzania");
                    _iSO31661Alpha2.Add("TH", "Thailand");
                    _iSO31661Alpha2.Add("TL", "Timor-Leste");
                    _iSO31661Alpha2.Add("TG", "Togo");
                    _iSO31661Alpha2.Add("TK", "Tokelau");
                    _iSO31661Alpha2.Add("TO", "Tonga");
                    _iSO31661Alpha2.Add("TT", "Trinidad and Tobago");
                    _iSO31661Alpha2.Add("TN", "Tunisia");
                    _iSO31661Alpha2.Add("TR", "Turkey");
                    _iSO31661Alpha2.Add("TM", "Turkmenistan");
                    _iSO31661Alpha2.Add("TC", "Turks and Caicos Islands");
                    _iSO31661Alpha2.Add("TV", "Tuvalu");
                    _iSO31661Alpha2.Add("UG", "Uganda");
                    _iSO31661Alpha2.Add("UA", "Ukraine");
                    _iSO31661Alpha2.Add("AE", "United Arab Emirates");
                    _iSO31661Alpha2.Add("GB", "England");
                    _iSO31661Alpha2.Add("US", "United States");
                    _iSO31661Alpha2.Add("UY", "Uruguay");
                    _iSO31661Alpha2.Add("UZ", "Uzbekistan");
                    _iSO31661Alpha2.Add("VU", "Vanuatu");
                    _iSO31661Alpha2.Add("VE", "Venezuela");
                    _iSO31661Alpha2.Add("VN", "Vietnam");
                    _iSO31661Alpha2.Add("WF", "Wallis and Futuna");
                    _iSO31661Alpha2.Add("YE", "Yemen");
                    _iSO31661Alpha2.Add("ZM", "Zambia");
                    _iSO31661Alpha2.Add("ZW", "Zimbabwe");
                    _iSO31661Alpha2.Add("KP", "North Korea");
                    _iSO31661Alpha2.Add("KR", "South Korea");
                    _iSO31661Alpha2.Add("CI", "Côte d'lvoire (Ivory Coast)");
                }

                // Returns the shared static instance itself, not a copy.
                return _iSO31661Alpha2;
            }
        }

        /// <summary>
        /// Maps a numeric client country code to the two-letter key used by ISO31661Alpha2. The
        /// integer is turned into its decimal text and matched exactly against string cases, so 1
        /// and 1684 are separate entries and there is no prefix matching. Any value without a case,
        /// including 0 and negative numbers, returns "PT", so the method never returns null.
        /// </summary>
        internal static string GetCountryCode(int clientCountryCode)
        {
            // Exactly one branch of the switch assigns this, and there is a default, so it is
            // always set before the return.
            string text;

            // Because the switch is on the string form rather than the integer, a new case must be
            // written as quoted digits with no leading zeros or sign, or it will never match.
            switch (clientCountryCode.ToString())
            {
                // Each case assigns one code and breaks. For example 93 gives "AF", which
                // ISO31661Alpha2 turns into "Afghanistan".
                case "93":
                    text = "AF";
                    break;

                case "355":
                    text = "AL";
                    break;

                case "213":
                    text = "DZ";
                    break;

                case "1684":
                    text = "AS";
                    break;

                case "376":
                    text = "AD";
                    break;

                case "244":
                    text = "AO";
                    break;

                case "1264":
                    text = "AI";
                    break;

                case "672":
                    text = "AQ";
                    break;

                case "1268":
                    text = "AG";
                    break;

                case "54":
                    text = "AR";
                    break;

                case "374":
                    text = "AM";
                    break;

                case "297":
                    text = "AW";
                    break;

                case "61":
                    text = "AU";
                    break;

                case "43":
                    text = "AT";
                    break;

                case "994":
                    text = "AZ";
                    break;

                case "1242":
                    text = "BS";
                    break;

                case "973":
                    text = "BH";
                    break;

                case "880":
                    text = "BD";
                    break;

                case "1246":
                    text = "BB";
                    break;

                case "375":
                    text = "BY";
                    break;

                case "32":
                    text = "BE";
                    break;

                case "501":
                    text = "BZ";
                    break;

                case "229":
                    text = "BJ";
                    break;

                case "1441":
                    text = "BM";
                    break;

                case "975":
                    text = "BT";
                    break;

                case "591":
                    text = "BO";
                    break;

                case "387":
                    text = "BA";
                    break;

                case "267":
                    text = "BW";
                    break;

                case "55":
                    text = "BR";
                    break;

                case "673":
                    text = "BN";
                    break;

                case "359":
                    text = "BG";
                    break;

                case "226":
                    text = "BF";
                    break;

                case "257":
                    text = "BI";
                    break;

                case "855":
                    text = "KH";
                    break;

                case "237":
                    text = "CM";
                    break;

                case "238":
                    text = "CV";
                    break;

                case "1345":
                    text = "KY";
                    break;

                case "236":
                    text = "CF";
                    break;

                case "235":
                    text = "TD";
                    break;

                case "56":
                    text = "CL";
                    break;

                case "86":
                    text = "CN";
                    break;

                case "57":
                    text = "CO";
                    break;

                case "269":
                    text = "KM";
                    break;

                case "243":
                    text = "CD";
                    break;

                case "682":
                    text = "CK";
                    break;

                case "506":
                    text = "CR";
                    break;

                case "385":
                    text = "HR";
                    break;

                case "53":
                    text = "CU";
                    break;

                case "357":
                    text = "CY";
                    break;

                case "420":
                    text = "CZ";
                    break;

                case "45":
                    text = "DK";
                    break;

                case "253":
                    text = "DJ";
                    break;

                case "1767":
                    text = "DM";
                    break;

                case "1809":
                    text = "DO";
                    break;

                case "593":
                    text = "EC";
                    break;

                case "20":
                    text = "EG";
                    break;

                case "503":
                    text = "SV";
                    break;

                case "240":
                    text = "GQ";
                    break;

                case "291":
                    text = "ER";
                    break;

                case "372":
                    text = "EE";
                    break;

                case "251":
                    text = "ET";
                    break;

                case "500":
                    text = "FK";
                    break;

                case "298":
                    text = "FO";
                    break;

                case "679":
                    text = "FJ";
                    break;

                case "358":
                    text = "FI";
                    break;

                case "33":
                    text = "FR";
                    break;

                case "689":
                    text = "GF";
                    break;

                case "241":
                    text = "GA";
                    break;

                case "220":
                    text = "GM";
                    break;

                case "995":
                    text = "GE";
                    break;

                case "49":
                    text = "DE";
                    break;

                case "233":
                    text = "GH";
                    break;

                case "350":
                    text = "GI";
                    break;

                case "30":
                    text = "GR";
                    break;

                case "299":
                    text = "GL";
                    break;

                case "124":
                    text = "CA";
                    break;

                case "1473":
                    text = "GD";
                    break;

                case "1671":
                    text = "GU";
                    break;

                case "502":
                    text = "GT";
                    break;

                case "224":
                    text = "GN";
                    break;

                case "245":
                    text = "GW";
                    break;

                case "592":
                    text = "GY";
                    break;

                case "509":
                    text = "HT";
                    break;

                case "39":
                    text = "IT";
                    break;

                case "504":
                    text = "HN";
                    break;

                case "852":
                    text = "HK";
                    break;

                case "36":
                    text = "HU";
                    break;

                case "354":
                    text = "IS";
                    break;

                case "91":
                    text = "IN";
                    break;

                case "62":
                    text = "ID";
                    break;

                case "98":
                    text = "IR";
                    break;

                case "964":
                    text = "IQ";
                    break;

                case "353":
                    text = "IE";
                    break;

                case "972":
                    text = "IL";
                    break;

                case "1876":
                    text = "JM";
                    break;

                case "81":
                    text = "JP";
                    break;

                case "962":
                    text = "JO";
                    break;

                case "254":
                    text = "KE";
                    break;

                case "686":
                    text = "KI";
                    break;

                case "965":
                    text = "KW";
                    break;

                case "996":
                    text = "KG";
                    break;

                case "856":
                    text = "LA";
                    break;

                case "371":
                    text = "LV";
                    break;

                case "961":
                    text = "LB";
                    break;

                case "266":
                    text = "LS";
                    break;

                case "231":
                    text = "LR";
                    break;

                case "218":
                    text = "LY";
                    break;

                case "423":
                    text = "LI";
                    break;

                case "370":
                    text = "LT";
                    break;

                case "352":
                    text = "LU";
                    break;

                case "853":
                    text = "MO";
                    break;

                case "389":
                    text = "MK";
                    break;

                case "261":
                    text = "MG";
                    break;

                case "265":
                    text = "MW";
                    break;

                case "60":
                    text = "MY";
                    break;

                case "960":
                    text = "MV";
                    break;

                case "223":
                    text = "ML";
                    break;

                case "356":
                    text = "MT";
                    break;

                case "692":
                    text = "MH";
                    break;

                case "222":
                    text = "MQ";
                    break;

                case "230":
                    text = "MR";
                    break;

                case "262":
                    text = "MU";
                    break;

                case "52":
                    text = "MX";
                    break;

                case "691":
                    text = "FM";
                    break;

                case "373":
                    text = "MD";
                    break;

                case "377":
                    text = "MC";
                    break;

                case "976":
                    text = "MN";
                    break;

                case "382":
                    text = "ME";
                    break;

                case "1664":
                    text = "MS";
                    break;

                case "212":
                    text = "MA";
                    break;

                case "258":
                    text = "MZ";
                    break;

                case "264":
                    text = "NA";
                    break;

                case "674":
                    text = "NR";
                    break;

                case "977":
                    text = "NP";
                    break;

                case "31":
                    text = "NL";
                    break;

                case "687":
                    text = "NC";
                    break;

                case "64":
                    text = "NZ";
                    break;

                case "505":
                    text = "NI";
                    break;

                case "227":
                    text = "NE";
                    break;

                case "234":
                    text = "NG";
                    break;

                case "683":
                    text = "NU";
                    break;

                case "1670":
                    text = "MP";
                    break;

                case "47":
                    text = "NO";
                    break;

                case "968":
                    text = "OM";
                    break;

                case "92":
                    text = "PK";
                    break;

                case "680":
                    text = "PW";
                    break;

                case "507":
                    text = "PS";
                    break;

                case "675":
                    text = "PA";
                    break;

                case "595":
                    text = "PY";
                    break;

                case "51":
                    text = "PE";
                    break;

                case "63":
                    text = "PH";
                    break;

                case "870":
                    text = "PN";
                    break;

                case "48":
                    text = "PL";
                    break;

                // 351 gives "PT", the same code the default branch returns. So 351 and any unknown
                // CountryCode both display as Portugal, and Country cannot tell them apart.
                case "351":
                    text = "PT";
                    break;

                case "974":
                    text = "QA";
                    break;

                case "242":
                    text = "CG";
                    break;

                case "40":
                    text = "RO";
                    break;

                // The single-digit value 7 gives "RU". Matching is exact, so 70 or 77 do not reach
                // this case.
                case "7":
                    text = "RU";
                    break;

                case "250":
                    text = "RW";
                    break;

                case "590":
                    text = "BL";
                    break;

                case "290":
                    text = "SH";
                    break;

                case "1869":
                    text = "KN";
                    break;

                case "1758":
                    text = "LC";
                    break;

                case "1599":
                    text = "MF";
                    break;

                case "508":
                    text = "PM";
                    break;

                case "1784":
                    text = "VC";
                    break;

                case "685":
                    text = "WS";
                    break;

                case "378":
                    text = "SM";
                    break;

                case "239":
                    text = "ST";
                    break;

                case "966":
                    text = "SA";
                    break;

                case "221":
                    text = "SN";
                    break;

                case "381":
                    text = "RS";
                    break;

                case "248":
                    text = "SC";
                    break;

                case "232":
                    text = "SL";
                    break;

                case "65":
                    text = "SG";
                    break;

                case "421":
                    text = "SK";
                    break;

                case "386":
                    text = "SI";
                    break;

                case "677":
                    text = "SB";
                    break;

                case "252":
                    text = "SO";
                    break;

                case "27":
                    text = "ZA";
                    break;

                case "34":
                    text = "ES";
                    break;

                case "94":
                    text = "LK";
                    break;

                case "249":
                    text = "SD";
                    break;

                case "597":
                    text = "SR";
                    break;

                case "268":
                    text = "SZ";
                    break;

                case "46":
                    text = "SE";
                    break;

                case "41":
                    text = "CH";
                    break;

                case "963":
                    text = "SY";
                    break;

                case "886":
                    text = "TW";
                    break;

                case "992":
                    text = "TJ";
                    break;

                case "255":
                    text = "TZ";
                    break;

                case "66":
                    text = "TH";
                    break;

                case "670":
                    text = "TL";
                    break;

                case "228":
                    text = "TG";
                    break;

                case "690":
                    text = "TK";
                    break;

                case "676":
                    text = "TO";
                    break;

                case "1868":
                    text = "TT";
                    break;

                case "216":
                    text = "TN";
                    break;

                case "90":
                    text = "TR";
                    break;

                case "993":
                    text = "TM";
                    break;

                case "1649":
                    text = "TC";
                    break;

                case "688":
                    text = "TV";
                    break;

                case "256":
                    text = "UG";
                    break;

                case "380":
                    text = "UA";
                    break;

                case "971":
                    text = "AE";
                    break;

                case "44":
                    text = "GB";
                    break;

                // CountryCode 1 gives "US", and Country then returns "United States".
                case "1":
                    text = "US";
                    break;

                case "598":
                    text = "UY";
                    break;

                case "998":
                    text = "UZ";
                    break;

                case "678":
                    text = "VU";
                    break;

                case "58":
                    text = "VE";
                    break;

                case "84":
                    text = "VN";
                    break;

                case "681":
                    text = "WF";
                    break;

                case "967":
                    text = "YE";
                    break;

                case "260":
                    text = "ZM";
                    break;

                case "263":
                    text = "ZW";
                    break;

                case "850":
                    text = "KP";
                    break;

                case "82":
                    text = "KR";
                    break;

                case "225":
                    text = "CI";
                    break;

                // Unmatched values fall back to "PT" instead of failing, and "PT" has an entry in
                // ISO31661Alpha2, so Country does not throw for numbers missing from this switch.
                default:
                    text = "PT";
                    break;
            }

            return text;
        }

        /// <summary>
        /// Plain limits with the type default 0. Nothing in this class checks or enforces them.
        /// </summary>
        public int MaxTerminalNumber { get; set; }
        public int MaxTableNumber { get; set; }
        public bool IsDemo { get; set; }
        /// <summary>
        /// Null until assigned, because neither constructor creates the list. Callers must check it
        /// or assign it before adding modules.
        /// </summary>
        public List<Module> Modules { get; set; }
        /// <summary>
        /// Stored as given. This class does not compute it from dates or any other field.
        /// </summary>
        public bool ValidLicense { get; set; }
        /// <summary>
        /// Set by the DataRow constructor from the BusinessModel column when present; otherwise 0.
        /// </summary>
        public int BusinessModel { get; set; }
        /// <summary>
        /// Revision and RevisionDate are stored separately, and this class does not keep them
        /// consistent with each other.
        /// </summary>
        public int Revision { get; set; }
        public DateTime RevisionDate { get; set; }
        /// <summary>
        /// XDLicenseVersion and ParentLicenseNumber have no initializer, so they start as null,
        /// unlike the string properties declared near the top.
        /// </summary>
        public string XDLicenseVersion { get; set; }
        /// <summary>
        /// Guid.Empty until assigned.
        /// </summary>
        public Guid VersionKey { get; set; }
        public string ParentLicenseNumber { get; set; }
        public bool Boot004 { get; set; }

        /// <summary>
        /// Picks a fixed certificate text by checking CountryCode first and then Program, and the
        /// first match wins. CountryCode 244 returns "73/AGT/2019" whatever the program, so an XDGC
        /// licence with that code never gets "2123". Any combination not listed returns the empty
        /// string, never null.
        /// </summary>
        public string SoftwareCertificateNumber
        {
            get
            {
                // Compares the raw integer, not the result of GetCountryCode. 244 is the value
                // GetCountryCode maps to "AO".
                if (CountryCode == 244)
                {
                    return "73/AGT/2019";
                }

                // Program reflects the last Product assignment. On a new instance it holds the
                // enum default, which decides which branch, if any, applies.
                if (Program == XDProg.XDGC)
                {
                    return "2123";
                }

                // Example: with CountryCode 351 and a Product that sets Program to XDSpa, the 244
                // and XDGC checks are skipped and "1523" is returned.
                if (Program == XDProg.XDPos || Program == XDProg.XDSpa)
                {
                    return "1523";
                }

                if (Program == XDProg.XDDisco || Program == XDProg.XDRest)
                {
                    return "1522";
                }

                // Programs not listed above get the empty string rather than null, so callers can
                // display the result without a null check.
                return "";
            }
        }

        /// <summary>
        /// Loaded by the DataRow constructor when the SendVerificationCode column is present;
        /// otherwise false.
        /// </summary>
        public bool SendVerificationCode { get; set; }
        public bool CaceledHolder { get; set; }
        /// <summary>
        /// Built on every read by passing _product, "PT" and false to Converter.ProductToName and
        /// putting "XD " in front. It uses the stored product, not Program or ProgramLine.
        /// </summary>
        public string ProductString => "XD " + Converter.ProductToName(_product, "PT", false);

        /// <summary>
        /// Maps the derived program to a fixed display name. Any enum value without a case gives
        /// "Not Valid".
        /// </summary>
        public string ProgramString
        {
            get
            {
                string txt;
                // Switches on the field rather than the Program property; both read the same
                // value.
                switch (_program)
                {
                    case XDProg.XDPos:
                        txt = "XD Pos";
                        break;

                    case XDProg.XDRest:
                        txt = "XD Rest";
                        break;

                    case XDProg.XDDisco:
                        txt = "XD Disco";
                        break;

                    case XDProg.XDGC:
                        txt = "XD Gestão Comercial";
                        break;

                    case XDProg.XDSpa:
                        txt = "XD Spa";
                        break;

                    default:
                        txt = "Not Valid";
                        break;
                }

                return txt;
            }
        }

        /// <summary>
        /// Maps the derived line to fixed display text, with labels in both English and Portuguese
        /// exactly as written. Any enum value without a case gives "Not Valid".
        /// </summary>
        public string ProgramLineString
        {
            get
            {
                string txt;
                // Until Product is first set, this reads the initial Easy value and returns
                // "Easy".
                switch (_programLine)
                {
                    case XDProgLine.Easy:
                        txt = "Easy";
                        break;

                    case XDProgLine.Medium:
                        txt = "Medium";
                        break;

                    case XDProgLine.Professional:
                        txt = "Profissional";
                        break;

                    case XDProgLine.Startup:
                        txt = "StartUp";
                        break;

                    case XDProgLine.EasyInvoice:
                        txt = "Factura Easy";
                        break;

                    case XDProgLine.UnlimitedServices:
                        txt = "Unlimited Serviços";
                        break;

                    case XDProgLine.UnlimitedServicesPlus:
                        txt = "Unlimited Serviços PLUS";
                        break;

                    case XDProgLine.UnlimitedProfessional:
                        txt = "Unlimited Profissional";
                        break;

                    case XDProgLine.UnlimitedProfessionalPOS:
                        txt = "Unlimited Profissional + POS Profissional";
                        break;

                    case XDProgLine.SpecialVersionActive:
                        txt = "Unlimited Profissional - Parceiro Distribuidores XD Activo";
                        break;

                    case XDProgLine.SpecialVersionNotActive:
                        txt = "Unlimited - Parceiro Distribuidores XD não activo";
                        break;

                    case XDProgLine.SpecialVersionNonProfitOrg:
                        txt = "Unlimited - Associação sem fins lucrativos";
                        break;

                    case XDProgLine.UnlimitedServicesPremium:
                        txt = "Unlimited Serviços Premium";
                        break;

                    case XDProgLine.BackOffice:
                        txt = "Back Office";
                        break;

                    case XDProgLine.AutoEasy:
                        txt = "Auto Easy";
                        break;

                    case XDProgLine.AutoProfessional:
                        txt = "Auto Professional";
                        break;

                    case XDProgLine.SAT:
                        txt = "SAT";
                        break;

                    case XDProgLine.Premium:
                        txt = "Premium";
                        break;

                    case XDProgLine.InvoicePlusStock:
                        txt = "Invoice Plus Stock";
                        break;

                    case XDProgLine.AutoPremium:
                        txt = "Auto Premium";
                        break;

                    case XDProgLine.XDRetailUnlimited:
                        txt = "XD Retail Unlimited";
                        break;

                    case XDProgLine.XDWebAPI:
                        txt = "XD Web API";
                        break;

                    // Kept separate from the default branch below: NoneValid gives "Não Valid"
                    // while unknown values give "Not Valid". Code that compares the result must
                    // handle both strings.
                    case XDProgLine.NoneValid:
                        txt = "Não Valid";
                        break;

                    default:
                        txt = "Not Valid";
                        break;
                }

                return txt;
            }
        }

        /// <summary>
        /// Represents license file content
        /// </summary>
        public string LicenseFileContent { get; set; }

        /// <summary>
        /// Null until assigned. It holds other LicenceData instances, so licences can form a tree.
        /// This class does not keep it in step with IsParentLicense or ParentLicenseNumber; callers
        /// set each of them.
        /// </summary>
        public List<LicenceData> ChildLicensesHolder { get; set; }
        /// <summary>
        /// Stored as given and not derived from ChildLicensesHolder.
        /// </summary>
        public bool IsParentLicense { get; set; }

        /// <summary>
        /// Static, so one table serves every instance. It starts empty and is filled by the first
        /// read of ISO31661Alpha2. Static field initializers run before the class is first used, so
        /// the field is never null when that getter runs.
        /// </summary>
        private static Dictionary<string, string> _iSO31661Alpha2 = new Dictionary<string, string>();
    }
}
