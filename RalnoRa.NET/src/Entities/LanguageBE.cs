/*
 * Holds a language's id, description and icon path as plain settable properties, left at their
 * defaults by the empty constructor.
 */
namespace RalnoRa.Entities
{
    public class LanguageBE
    {
        private int _id;
        private string _description;
        private string _iconPath;

        public LanguageBE()
        {
        }

        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public string IconPath
        {
            get { return _iconPath; }
            set { _iconPath = value; }
        }
    }
}
