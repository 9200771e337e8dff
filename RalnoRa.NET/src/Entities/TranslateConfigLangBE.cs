namespace RalnoRa.Entities
{
    /// <summary>
    /// Which language the terminal translates to.
    /// </summary>
    public class TranslateConfigLangBE
    {
    }
}
