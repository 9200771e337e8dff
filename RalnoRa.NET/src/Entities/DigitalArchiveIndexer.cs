/*
 * Pairs a Key with a FriendlyName for display, and both are plain settable strings.
 */
namespace RalnoRa.Entities
{
    public class DigitalArchiveIndexer
    {
        public string Key { get; set; }
        public string FriendlyName { get; set; }
    }
}
