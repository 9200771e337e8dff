/*
 * Carries a paged customer search request: search text, page number, user id and token.
 * MakeDeliverable writes the GETCUSTOMERINFO identifier and four parameters with
 * NetworkMessageBuilder and caches the text for ToMessageString. ParseMessage rebuilds a fresh
 * instance from those pairs. DoWork is empty, so this class performs no action when one arrives.
 */
using System;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    public class GetCustomerInfoMessage : INetworkMessage
    {
        /// <summary>
        /// Null until MakeDeliverable runs.
        /// </summary>
        private String messageString { get; set; }

        public string Token { set; get; }
        public string Text;
        public int Page;
        public int UserId;

        public String ToMessageString()
        {
            return messageString;
        }

        public static GetCustomerInfoMessage Parse(String networkMessage)
        {
            return (GetCustomerInfoMessage)new GetCustomerInfoMessage().ParseMessage(networkMessage);
        }

        public DeliverableMessage MakeDeliverable()
        {
            var dMessage = new DeliverableMessage();
            var builder = new NetworkMessageBuilder();

            builder.IdentifyMessage(Grammar.GET_CUSTOMER_INFO_IDENTIFIER);
            builder.AddMessageParameter(Grammar.TEXT_PARAMETER, Text);
            // Page goes out as decimal text and is read back with int.Parse.
            builder.AddMessageParameter(Grammar.PAGE_PARAMETER, Page.ToString());
            builder.AddMessageParameter("USERID", this.UserId.ToString());
            builder.AddMessageParameter("TOKEN", this.Token);

            messageString = builder.ToString();
            dMessage.AddMessage(typeof(GetCustomerInfoMessage), this);

            return dMessage;
        }

        public INetworkMessage ParseMessage(String messageToParse)
        {
            var message = new GetCustomerInfoMessage();

            var messageParameters = NetworkMessageUtils.GetMessageParameters(messageToParse);
            // The identifier entry at index 0 matches no case, so it is passed over.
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


                // Pairs without a value are skipped. Missing fields stay at their defaults: Text
                // and Token null, Page and UserId 0.
                if (valueToParse.Length >= 2)
                {
                    String key = valueToParse[0];

                    switch (key)
                    {
                        case Grammar.TEXT_PARAMETER:
                            // Text is taken as sent, with no trimming or decoding.
                            message.Text = valueToParse[1];
                            break;

                        case Grammar.PAGE_PARAMETER:
                            // Not inside the try, so a non-numeric page such as PAGE[EQ]two throws
                            // out of ParseMessage.
                            message.Page = int.Parse(valueToParse[1]);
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
            public const String GET_CUSTOMER_INFO_IDENTIFIER = "GETCUSTOMERINFO";
            public const String TEXT_PARAMETER = "TEXT";
            public const String PAGE_PARAMETER = "PAGE";
        }
    }
}
