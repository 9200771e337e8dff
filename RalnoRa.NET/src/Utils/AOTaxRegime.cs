/*
 * Tax regimes with display names; values do not follow declaration order, since Simplified is 3
 * and General is 2.
 */
using System;

namespace RalnoRa.Utils {
    public enum AOTaxRegime {
        [EnumDisplayName("Regime de Exclusão")]
        NS = 0,
        /// <summary>
        /// Marked Obsolete, so any use compiles with a warning.
        /// </summary>
        [EnumDisplayName("Regime Transitório")]
        [Obsolete("O regime transitório apenas vigorou no primeiro ano após a introdução do IVA em Angola. Atualmente este regime já não existe.")]
        Transitory = 1,
        [EnumDisplayName("Regime Simplificado")]
        Simplified = 3,
        [EnumDisplayName("Regime Geral")]
        General = 2,
    }
}
