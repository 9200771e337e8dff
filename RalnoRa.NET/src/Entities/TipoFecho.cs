namespace RalnoRa.Entities
{
    /// <summary>
    /// Which day close a figure belongs to: the whole company's, one employee's (the filter
    /// parameter is a user id) or one terminal's (the filter parameter is a terminal id).
    /// </summary>
    public enum TipoFecho
    {
        CDIA = 0,
        CDIAEMPR = 1,
        CDIATERMINAL = 2
    }
}
