/*
 * Values skip 2: Imported 0, Processed 1, Saved 3, WhitErrors 4; no type converter attribute is
 * applied here.
 */
using RalnoRa.Resources;

namespace RalnoRa.Utils
{
    public enum BulkDocumentGenerationSettingsStatus
    {
        [EnumDisplayName("Importado")]
        Imported = 0,
        [EnumDisplayName("Processado")]
        Processed = 1,
        [EnumDisplayName("Gravado")]
        Saved = 3,
        [EnumDisplayName("Com Erros")]
        WhitErrors = 4
    }
}
