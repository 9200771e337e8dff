using RalnoRa.Extendable_Interfaces;

namespace RalnoRa.Utils
{
    /// <summary>
    /// The brand the program runs under. The start sets it from the IBranding plug-in it finds;
    /// while it is null, texts use the built-in company names (see Languages).
    /// </summary>
    public static class Branding
    {
        public static IBranding CurrentBrand { get; set; }
    }
}
