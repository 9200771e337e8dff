namespace RalnoRa.Entities
{
    /// <summary>
    /// A terminal announces itself so that the others add it to their listening servers.
    /// The receiving server handles ADDME itself (IPSyncServer), so there is no further work.
    /// </summary>
    public class AddMeMessage : ServerIdentifierMessage<AddMeMessage>
    {
        public static class Grammar
        {
            public const string IDENTIFIER = "ADDME";
        }

        protected override string MessageIdentifier { get { return Grammar.IDENTIFIER; } }
    }
}
