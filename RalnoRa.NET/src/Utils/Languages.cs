/*
 * Loads numbered phrases from an XML language file into a hashtable keyed by integer id, and
 * returns them with brand placeholders and line-break markers filled in. Every constructor sets
 * the language code and then calls Init. Init takes the brand values, loads the language package
 * if needed, picks the language file and fills the table through PopulateHashTableV2. An optional
 * custom file in the same config folder is read after the main file, so its phrases win. Translate
 * reads only the table, SetTranslationHashTable edits existing entries, and MergeFilesLanguages
 * writes custom phrases back into the main file when a debugger is attached.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using RalnoRa.Entities;
using RalnoRa.License;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.Utils
{
    public class Languages
    {
        /// <summary>
        /// Language code. It decides the Mesa/Cadeira rewrite in the loaders, the element name the
        /// older loader reads and the value of CurrentLanguage. The file that Init loads is picked
        /// from IniFile.Lang, not from this field.
        /// </summary>
        private LANG_TYPE lang;
        /// <summary>
        /// Maps phrase id (int) to text. Every Init call recreates it empty, so an instance never
        /// keeps phrases from an earlier load.
        /// </summary>
        private Hashtable translationTable;
        /// <summary>
        /// When true, Translate appends the phrase id in brackets on a new line after the text,
        /// e.g. id 42 gives the text followed by "\n[42]".
        /// </summary>
        private bool _isTranslationEnable = false;


        /// <summary>
        /// Defaults for the five bracketed placeholders replaced in Translate. Init overwrites all
        /// five when Branding.CurrentBrand is set.
        /// </summary>
        private string fullLegalName = "RalnoRa Lda.";
        private string shortCompanyName = "RENRELOR";
        private string productPrefix = "RENRELOR";
        private string defaultPassword = "xd";
        private string ordersProductName = "RENRELOR Orders";

        public Languages(LANG_TYPE lang)
        {
            this.lang = lang;
            this.Init();
        }


        /// <summary>
        /// Maps a country or language code to LANG_TYPE after trimming and upper-casing, so " pt "
        /// and "Pt" both give pt. AO, MZ and PT all give pt, and any unknown code falls back to en.
        /// A null code throws at Trim.
        /// </summary>
        public Languages(string langString)
        {
            // Side effect on shared state: when the loaded package lists a language with exactly
            // this ini code (case-sensitive, untrimmed), its file becomes Constant.LangFile, which
            // the older loader and MergeFilesLanguages read.
            if (LanguageSetup.CurrentPackage != null)
            {
                var description =
                    LanguageSetup.CurrentPackage.AvailableLanguages.FirstOrDefault(lang => lang.IniFileLanguageCode == langString);

                if (description != null)
                {
                    Constant.LangFile = description.LanguageFile;
                }
            }

            switch (langString.Trim().ToUpper())
            {
                case "EN":
                    lang = LANG_TYPE.en;
                    break;
                case "BR":
                    lang = LANG_TYPE.br;
                    break;
                case "AO":
                case "MZ":
                case "PT":
                    lang = LANG_TYPE.pt;
                    break;
                case "RU":
                    lang = LANG_TYPE.ru;
                    break;
                case "ES":
                    lang = LANG_TYPE.es;
                    break;
                case "IT":
                    lang = LANG_TYPE.it;
                    break;
                case "FR":
                    lang = LANG_TYPE.fr;
                    break;
                default:
                    lang = LANG_TYPE.en;
                    break;
            }
            this.Init();
        }

        public Languages()
        {
            this.lang = LANG_TYPE.en;
            this.Init();
        }

        public enum LANG_TYPE
        {
            en,
            pt,
            br,
            es,
            ru,
            it,
            fr
        }

        /// <summary>
        /// Returns the live table rather than a copy, so changes made through it affect later
        /// Translate calls.
        /// </summary>
        public Hashtable CurrentLangTable
        {
            get { return this.translationTable; }
        }

        /// <summary>
        /// Gives the enum member name, e.g. "pt" for an "MZ" code, not the code passed to the
        /// constructor.
        /// </summary>
        public string CurrentLanguage
        {
            get { return this.lang.ToString(); }
        }

        /// <summary>
        /// Must run after lang is set, because the loaders read it while filling the table.
        /// </summary>
        private void Init()
        {
            if (Branding.CurrentBrand != null)
            {
                this.fullLegalName = Branding.CurrentBrand.FullLegalCompanyName;
                this.shortCompanyName = Branding.CurrentBrand.ShortCompanyName;
                this.productPrefix = Branding.CurrentBrand.ProductPrefix;
                this.defaultPassword = Branding.CurrentBrand.DefaultPassword;
                this.ordersProductName = Branding.CurrentBrand.OrdersProductName;
            }


            this.translationTable = new Hashtable();

            // LoadPackage is called only when no package is loaded yet. If it still leaves none,
            // item is null, the null file name makes Path.Combine throw inside
            // PopulateHashTableV2, and the table stays empty, so every Translate returns the
            // id:TRANSLATE text.
            if (LanguageSetup.CurrentPackage == null)
            {
                LanguageSetup.LoadPackage();
            }

            // Picks the package entry whose ini code equals IniFile.Lang, else the first entry in
            // AvailableLanguages. An empty list makes the index throw here, outside any catch.
            var item = LanguageSetup.CurrentPackage?.AvailableLanguages.FirstOrDefault(x => x.IniFileLanguageCode == IniFile.Lang) ?? LanguageSetup.CurrentPackage?.AvailableLanguages[0];

            this.PopulateHashTableV2(item?.LanguageFile);
        }

        /// <summary>
        /// Only replaces text for ids already loaded. An unknown id is ignored rather than added.
        /// </summary>
        public void SetTranslationHashTable(int id, string translation)
        {
            if (this.translationTable.ContainsKey(id))
            {
                this.translationTable[id] = translation;
            }
        }

        /// <summary>
        /// Older loader. It reads the Constant.LangFile path and selects the child element named
        /// after lang under each phrase, so one file holds all languages, and it moves to the
        /// parent phrase to read its id. Its custom file can only override ids already present, and
        /// that text keeps literal \n sequences.
        /// </summary>
        private void PopulateHashTable()
        {
            int xx;
            string value = string.Empty;
            try
            {
                using (StreamReader file_stream = new StreamReader(Constant.PathConfig + Constant.LangFile, Encoding.UTF8))
                {
                    XPathDocument oXpathDocument = new XPathDocument(file_stream);
                    XPathNodeIterator oXpathIterator1 = oXpathDocument.CreateNavigator().Select("//languages/phrase/" + this.lang.ToString());
                    bool isMesa = false;
                    if ((this.lang == LANG_TYPE.pt || this.lang == LANG_TYPE.br) &&
                        XDLicence.XDProgram == XDProg.Matriz)
                    {
                        isMesa = true;
                    }
                    while (oXpathIterator1.MoveNext())
                    {
                        if (isMesa)
                        {
                            value = oXpathIterator1.Current.Value.Replace(" Mesa", " Cadeira").Replace(" mesa ", " cadeira").Replace("Mesa ", "Cadeira ").Replace(" Mesas", " Cadeiras").Replace(" mesas ", " cadeiras ");
                            if (value.ToUpper() == "MESA")
                            {
                                value = "Cadeira";
                            }
                        }
                        else
                        {
                            value = oXpathIterator1.Current.Value;
                        }
                        value = value.Replace("\\n", "\n").Replace("\\t", "\t");
                        oXpathIterator1.Current.MoveToParent();
                        xx = Convert.ToInt32(oXpathIterator1.Current.GetAttribute("id", ""));
                        // Hashtable.Add throws on a repeated id. The catch then logs it and stops
                        // loading, which skips the remaining phrases and the custom file.
                        this.translationTable.Add(xx, value);
                    }
                }

                string old_Slang_File = "xdCustom.lng";

                if (File.Exists(Constant.PathConfig + old_Slang_File))
                {
                    using (StreamReader file_stream = new StreamReader(Constant.PathConfig + old_Slang_File, Encoding.UTF8))
                    {
                        XPathDocument oXpathDocument = new XPathDocument(file_stream);
                        XPathNodeIterator oXpathIterator1 = oXpathDocument.CreateNavigator().Select("//languages/phrase/" + this.lang.ToString());
                        while (oXpathIterator1.MoveNext())
                        {
                            value = oXpathIterator1.Current.Value;
                            oXpathIterator1.Current.MoveToParent();
                            xx = Convert.ToInt32(oXpathIterator1.Current.GetAttribute("id", ""));
                            if (this.translationTable.ContainsKey(xx))
                            {
                                this.translationTable[xx] = value;
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Log.Write(ex.Message);
            }
        }

        /// <summary>
        /// Loader used by Init. It takes the file name relative to Constant.PathConfig, selects
        /// every phrase element in the document regardless of language, and reads the id attribute
        /// from the phrase itself, so each file holds a single language.
        /// </summary>
        private void PopulateHashTableV2(string languageFile)
        {
            int xx;
            string value = string.Empty;
            try
            {
                using (StreamReader file_stream = new StreamReader(Path.Combine(Constant.PathConfig, languageFile), Encoding.UTF8))
                {
                    XPathDocument oXpathDocument = new XPathDocument(file_stream);
                    XPathNodeIterator oXpathIterator1 = oXpathDocument.CreateNavigator().Select("//phrase");
                    // Only for pt or br when XDLicence.XDProgram is Matriz, the word Mesa and its
                    // variants are rewritten as Cadeira. A text that is only that word, in any
                    // letter case, becomes exactly "Cadeira".
                    bool isMesa = false;
                    if ((this.lang == LANG_TYPE.pt || this.lang == LANG_TYPE.br) &&
                        XDLicence.XDProgram == XDProg.Matriz)
                    {
                        isMesa = true;
                    }
                    while (oXpathIterator1.MoveNext())
                    {
                        if (isMesa)
                        {
                            // The replaces run in order, so " Mesas" is already turned into "
                            // Cadeiras" by the first replace of " Mesa" before the later plural
                            // replaces are reached.
                            value = oXpathIterator1.Current.Value.Replace(" Mesa", " Cadeira").Replace(" mesa ", " cadeira").Replace("Mesa ", "Cadeira ").Replace(" Mesas", " Cadeiras").Replace(" mesas ", " cadeiras ");
                            if (value.ToUpper() == "MESA")
                            {
                                value = "Cadeira";
                            }
                        }
                        else
                        {
                            value = oXpathIterator1.Current.Value;
                        }
                        // Turns the two-character sequences backslash-n and backslash-t stored in
                        // the XML into a real newline and tab.
                        value = value.Replace("\\n", "\n").Replace("\\t", "\t");
                        // A missing or non-numeric id attribute makes Convert.ToInt32 throw. Like
                        // a duplicate id in Add, this ends loading through the catch, keeping only
                        // the phrases read so far.
                        xx = Convert.ToInt32(oXpathIterator1.Current.GetAttribute("id", ""));
                        this.translationTable.Add(xx, value);
                    }
                }

                // Optional custom file. It is read after the main file, so its text replaces
                // entries with the same id, and ids absent from the main file are added.
                string old_Slang_File = "xdCustom.lng";

                if (File.Exists(Path.Combine(Constant.PathConfig, old_Slang_File)))
                {
                    using (StreamReader file_stream = new StreamReader(Constant.PathConfig + old_Slang_File, Encoding.UTF8))
                    {
                        XPathDocument oXpathDocument = new XPathDocument(file_stream);
                        XPathNodeIterator oXpathIterator1 = oXpathDocument.CreateNavigator().Select("//phrase");
                        while (oXpathIterator1.MoveNext())
                        {
                            value = oXpathIterator1.Current.Value;
                            value = value.Replace("\\n", "\n").Replace("\\t", "\t");
                            xx = Convert.ToInt32(oXpathIterator1.Current.GetAttribute("id", ""));
                            if (this.translationTable.ContainsKey(xx))
                            {
                                this.translationTable[xx] = value;
                            }
                            else
                            {
                                this.translationTable.Add(xx, value);
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Load errors are logged by message only. The instance stays usable with whatever
                // phrases were loaded before the error.
                Log.Write(ex.Message);
            }
        }

        /// <summary>
        /// Runs only with a debugger attached. It copies each phrase for the current language from
        /// the custom file into the phrase with the same id in Constant.LangFile, then saves that
        /// file over itself.
        /// </summary>
        public void MergeFilesLanguages()
        {
            if (System.Diagnostics.Debugger.IsAttached)
            {
                string old_Slang_File = "xdCustom.lng";

                if (File.Exists(Constant.PathConfig + old_Slang_File))
                {
                    int lineId = 0;

                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(Constant.PathConfig + Constant.LangFile);
                    XmlNodeList nodeList;

                    using (StreamReader file_stream = new StreamReader(Constant.PathConfig + old_Slang_File, Encoding.UTF8))
                    {
                        XPathDocument oXpathDocument = new XPathDocument(file_stream);
                        XPathNodeIterator oXpathIterator1 = oXpathDocument.CreateNavigator().Select("//languages/phrase/" + this.lang);
                        while (oXpathIterator1.MoveNext())
                        {
                            oXpathIterator1.Current.MoveToParent();
                            lineId = Convert.ToInt32(oXpathIterator1.Current.GetAttribute("id", ""));

                            oXpathIterator1.Current.MoveToChild(this.lang.ToString(), "");


                            // Finds the main-file phrase by id. A custom id absent from the main
                            // file is skipped.
                            nodeList = doc.SelectNodes("/languages/phrase[@id='" + lineId.ToString() + "']");

                            if (nodeList != null && nodeList.Count > 0)
                            {
                                // Writes by child position, so each main-file phrase must list its
                                // language children in the order en, pt, br, es, ru, it. fr has no
                                // case, so for fr nothing changes, but the file is still saved.
                                switch (this.lang.ToString())
                                {
                                    case "en":
                                        nodeList[0].ChildNodes[0].InnerText = oXpathIterator1.Current.Value;
                                        break;
                                    case "pt":
                                        nodeList[0].ChildNodes[1].InnerText = oXpathIterator1.Current.Value;
                                        break;
                                    case "br":
                                        nodeList[0].ChildNodes[2].InnerText = oXpathIterator1.Current.Value;
                                        break;
                                    case "es":
                                        nodeList[0].ChildNodes[3].InnerText = oXpathIterator1.Current.Value;
                                        break;
                                    case "ru":
                                        nodeList[0].ChildNodes[4].InnerText = oXpathIterator1.Current.Value;
                                        break;
                                    case "it":
                                        nodeList[0].ChildNodes[5].InnerText = oXpathIterator1.Current.Value;
                                        break;
                                }

                            }
                        }

                    }

                    doc.Save(Constant.PathConfig + Constant.LangFile);
                }
            }
        }
        /// <summary>
        /// Returns the phrase with the five brand placeholders and the &lt;&lt;BR&gt;&gt; and |BR|
        /// markers replaced. An unknown id gives the id followed by :TRANSLATE, e.g. 42 gives
        /// "42:TRANSLATE". A call with only an id binds to this overload rather than the params
        /// one.
        /// </summary>
        public string Translate(int PhraseId)
        {
            string value = PhraseId.ToString() + ":TRANSLATE";
            if (this.translationTable.ContainsKey(PhraseId))
            {
                value = this.translationTable[PhraseId].ToString()
                    .Replace("[FULLLEGALNAME]", this.fullLegalName)
                    .Replace("[SHORTCOMPANYNAME]", this.shortCompanyName)
                    .Replace("[PRODUCTPREFIX]", this.productPrefix)
                    .Replace("[DEFAULTPASSWORD]", this.defaultPassword)
                    .Replace("[ORDERSPRODUCTNAME]", this.ordersProductName)
                    .Replace("<<BR>>", "\n").Replace("|BR|", "\n");
                if (this._isTranslationEnable)
                    value += "\n[" + PhraseId.ToString() + "]";
            }
            return value;
        }
        /// <summary>
        /// Get Translated text from string ID and perform and string replacements for params, if any.
        /// </summary>
        /// <param name="PhraseId">Id number for text</param>
        /// <param name="args">Parameters that will be replaced in the text</param>
        /// <returns>Translated text to language indicated</returns>
        public string Translate(int PhraseId, params string[] args)
        {
            // With at least one argument, the text gets the same replacements as the other
            // overload and then string.Format, e.g. "{0} of {1}" with "3","5" gives "3 of 5". With
            // an empty args array only the line-break markers are replaced, and brand placeholders
            // stay as written.
            string value = PhraseId.ToString() + ":TRANSLATE";
            try
            {
                if (this.translationTable.ContainsKey(PhraseId))
                {
                    if (args.Length > 0)
                    {
                        string strValue = this.translationTable[PhraseId].ToString()
                        .Replace("[FULLLEGALNAME]", fullLegalName)
                        .Replace("[SHORTCOMPANYNAME]", shortCompanyName)
                        .Replace("[PRODUCTPREFIX]", productPrefix)
                        .Replace("[DEFAULTPASSWORD]", defaultPassword)
                        .Replace("[ORDERSPRODUCTNAME]", ordersProductName)
                        .Replace("<<BR>>", "\n").Replace("|BR|", "\n");



                        // string.Format throws FormatException when the text refers to an index
                        // beyond args, e.g. {1} with one argument, or has stray braces. The catch
                        // then returns the text with brand placeholders filled but the {n} markers
                        // left as written and no id suffix.
                        value = string.Format(strValue, args);
                    }
                    else
                    {
                        value = this.translationTable[PhraseId].ToString().Replace("<<BR>>", "\n").Replace("|BR|", "\n");
                    }

                    if (this._isTranslationEnable)
                        value += "\n[" + PhraseId.ToString() + "]";
                }
            }
            catch
            {
                Log.Write("Missing Arguments on PhraseId - " + PhraseId.ToString());
                value = this.translationTable[PhraseId].ToString()
                   .Replace("[FULLLEGALNAME]", fullLegalName)
                   .Replace("[SHORTCOMPANYNAME]", shortCompanyName)
                   .Replace("[PRODUCTPREFIX]", productPrefix)
                   .Replace("[DEFAULTPASSWORD]", defaultPassword)
                   .Replace("[ORDERSPRODUCTNAME]", ordersProductName)
                   .Replace("<<BR>>", "\n").Replace("|BR|", "\n");
            }
            return value;
        }
    }
}
