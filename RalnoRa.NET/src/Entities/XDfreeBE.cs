namespace RalnoRa.Entities
{
    /// <summary>
    /// A record of one of the three free tables (XDfree01..03), whose fields are all extra fields
    /// (ExtraFieldsRegistry.IsXDfree) kept in the custom values. TableId names the table.
    /// </summary>
    public abstract class XDfreeBE : ExtendableObject
    {
        public int Id { get; set; }

        public abstract string TableId { get; }
    }

    public class XDfree01 : XDfreeBE
    {
        public override string TableId => "XDfree01";
    }

    public class XDfree02 : XDfreeBE
    {
        public override string TableId => "XDfree02";
    }

    public class XDfree03 : XDfreeBE
    {
        public override string TableId => "XDfree03";
    }
}
