/*
 * Turns a MobileAction and a token into a POSTQUEUE network message and back, and builds the
 * server's QUEUESYNCSUCCESS and QUEUESYNCFAILED replies. MakeDeliverable serializes Action to JSON
 * and Base64-encodes it. It stores the built string in messageString and wraps this instance in a
 * DeliverableMessage. ToMessageString only returns that stored string, so it is null until
 * MakeDeliverable has run. ParseMessage walks the key/value parameters and then reverses the
 * Base64 and JSON steps on a fresh instance. The static reply builders share
 * AddPendingMessagesParameter to attach a Base64 JSON list of InboxBE items.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    public class PostActionMessage : INetworkMessage
    {
        public static class Grammar
        {
            public const string POST_ACTION_IDENTIFIER = "POSTQUEUE";
            public const string ACTION_PARAMETER = "QUEUE";
            public const string ACTION_SYNC_SUCCESS = "QUEUESYNCSUCCESS";
            public const string ACTION_SYNC_FAILURE = "QUEUESYNCFAILED";
        }

        public MobileAction Action;
        public int ProtocolVersion = 1;
        public string Token;
        private string messageString;

        public string ToMessageString()
        {
            return messageString;
        }

        public static PostActionMessage Parse(string networkMessage)
        {
            // ParseMessage never touches the instance it is called on, so the throwaway instance
            // only serves to reach it. The cast holds because both return paths of ParseMessage
            // yield a PostActionMessage.
            return (PostActionMessage)new PostActionMessage().ParseMessage(networkMessage);
        }

        public DeliverableMessage MakeDeliverable()
        {
            DeliverableMessage obj = new DeliverableMessage();
            string actionString = JsonConvert.SerializeObject(Action);
            // The JSON is turned into UTF-8 bytes and then Base64, so the value holds only
            // letters, digits, '+', '/' and '='. ParseMessage undoes these two steps in reverse
            // order.
            actionString = Convert.ToBase64String(Encoding.UTF8.GetBytes(actionString));
            NetworkMessageBuilder mb = new NetworkMessageBuilder();
            mb.IdentifyMessage(Grammar.POST_ACTION_IDENTIFIER);
            mb.AddMessageParameter(Grammar.ACTION_PARAMETER, actionString);
            mb.AddMessageParameter("TOKEN", Token);
            // Calling MakeDeliverable again rebuilds this string from the current Action and
            // Token.
            messageString = mb.ToString();
            obj.AddMessage(typeof(PostActionMessage), this);
            return obj;
        }

        public INetworkMessage ParseMessage(string messageToParse)
        {
            string actionString = "";
            PostActionMessage actionMessage = new PostActionMessage();
            string[] parameters = NetworkMessageUtils.GetMessageParameters(messageToParse);
            for (int i = 0; i < parameters.Length; i++)
            {
                string[] keyValue;
                try
                {
                    // A parameter whose GetMessageKeyValue call throws is skipped rather than
                    // failing the whole parse. Pairs with fewer than two parts are ignored below,
                    // and unknown keys fall through the switch.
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
                        case Grammar.ACTION_PARAMETER:
                            actionString = keyValue[1];
                            break;
                        case "TOKEN":
                            actionMessage.Token = keyValue[1];
                            break;
                        case "PROTOCOLVERSION":
                            // int.Parse sits outside any try, so a non-numeric PROTOCOLVERSION
                            // throws out of ParseMessage.
                            actionMessage.ProtocolVersion = int.Parse(keyValue[1]);
                            break;
                    }
                }
            }
            // With no QUEUE value the result is a brand-new default instance, so a TOKEN or
            // PROTOCOLVERSION read above is dropped too.
            if (actionString == "")
            {
                return new PostActionMessage();
            }
            try
            {
                byte[] data = Convert.FromBase64String(actionString);
                actionString = Encoding.UTF8.GetString(data);
                actionMessage.Action = JsonConvert.DeserializeObject<MobileAction>(actionString);
            }
            catch (Exception)
            {
                // Bad Base64, invalid JSON or JSON that does not fit MobileAction all leave Action
                // null. Token and ProtocolVersion keep their parsed values.
                actionMessage.Action = null;
            }
            return actionMessage;
        }

        /// <summary>
        /// Builds a QUEUESYNCFAILED reply with ERRORID taken from ex.Code. The description and
        /// ActionGuid are added, Base64-encoded, only when non-empty; ActionGuid is sent as
        /// MOREINFO. MESSAGES is added only when messages is non-null.
        /// </summary>
        public static DeliverableMessage GetSyncFailureMessage(MobileException ex, List<InboxBE> messages = null)
        {
            NetworkMessageBuilder mb = new NetworkMessageBuilder();
            mb.IdentifyMessage(Grammar.ACTION_SYNC_FAILURE);
            mb.AddMessageParameter("ERRORID", ex.Code);
            if (!string.IsNullOrEmpty(ex.Description))
            {
                mb.AddMessageParameter("ERRORDESCRIPTION", Convert.ToBase64String(Encoding.UTF8.GetBytes(ex.Description)));
            }
            if (!string.IsNullOrEmpty(ex.ActionGuid))
            {
                mb.AddMessageParameter("MOREINFO", Convert.ToBase64String(Encoding.UTF8.GetBytes(ex.ActionGuid)));
            }
            AddPendingMessagesParameter(mb, messages);
            mb.EndMessage();
            return new DeliverableMessage(mb.ToString());
        }

        public static DeliverableMessage GetSyncFailureMessage(Exception ex, List<InboxBE> messages = null)
        {
            // Wraps a plain exception as code 1100 with its Message, so the reply has the same
            // shape as for a MobileException.
            return GetSyncFailureMessage(new MobileException(1100, ex.Message), messages);
        }

        /// <summary>
        /// Bare failure reply: only the identifier, with no error id or pending messages.
        /// </summary>
        public static DeliverableMessage GetSyncFailureMessage()
        {
            NetworkMessageBuilder mb = new NetworkMessageBuilder();
            mb.IdentifyMessage(Grammar.ACTION_SYNC_FAILURE);
            mb.EndMessage();
            return new DeliverableMessage(mb.ToString());
        }

        public static DeliverableMessage GetSyncSuccessMessage(int syncVersion, List<InboxBE> messages)
        {
            DeliverableMessage obj = new DeliverableMessage();
            NetworkMessageBuilder mb = new NetworkMessageBuilder();
            mb.IdentifyMessage(Grammar.ACTION_SYNC_SUCCESS);
            // SYNCVERSION carries the caller's value, and MESSAGES follows the same null rule as
            // in the failure reply.
            mb.AddMessageParameter("SYNCVERSION", syncVersion);
            AddPendingMessagesParameter(mb, messages);
            mb.EndMessage();
            return new DeliverableMessage(mb.ToString());
        }

        public static void AddPendingMessagesParameter(NetworkMessageBuilder msgBuilder, List<InboxBE> messages)
        {
            // With null the builder is left as it is, so the reply has no MESSAGES key at all. An
            // empty list is still sent, as a Base64-encoded "[]".
            if (messages == null) return;
            //construct the type of our inbox messages list
            Type listType = typeof(List<>).MakeGenericType(new Type[] { typeof(InboxBE) });
            // Convert.ChangeType hands the list back unchanged because its runtime type already is
            // List<InboxBE>. The camel-case resolver writes property names starting lower-case,
            // and Json.NET's default case-insensitive matching still reads them back.
            string messagesJsonString = JsonConvert.SerializeObject(Convert.ChangeType(messages, listType), Formatting.Indented, new JsonSerializerSettings
            {
                ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver()
            });
            messagesJsonString = Convert.ToBase64String(Encoding.UTF8.GetBytes(messagesJsonString));
            msgBuilder.AddMessageParameter("MESSAGES", messagesJsonString);
        }

        public void DoWork(object sender)
        {

        }
    }
}
