/*
 * Asks for the pending online order confirmations for a user given by id and token.
 * MakeDeliverable writes the GETONLINEORDERCONFIRMATIONS identifier plus USERID and TOKEN through
 * NetworkMessageBuilder and caches the text for ToMessageString. ParseMessage reads those keys,
 * plus an optional PROTOCOLVERSION, into a fresh instance.
 */
using System;

namespace RalnoRa.Entities
{
    public class GetOnlineOrderConfirmationsMessage : INetworkMessage
    {
        private String messageString { get; set; }
        public string Token { set; get; }
        public int UserId;

        /// <summary>
        /// Starts at 1 and changes only when a parsed message carries PROTOCOLVERSION.
        /// MakeDeliverable never writes it, so this class's own output always parses back as 1.
        /// </summary>
        public int ProtocolVersion = 1;

        public String ToMessageString()
        {
            return messageString;
        }

        public static GetOnlineOrderConfirmationsMessage Parse(String networkMessage)
        {
            return (GetOnlineOrderConfirmationsMessage)new GetOnlineOrderConfirmationsMessage().ParseMessage(networkMessage);
        }

        public DeliverableMessage MakeDeliverable()
        {
            var dMessage = new DeliverableMessage();
            var builder = new Utils.NetworkMessageBuilder();

            builder.IdentifyMessage(Grammar.GET_ONLINE_ORDER_CONFIRMATIONS_IDENTIFIER);
            builder.AddMessageParameter("USERID", this.UserId.ToString());
            builder.AddMessageParameter("TOKEN", this.Token);

            messageString = builder.ToString();
            dMessage.AddMessage(typeof(GetOnlineOrderConfirmationsMessage), this);
            return dMessage;
        }

        public INetworkMessage ParseMessage(String messageToParse)
        {
            var message = new GetOnlineOrderConfirmationsMessage();

            var messageParameters = Utils.NetworkMessageUtils.GetMessageParameters(messageToParse);
            // The identifier entry at index 0 matches no case and is passed over.
            for (int i = 0; i < messageParameters.Length; i++)
            {
                string[] valueToParse;
                try
                {
                    valueToParse = Utils.NetworkMessageUtils.GetMessageKeyValue(messageParameters[i]);
                }
                catch
                {
                    continue;
                }


                // Pairs without a value are ignored. Missing fields keep their defaults: UserId 0,
                // Token null, ProtocolVersion 1.
                if (valueToParse.Length >= 2)
                {
                    String key = valueToParse[0];

                    switch (key)
                    {
                        case "USERID":
                            // A non-numeric value throws a FormatException that is not caught
                            // here.
                            message.UserId = int.Parse(valueToParse[1]);
                            break;

                        case "TOKEN":
                            message.Token = valueToParse[1];
                            break;

                        case "PROTOCOLVERSION":
                            message.ProtocolVersion = int.Parse(valueToParse[1]);
                            break;
                    }


                }
            }

            return message;
        }


        /// <summary>
        /// Empty, so receiving this message does nothing in this class.
        /// </summary>
        public void DoWork(object sender)
        {
        }

        public static class Grammar
        {
            public const String GET_ONLINE_ORDER_CONFIRMATIONS_IDENTIFIER = "GETONLINEORDERCONFIRMATIONS";
        }
    }
}
