/*
 * Carries a list of InboxBE items and a token as a POSTINBOX message, and builds the bare
 * POSTINBOXSYNCSUCCESS and POSTINBOXSYNCFAILED replies. MakeDeliverable serializes Messages as
 * indented camel-case JSON and Base64-encodes it under MESSAGES alongside TOKEN. It caches the
 * string for ToMessageString and wraps this instance. ParseMessage reads both keys back into a new
 * instance. The list encoding matches the one PostActionMessage.AddPendingMessagesParameter uses
 * for the same key, so either payload decodes the same way.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    public class PostInboxMessage : INetworkMessage
    {
        public static class Grammar
        {
            public const string POST_INBOX_IDENTIFIER = "POSTINBOX";
            public const string MESSAGES_PARAMETER = "MESSAGES";

            public const string INBOX_SYNC_COMPLETED = "POSTINBOXSYNCSUCCESS";
            public const string INBOX_SYNC_FAILED = "POSTINBOXSYNCFAILED";
        }
        /// <summary>
        /// Set only by MakeDeliverable; ToMessageString returns null before that.
        /// </summary>
        private string messageString;
        public List<InboxBE> Messages;
        public string Token;

        public string ToMessageString()
        {
            return messageString;
        }

        public static PostInboxMessage Parse(string networkMessage)
        {
            return (PostInboxMessage)new PostInboxMessage().ParseMessage(networkMessage);
        }

        public DeliverableMessage MakeDeliverable()
        {
            DeliverableMessage obj = new DeliverableMessage();
            NetworkMessageBuilder mb = new NetworkMessageBuilder();
            //construct the type of our list
            Type listType = typeof(List<>).MakeGenericType(new Type[] { typeof(InboxBE) });
            // Messages must be exactly a List<InboxBE> or null for Convert.ChangeType to pass it
            // through. Null is sent as the JSON text null.
            string entityJsonString = JsonConvert.SerializeObject(Convert.ChangeType(Messages, listType), Formatting.Indented, new JsonSerializerSettings
            {
                ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver()
            });
            entityJsonString = Convert.ToBase64String(Encoding.UTF8.GetBytes(entityJsonString));
            mb.IdentifyMessage(Grammar.POST_INBOX_IDENTIFIER);
            mb.AddMessageParameter(Grammar.MESSAGES_PARAMETER, entityJsonString);
            // TOKEN goes in as given, and ParseMessage reads it back into Token.
            mb.AddMessageParameter("TOKEN", Token);
            messageString = mb.ToString();
            obj.AddMessage(typeof(PostInboxMessage), this);
            return obj;
        }

        public INetworkMessage ParseMessage(string messageToParse)
        {
            string entityString = "";
            PostInboxMessage entityMessage = new PostInboxMessage();
            string[] parameters = NetworkMessageUtils.GetMessageParameters(messageToParse);
            for (int i = 0; i < parameters.Length; i++)
            {
                string[] keyValue;
                try
                {
                    // Parameters whose split throws are skipped and pairs with fewer than two
                    // parts are ignored. A repeated key keeps its last value.
                    keyValue = NetworkMessageUtils.GetMessageKeyValue(parameters[i]);
                }
                catch
                {
                    continue;
                }
                if (keyValue.Length >= 2)
                {
                    switch (keyValue[0])
                    {
                        case Grammar.MESSAGES_PARAMETER:
                            entityString = keyValue[1];
                            break;
                        case "TOKEN":
                            entityMessage.Token = keyValue[1];
                            break;
                    }
                }
            }
            // Without MESSAGES the result is a default instance, and any TOKEN read above is
            // dropped.
            if (entityString == "")
            {
                return new PostInboxMessage();
            }
            try
            {
                byte[] data = Convert.FromBase64String(entityString);
                entityString = Encoding.UTF8.GetString(data);
                Type listType = typeof(List<>).MakeGenericType(new Type[] { typeof(InboxBE) });
                // Base64 and UTF-8 are undone first. Json.NET then reads the camel-case names back
                // into InboxBE, because its property matching ignores case by default.
                entityMessage.Messages = (List<InboxBE>)JsonConvert.DeserializeObject(entityString, listType);
            }
            catch (Exception)
            {
                // Decoding failures surface as Messages being null, not as an exception. A JSON
                // null payload gives null as well.
                entityMessage.Messages = null;
            }
            return entityMessage;
        }

        /// <summary>
        /// Reply carrying only its identifier, with no parameters.
        /// </summary>
        public static DeliverableMessage GetSyncSuccessMessage()
        {
            NetworkMessageBuilder mb = new NetworkMessageBuilder();
            mb.IdentifyMessage(Grammar.INBOX_SYNC_COMPLETED);
            mb.EndMessage();
            return new DeliverableMessage(mb.ToString());
        }

        /// <summary>
        /// Same shape as the success reply, under the failure identifier.
        /// </summary>
        public static DeliverableMessage GetSyncFailureMessage()
        {
            NetworkMessageBuilder mb = new NetworkMessageBuilder();
            mb.IdentifyMessage(Grammar.INBOX_SYNC_FAILED);
            mb.EndMessage();
            return new DeliverableMessage(mb.ToString());
        }

        public void DoWork(object sender)
        {

        }
    }
}
