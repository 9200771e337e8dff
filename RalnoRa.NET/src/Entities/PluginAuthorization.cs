/*
 * Plain holder for a plugin's hash, signature and username strings.
 */
namespace RalnoRa.Entities
{
    public class PluginAuthorization
    {
        public string Hash { get; set; }
        public string Signature { get; set; }
        public string Username { get; set; }
    }
}
