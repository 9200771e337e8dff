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
    }
}
