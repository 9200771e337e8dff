namespace RalnoRa.License
{
    /// <summary>
    /// This numbering is separate from XDProducts: XDPos is 1 here but 2 there. A cast between the
    /// two enums gives a different member.
    /// </summary>
    public enum XDProg
    {
        NoneValid = 0,
        XDPos = 1,
        XDRest = 2,
        XDDisco = 3,
        XDGC = 4,
        XDSpa = 5,
        XDRetail = 6,
        XDWebAPI = 7,

        // Names other callers use for the programs above.
        POS = XDPos,
        Pos = XDPos,
        XDPOS = XDPos,
        REST = XDRest,
        RESTAURANT = XDRest,
        DISCO = XDDisco,
        Disco = XDDisco,
        GC = XDGC,
        SPA = XDSpa,
        xdSpa = XDSpa,
        Retail = XDRetail,

        // Other programs callers compare against. No licence product maps to them, and their
        // numbers are apart from the licence's own so they can never be read from one.
        GC_REST = 101,
        Backup = 102,
        Banana = 103,
        Edv = 104,
        Fogo = 105,
        Matriz = 106,
        PC = 107,
        PKSched = 108,
        RalnoRa_PharmacyDev = 109,
        StockControl = 110,
        XDCon = 111,
        XDStoreMOperations = 112,
    }
}
