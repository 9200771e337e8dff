namespace RalnoRa.Business
{
    /// <summary>
    /// The online channels that get a virtual terminal of their own (see VirtualTerminalBO).
    /// </summary>
    public enum EnumVirtualTerminalType
    {
        XDOrders = 1,
        XDPay = 2,
        Airmenu = 3
    }
}
