using System;

namespace RalnoRa.Utils
{
    /// <summary>
    /// Flags. IgnoreNotBrowsable is 0, so HasFlag(IgnoreNotBrowsable) is always true. Bits combine,
    /// for example InLists | InQuicksearches = 1 + 2 = 3.
    /// </summary>
    [FlagsAttribute]
    public enum BrowsableFlagTypes
    {
        IgnoreNotBrowsable = 0,
        InLists = 1,
        InQuicksearches = 2,
        InReports = 4,
        InEditViews = 8,
        ReadOnly = 16,
        /// <summary>
        /// Apesar de ter a
        /// propriedade Browsable = True, não é mostrado na Listview
        /// SO Tem efeito se a bit Browsable estiver activa.
        /// Para usar: em combinação com 1-InLists e 2-InQuicksearches
        /// </summary>
        IgnoreInList = 32,
        /// <summary>
        ///  Pode tem os mesmos efeitos que a bit 128 "DefaultNotVisible"
        /// Mas não aplica isso na Get do Quicksearach
        /// Para usar: em combinação com 128-DefaultNotVisible
        /// </summary>
        InQuicksearchesNotDefault = 64,
        /// <summary>
        /// Ignora a Get Default do Quicksearch
        /// Para usar: 4182 (que inclui a 64)
        /// </summary>
        DefaultNotVisible = 128,
        /// <summary>
        /// Ignora a Get Default do Objecto
        /// Para usar: em combinação com 2-InQuicksearches
        /// </summary>
        DefaultNotVisibleInObject = 256,
    }
}
