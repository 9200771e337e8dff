/*
 * Carries a request for one board's content: board id, request type, user id and token.
 * MakeDeliverable uses NetworkMessageBuilder to write the GETBOARDCONTENT identifier and four
 * parameters, then caches the text for ToMessageString. ParseMessage reads those parameters into a
 * fresh instance. DoWork is empty, so receiving this message triggers no action from this class.
 */
using System;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    public class GetBoardInfoMessage : INetworkMessage
    {
        /// <summary>
        /// Null until MakeDeliverable runs.
        /// </summary>
        private String messageString { get; set; }

        public string Token { set; get; }
        public int UserId;
        public int BoardId;
        public RequestType Type;


        public String ToMessageString()
        {
            return messageString;
        }

        public static GetBoardInfoMessage Parse(String networkMessage)
        {
            return (GetBoardInfoMessage)new GetBoardInfoMessage().ParseMessage(networkMessage);
        }

        public DeliverableMessage MakeDeliverable()
        {
            var dMessage = new DeliverableMessage();
            var builder = new NetworkMessageBuilder();

            builder.IdentifyMessage(Grammar.GET_BOARD_CONTENT_IDENTIFIER);
            builder.AddMessageParameter(Grammar.BOARD_ID_PARAMETER, this.BoardId.ToString());
            // The enum goes out as its integer. Parsing casts it back without checking it is
            // defined, so an unknown number such as 99 gives an undefined RequestType value.
            builder.AddMessageParameter(Grammar.TYPE_PARAMETER, ((int)this.Type).ToString());
            builder.AddMessageParameter("USERID", this.UserId.ToString());
            builder.AddMessageParameter("TOKEN", this.Token);

            messageString = builder.ToString();
            dMessage.AddMessage(typeof(GetBoardInfoMessage), this);

            return dMessage;
        }

        public INetworkMessage ParseMessage(String messageToParse)
        {
            var message = new GetBoardInfoMessage();

            var messageParameters = NetworkMessageUtils.GetMessageParameters(messageToParse);
            // Starting at 0 is harmless because the identifier entry matches no case.
            for (int i = 0; i < messageParameters.Length; i++)
            {
                string[] valueToParse;
                try
                {
                    valueToParse = NetworkMessageUtils.GetMessageKeyValue(messageParameters[i]);
                }
                catch
                {
                    continue;
                }


                // Entries without a value are ignored, and fields not sent keep their defaults: 0
                // for the ids and null for Token.
                if (valueToParse.Length >= 2)
                {
                    String key = valueToParse[0];

                    switch (key)
                    {
                        case Grammar.BOARD_ID_PARAMETER:
                            // int.Parse is outside the try, so BOARDID[EQ]abc throws a
                            // FormatException out of ParseMessage.
                            message.BoardId = int.Parse(valueToParse[1]);
                            break;

                        case Grammar.TYPE_PARAMETER:
                            message.Type = (RequestType)int.Parse(valueToParse[1]);
                            break;

                        case "USERID":
                            message.UserId = int.Parse(valueToParse[1]);
                            break;

                        case "TOKEN":
                            message.Token = valueToParse[1];
                            break;
                    }
                }
            }

            return message;
        }

        public void DoWork(object sender)
        {
        }

        public static class Grammar
        {
            public const String GET_BOARD_CONTENT_IDENTIFIER = "GETBOARDCONTENT";
            public const String BOARD_ID_PARAMETER = "BOARDID";
            public const String TYPE_PARAMETER = "TYPE";
        }
    }
}
