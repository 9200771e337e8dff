using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    /// <summary>
    /// A message that carries only its sender's identifier, as JSON in Base64 under
    /// SERVERIDENTIFIER; T is the message class itself.
    /// </summary>
    public abstract class ServerIdentifierMessage<T> : NetworkMessageBase where T : ServerIdentifierMessage<T>, new()
    {
        public const string SERVER_IDENTIFIER_PARAMETER = "SERVERIDENTIFIER";

        public ServerIdentifier Identifier { get; set; }

        protected abstract string MessageIdentifier { get; }

        public static T Parse(string networkMessage)
        {
            return new T().ParseMessage(networkMessage) as T;
        }

        /// <summary>
        /// Identifies this terminal as the sender.
        /// </summary>
        public override DeliverableMessage MakeDeliverable()
        {
            Identifier = NetworkSyncUtils.MakeSelfIdentifier(false);
            return MakeDeliverable(MessageIdentifier, SERVER_IDENTIFIER_PARAMETER, ToBase64Json(Identifier));
        }

        /// <summary>
        /// A message without a readable identifier gives an instance whose Identifier is null.
        /// </summary>
        public override INetworkMessage ParseMessage(string messageToParse)
        {
            string identifierParam = "";
            ReadParameters(messageToParse.Replace("[EOM]", ""), (key, value) =>
            {
                if (key == SERVER_IDENTIFIER_PARAMETER)
                {
                    identifierParam = value;
                }
            });
            return new T { Identifier = FromBase64Json<ServerIdentifier>(identifierParam) };
        }
    }
}
