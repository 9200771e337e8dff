namespace RalnoRa.Utils.Localization
{
    /// <summary>
    /// Static entry point for phrase translation. It keeps one Languages table, built on first use
    /// for IniFile.Lang, and forwards every lookup to it.
    /// </summary>
    public static class Language
    {
        private static readonly object _lock = new object();
        private static Languages _current;

        /// <summary>
        /// The loaded table; created for IniFile.Lang when nothing was loaded yet.
        /// </summary>
        public static Languages Current
        {
            get
            {
                if (_current == null)
                {
                    lock (_lock)
                    {
                        if (_current == null)
                        {
                            _current = new Languages(IniFile.Lang ?? string.Empty);
                        }
                    }
                }
                return _current;
            }
        }

        /// <summary>
        /// Loads the phrase table for a language code as written in xd.ini (PT, EN, BR, ES, FR,
        /// AO, MZ, DO...), replacing the one in use. The language file is still chosen by
        /// IniFile.Lang inside Languages.
        /// </summary>
        public static void Load(string languageCode)
        {
            lock (_lock)
            {
                _current = new Languages(languageCode ?? string.Empty);
            }
        }

        public static string Translate(int phraseId)
        {
            return Current.Translate(phraseId);
        }

        public static string Translate(int phraseId, params string[] args)
        {
            return Current.Translate(phraseId, args ?? new string[0]);
        }

        /// <summary>
        /// A key that is a number is looked up as a phrase id. Other keys have no entry in the
        /// phrase files and give the same fallback as an unknown id: "&lt;key&gt;:TRANSLATE".
        /// </summary>
        public static string Translate(string key)
        {
            if (key == null)
            {
                return null;
            }

            int phraseId;
            if (int.TryParse(key.Trim(), out phraseId))
            {
                return Translate(phraseId);
            }

            return key + ":TRANSLATE";
        }

        /// <summary>
        /// The Portuguese name of a program function (the name commands and shortcuts are stored
        /// under). A name written with its phrase id ("Function.1234" or "1234") is given as that
        /// id, so TranslateFunction can translate it; any other name already is the Portuguese one.
        /// </summary>
        public static string PTFunction(string functionName)
        {
            if (string.IsNullOrWhiteSpace(functionName))
            {
                return string.Empty;
            }

            string name = functionName.Trim();
            int dot = name.LastIndexOf('.');
            string tail = dot >= 0 ? name.Substring(dot + 1) : name;
            int phraseId;
            return int.TryParse(tail, out phraseId) ? phraseId.ToString() : name;
        }

        /// <summary>
        /// The caption of a function in the current language: a phrase id is translated, a
        /// Portuguese name has no phrase of its own and is shown as it is.
        /// </summary>
        public static string TranslateFunction(string ptFunction)
        {
            if (string.IsNullOrEmpty(ptFunction))
            {
                return string.Empty;
            }

            int phraseId;
            return int.TryParse(ptFunction, out phraseId) ? Translate(phraseId) : ptFunction;
        }
    }
}
