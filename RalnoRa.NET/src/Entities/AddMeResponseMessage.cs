namespace RalnoRa.Entities
{
    /// <summary>
    /// The answer to ADDME: the receiver added the sender and identifies itself back.
    /// The receiving server handles ADDEDBY itself (IPSyncServer), so there is no further work.
    /// </summary>
    public class AddMeResponseMessage : ServerIdentifierMessage<AddMeResponseMessage>
    {
        public static class Grammar
        {
            public const string IDENTIFIER = "ADDEDBY";
        }

        protected override string MessageIdentifier { get { return Grammar.IDENTIFIER; } }
    }
}
