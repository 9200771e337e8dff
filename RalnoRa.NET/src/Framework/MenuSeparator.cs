/*
 * Separator entry whose only data is the inherited Id.
 */
namespace RalnoRa.Framework
{
    public class MenuSeparator : MenuItem
    {
        public MenuSeparator() : base()
        {

        }
    }
}
