/*
 * Holds one keyboard shortcut: a command name, the keys, parameters and an optional password, each
 * starting as an empty string rather than null. CommandCaption gives the translated function name
 * for the command, and PasswordLabel gives a fixed mask in place of the password.
 */
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.Entities
{
    public class KeyboardShortcutBE
    {
        #region Display Properties

        public string CommandCaption
        {
            get
            {
                // A null or empty command name returns "" without calling the translation
                // functions; this covers the property being set to null after construction.
                if (string.IsNullOrEmpty(_commandName))
                    return "";

                return Language.TranslateFunction(Language.PTFunction(_commandName));
            }
        }
        #endregion

        #region Model Properties
        private string _commandName = "";
        public string CommandName
        {
            get { return _commandName; }
            set { _commandName = value; }
        }

        private string _keys = "";
        public string Keys
        {
            get { return _keys; }
            set { _keys = value; }
        }

        private string _parameters = "";
        public string Parameters
        {
            get { return _parameters; }
            set { _parameters = value; }
        }

        private string _password = "";
        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }

        public string PasswordLabel
        {
            get
            {
                // The mask is always five asterisks, whatever the password's length, so the label
                // reveals only whether a password exists.
                if (!string.IsNullOrEmpty(_password))
                    return "*****";
                return "";
            }
        }
        #endregion
    }
}
