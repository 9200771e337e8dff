/*
 * Stores a terminal's keyboard shortcuts, keyed by string, as a config object that round-trips
 * through JSON with Newtonsoft.Json. Id is the fixed "KeyboardShortcut" and SecondaryId is the
 * current terminal number from IniFile. Deserialize copies only the shortcut dictionary across
 * from the parsed object.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.Entities
{
    public class TerminalKeyboardShortcut : IConfig
    {
        private Dictionary<string, KeyboardShortcutBE> _keyboardShortcuts;

        public Dictionary<string, KeyboardShortcutBE> KeyboardShortcuts
        {
            get { return _keyboardShortcuts; }
            set { _keyboardShortcuts = value; }
        }

        #region IConfig Members

        public string Serialize()
        {
            if (this == null)
                return "";
            // Json.NET also writes the get-only Id and SecondaryId; deserializing skips them
            // because they have no setters.
            return JsonConvert.SerializeObject(this);
        }

        public bool Deserialize(string objectString)
        {
            TerminalKeyboardShortcut deserializedObject;
            try
            {
                // Malformed JSON is caught and yields false, leaving the current shortcuts
                // untouched.
                deserializedObject = JsonConvert.DeserializeObject<TerminalKeyboardShortcut>(objectString);
            }
            catch (Exception)
            {
                return false;
            }
            // The input "null" parses to a null object and also returns false; otherwise the
            // parsed dictionary reference replaces the current one, even when the parsed
            // dictionary is null.
            if (deserializedObject != null)
            {
                KeyboardShortcuts = deserializedObject.KeyboardShortcuts;
                return true;
            }

            return false;
        }

        public string Id
        {
            get { return "KeyboardShortcut"; }
        }

        public string SecondaryId
        {
            get { return IniFile.Terminal.ToString(); }
        }

        #endregion
    }
}
