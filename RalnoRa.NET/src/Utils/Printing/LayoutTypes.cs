namespace RalnoRa.Utils.Printing
{
    /// <summary>
    /// What a layout produces: a printed report or document, the text of an SMS, or an e-mail
    /// body (plain or Html).
    /// </summary>
    public enum LayoutTypes
    {
        Report = 0,
        SMS = 1,
        Email = 2,
        Html = 3,
    }

    /// <summary>
    /// How a printed layout is laid out: a list of rows, one card per object, a .dok printer
    /// script, or a POS ticket.
    /// </summary>
    public enum LayoutProjectType
    {
        List = 0,
        Card = 1,
        Dok = 2,
        POS = 3,
    }
}
