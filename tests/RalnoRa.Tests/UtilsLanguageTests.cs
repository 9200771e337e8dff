/*
 * Points Constant.PathConfig at a temporary folder holding a language.cfg, which maps the ini
 * codes EN and PT to .lng phrase files. The tests then load a language and check what
 * Language.Translate returns. The constructor saves the previous path and language and clears
 * LanguageSetup.CurrentPackage. Dispose restores both, clears the package again and reloads the
 * previous language, so later tests get the usual phrases. The last two tests check country-code
 * mapping and decimal parsing, which do not use these files.
 */
using System;
using System.IO;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// Sharing an xUnit collection keeps these tests from running in parallel with others that
    /// touch the same static language state.
    /// </summary>
    [Collection("UtilsLanguage")]
    public class UtilsLanguageTests : IDisposable
    {
        private readonly string _dir;
        private readonly string _previousPath;
        private readonly string _previousLang;

        public UtilsLanguageTests()
        {
            // Ends with a separator because the file paths below are built by plain string
            // concatenation.
            _dir = Path.Combine(Path.GetTempPath(), "lng-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(_dir);
            _previousPath = Constant.PathConfig;
            _previousLang = IniFile.Lang;
            Constant.PathConfig = _dir;
            File.WriteAllText(_dir + "language.cfg",
                "{ \"AvailableLanguages\": [ { \"IniFileLanguageCode\": \"EN\", \"LanguageFile\": \"xd.en.lng\" }," +
                " { \"IniFileLanguageCode\": \"PT\", \"LanguageFile\": \"xd.pt.lng\" } ] }");
            // The EN file has only phrase 100, which the custom-phrase test relies on.
            File.WriteAllText(_dir + "xd.en.lng", "<languages><phrase id=\"100\">Save</phrase></languages>");
            File.WriteAllText(_dir + "xd.pt.lng",
                "<languages><phrase id=\"100\">Gravar</phrase><phrase id=\"101\">Mesa {0} de {1}</phrase>" +
                "<phrase id=\"102\">[SHORTCOMPANYNAME] Lda.</phrase></languages>");
            // Cleared so no package loaded earlier is reused instead of the files written here.
            LanguageSetup.CurrentPackage = null;
        }

        public void Dispose()
        {
            Constant.PathConfig = _previousPath;
            IniFile.Lang = _previousLang;
            LanguageSetup.CurrentPackage = null;
            // Reloads the previous language so tests that run later do not see these phrases.
            Language.Load(IniFile.Lang);
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void TranslatesIdsFromTheFileOfTheIniLanguage()
        {
            IniFile.Lang = "PT";
            Language.Load("PT");

            Assert.Equal("Gravar", Language.Translate(100));
            // Extra arguments fill the {0} and {1} placeholders in order.
            Assert.Equal("Mesa 3 de 10", Language.Translate(101, "3", "10"));
            // The [SHORTCOMPANYNAME] token is replaced when the phrase is translated.
            Assert.Equal("RENRELOR Lda.", Language.Translate(102));
            // An id with no phrase comes back as the id followed by :TRANSLATE, not as an
            // exception.
            Assert.Equal("4242:TRANSLATE", Language.Translate(4242));
            // A numeric string is looked up as that id, while a non-numeric key falls back to the
            // same :TRANSLATE form.
            Assert.Equal("Gravar", Language.Translate("100"));
            Assert.Equal("RoundValue:TRANSLATE", Language.Translate("RoundValue"));
        }

        [Fact]
        public void CustomPhrasesOverrideAndExtendTheLanguageFile()
        {
            // xdCustom.lng in the same folder is read by Load: its 100 replaces the EN phrase and
            // its 200 adds a new one.
            File.WriteAllText(_dir + "xdCustom.lng",
                "<languages><phrase id=\"100\">Guardar</phrase><phrase id=\"200\">Novo</phrase></languages>");
            IniFile.Lang = "EN";
            Language.Load("EN");

            Assert.Equal("Guardar", Language.Translate(100));
            Assert.Equal("Novo", Language.Translate(200));
            // 101 exists only in the PT file, so it is missing under EN.
            Assert.Equal("101:TRANSLATE", Language.Translate(101));
        }

        [Fact]
        public void CountryCodesMapToIsoAlpha2()
        {
            // Dialling prefixes map to alpha-2 codes, and an unknown prefix gives null.
            Assert.Equal("PT", Localization.GetCountryCode(351));
            Assert.Equal("AO", Localization.GetCountryCode(244));
            Assert.Null(Localization.GetCountryCode(99999));
            Assert.Equal("PT", Localization.ConvertToISOAplha2("PRT"));
            // Alpha-3 codes convert to alpha-2, with surrounding spaces trimmed and lower case
            // accepted.
            Assert.Equal("ES", Localization.ConvertToISOAplha2(" es "));
            Assert.True(Localization.GetISO31661Alpha2().ContainsKey("PT"));
        }

        [Fact]
        public void StringToDecimalReadsBothSeparatorsAndRejectsText()
        {
            // Either separator convention is accepted, so 1.234,5 and 1,234.5 both read as 1234.5.
            Assert.Equal(1234.5m, StringUtils.StringToDecimal("1.234,5"));
            Assert.Equal(1234.5m, StringUtils.StringToDecimal("1,234.5"));
            // DBNull reads as zero, while text throws FormatException unless the IgnoreErrors
            // variant is used, which returns zero.
            Assert.Equal(0m, StringUtils.StringToDecimal(DBNull.Value));
            Assert.Throws<FormatException>(() => StringUtils.StringToDecimal("abc"));
            Assert.Equal(0m, StringUtils.StringToDecimalIgnoreErrors("abc"));
            // Formats with three decimals and keeps only the digits: 2017.35 becomes 2017.350,
            // giving 2017350.
            Assert.Equal(2017350, StringUtils.DecimalToFullInteger(2017.35m, "N3"));
        }
    }
}
