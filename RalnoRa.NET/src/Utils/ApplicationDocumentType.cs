using System.Collections.Generic;
using RalnoRa.Entities;

namespace RalnoRa.Utils
{
    /// <summary>
    /// A document kind the application defines (GlobalVars.GlobalListDocumentTypes2) with the
    /// natures its configured document types use.
    /// </summary>
    public class ApplicationDocumentType
    {
        public EDocumentType Id { get; set; }

        public List<DocumentNature> DocumentNatures { get; set; } = new List<DocumentNature>();
    }
}
