using System;
using System.Text;
using Newtonsoft.Json;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    /// <summary>
    /// The answer to ADDME: the receiver added the sender and identifies itself back.
    /// The sender's identifier travels as JSON in Base64 under SERVERIDENTIFIER.
    /// </summary>
    public class AddMeResponseMessage : INetworkMessage
    {
        public static class Grammar
        {
            public const string IDENTIFIER = "ADDEDBY";
            public const string SERVER_IDENTIFIER_PARAMETER = "SERVERIDENTIFIER";
        }

        private string _messageString;

        public ServerIdentifier Identifier { get; set; }

        public string ToMessageString()
        {
            return _messageString;
        }

        public static AddMeResponseMessage Parse(string networkMessage)
        {
            return new AddMeResponseMessage().ParseMessage(networkMessage) as AddMeResponseMessage;
        }

        /// <summary>
        /// Identifies this terminal as the sender.
        /// </summary>
        public DeliverableMessage MakeDeliverable()
        {
            DeliverableMessage msg = new DeliverableMessage();

            Identifier = NetworkSyncUtils.MakeSelfIdentifier(false);
            string identifierParam = Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(Identifier)));
            NetworkMessageBuilder mb = new NetworkMessageBuilder();
            mb.IdentifyMessage(Grammar.IDENTIFIER);
            mb.AddMessageParameter(Grammar.SERVER_IDENTIFIER_PARAMETER, identifierParam);
            _messageString = mb.ToString();

            msg.AddMessage(typeof(AddMeResponseMessage), this);
            return msg;
        }

        /// <summary>
        /// A message without a readable identifier gives an instance whose Identifier is null.
        /// </summary>
        public INetworkMessage ParseMessage(string messageToParse)
        {
            AddMeResponseMessage parsed = new AddMeResponseMessage();
            string identifierParam = "";
            string[] parameters = NetworkMessageUtils.GetMessageParameters(messageToParse.Replace("[EOM]", ""));
            for (int i = 0; i < parameters.Length; i++)
            {
                string[] keyValue;
                try
                {
                    keyValue = NetworkMessageUtils.GetMessageKeyValue(parameters[i]);
                }
                catch
                {
                    continue;
                }
                if (keyValue.Length >= 2 && keyValue[0] == Grammar.SERVER_IDENTIFIER_PARAMETER)
                {
                    identifierParam = keyValue[1];
                }
            }

            if (identifierParam == "")
            {
                return parsed;
            }
            try
            {
                string json = Encoding.UTF8.GetString(Convert.FromBase64String(identifierParam));
                parsed.Identifier = JsonConvert.DeserializeObject<ServerIdentifier>(json);
            }
            catch (Exception)
            {
                parsed.Identifier = null;
            }
            return parsed;
        }

        /// <summary>
        /// The receiving server handles ADDEDBY itself (IPSyncServer), so there is no further work.
        /// </summary>
        public void DoWork(object sender)
        {
        }
    }
}
