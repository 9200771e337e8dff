/*
 * Chart palette names numbered from zero, so Chameleon is the default value.
 */
namespace RalnoRa.Framework.Charts {
    public enum PaletteName {
        Chameleon = 0,
        DXCharts = 1,
        InAFog = 2,
        NatureColors = 3,
        NorthernLights = 4,
        Office = 5,
        PastelKit = 6,
        TerracottaPie = 7,
        TheTrees = 8,
    }
}
