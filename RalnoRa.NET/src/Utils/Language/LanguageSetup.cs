/*
 * Loads the list of selectable languages from a JSON file, language.cfg under Constant.PathConfig,
 * into a static LanguagePackage, and can write a sample of that file. LoadPackage reads the file
 * and deserializes it with Json.NET into CurrentPackage, which is shared across the application.
 * SampleLanguageGenerator serializes a fixed set of LanguageDescriptor entries to the same path,
 * in the shape LoadPackage expects. Each descriptor pairs display text and a flag image with the
 * codes and language file for one choice.
 */
namespace RalnoRa.Utils.Localization
{
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// One selectable language as stored in the JSON file; Json.NET maps each public property by
    /// its name.
    /// </summary>
    public class LanguageDescriptor
    {
        public string UniqueDisplayName { get; set; }
        public string FlagFilename { get; set; }
        public string InitialSelectionText { get;  set; }
        public string IniFileLanguageCode { get;  set; }
        public string CultureInfoName { get;  set; }
        public int CountryCode { get; set; }

        /// <summary>
        /// Several descriptors may share one file; the sample gives pt-PT, pt-AO and pt-MZ the same
        /// one.
        /// </summary>
        public string LanguageFile { get; set; }
    }

    public class LanguagePackage
    {
        /// <summary>
        /// Null when the file has no AvailableLanguages key, since Json.NET leaves missing
        /// properties at their default.
        /// </summary>
        public List<LanguageDescriptor> AvailableLanguages { get; set; }
    }

    public static class LanguageSetup
    {
        /// <summary>
        /// Joined to Constant.PathConfig by plain concatenation, with no separator added between
        /// them.
        /// </summary>
        private static string _languageSettingsFile = "language.cfg";

        /// <summary>
        /// Stays null until a load succeeds. A missing or unreadable file leaves the previous value
        /// in place.
        /// </summary>
        public static LanguagePackage CurrentPackage { get; set; } 

        public static void LoadPackage()
        {
            try
            {
                if (!File.Exists(Constant.PathConfig + _languageSettingsFile))
                {
                    // A missing file is not an error: the method returns silently and
                    // CurrentPackage is left unchanged.
                    return;
                }

                // A file holding the JSON literal null deserializes to null, which replaces any
                // earlier package.
                CurrentPackage = JsonConvert.DeserializeObject<LanguagePackage>(File.ReadAllText(Constant.PathConfig + _languageSettingsFile));
            }
            catch (Exception ex)
            {
                // Read and parse errors are logged and not rethrown, so callers must check
                // CurrentPackage for null.
                Log.Write(ex);
            }
        }
    }

    internal class SampleLanguageGenerator
    {
        /// <summary>
        /// Private constructor: creating an instance is what builds the list and writes the file.
        /// </summary>
        private SampleLanguageGenerator()
        {
            List<LanguageDescriptor> list = new List<LanguageDescriptor>
            {
                new LanguageDescriptor
                {
                    UniqueDisplayName = "Português (pt-PT)",
                    FlagFilename = "portugal_flag.png",
                    InitialSelectionText = "Selecione Idioma",
                    IniFileLanguageCode = "PT",
                    CultureInfoName = "pt-PT",
                    LanguageFile = "xd.pt.lng",
                    CountryCode = 351

                },
                new LanguageDescriptor
                {
                    UniqueDisplayName = "English (en-EN)",
                    FlagFilename = "english_flag.png",
                    InitialSelectionText = "Select Language",
                    IniFileLanguageCode = "EN",
                    CultureInfoName = "en-GB",
                    LanguageFile = "xd.en.lng",
                    CountryCode = 44
                },
                new LanguageDescriptor
                {
                    UniqueDisplayName = "Português Brasileiro (pt-BR)",
                    FlagFilename = "brasil_flag.png",
                    InitialSelectionText = "Selecione Idioma",
                    IniFileLanguageCode = "BR",
                    CultureInfoName = "pt-BR",
                    LanguageFile = "xd.br.lng",
                    CountryCode = 55
                },
                new LanguageDescriptor
                {
                    UniqueDisplayName = "Español (es-ES)",
                    FlagFilename = "spain_flag.png",
                    InitialSelectionText = "Seleccionar el Idioma",
                    IniFileLanguageCode = "ES",
                    CultureInfoName = "es-ES",
                    LanguageFile = "xd.es.lng",
                    CountryCode = 34
                },
                new LanguageDescriptor
                {
                    UniqueDisplayName = "Português Angola (pt-AO)",
                    FlagFilename = "angola_flag.png",
                    InitialSelectionText = "Selecione Idioma",
                    IniFileLanguageCode = "AO",
                    CultureInfoName = "pt-AO",
                    LanguageFile = "xd.pt.lng",
                    CountryCode = 244
                },
                new LanguageDescriptor
                {
                    UniqueDisplayName = "Português Moçambique (pt-MZ)",
                    FlagFilename = "mozambique_flag.png",
                    InitialSelectionText = "Selecione Idioma",
                    IniFileLanguageCode = "MZ",
                    CultureInfoName = "pt-MZ",
                    LanguageFile = "xd.pt.lng",
                    CountryCode = 258
                },
                new LanguageDescriptor
                {
                    UniqueDisplayName = "Français (fr-FR)",
                    FlagFilename = "france_flag.png",
                    InitialSelectionText = "Choisir la langue",
                    IniFileLanguageCode = "FR",
                    CultureInfoName = "fr-FR",
                    LanguageFile = "xd.fr.lng",
                    CountryCode = 33
                },
                new LanguageDescriptor
                {
                    UniqueDisplayName = "Español R. Dominicana (es-DO)",
                    FlagFilename = "dominican_republic_flag.png",
                    InitialSelectionText = "Seleccionar el Idioma",
                    IniFileLanguageCode = "DO",
                    CultureInfoName = "es-DO",
                    LanguageFile = "xd.es.lng",
                    CountryCode = 1
                }
            };

            // The package wraps the eight entries in the same shape LoadPackage deserializes.
            LanguagePackage package = new LanguagePackage
            {
                AvailableLanguages = list
            };

            // Indented Json.NET output keeps property names as written, matching what LoadPackage
            // reads back.
            string languageFileJson = JsonConvert.SerializeObject(package, Formatting.Indented);
            // WriteAllText replaces any existing language.cfg at that path.
            File.WriteAllText(Constant.PathConfig + "language.cfg", languageFileJson);
        }
    }
}
