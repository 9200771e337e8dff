/*
 * Carries a list of MobileEntity items and a token as a POSTENTITY message. MakeDeliverable
 * serializes Entities to indented camel-case JSON and Base64-encodes it under ENTITY. It caches
 * the string for ToMessageString and wraps this instance in a DeliverableMessage. ParseMessage
 * reads ENTITY and TOKEN and reverses the encoding into a new instance.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    public class PostEntityMessage : INetworkMessage
    {
        public static class Grammar
        {
            public const string POST_ENTITY_IDENTIFIER = "POSTENTITY";
            public const string ENTITY_PARAMETER = "ENTITY";
        }

        public List<MobileEntity> Entities;
        public string Token;
        private string messageString { get; set; }

        public string ToMessageString()
        {
            return messageString;
        }

        public static PostEntityMessage Parse(string networkMessage)
        {
            // The receiver only gives access to ParseMessage; the result is a new object built
            // there.
            return (PostEntityMessage)new PostEntityMessage().ParseMessage(networkMessage);
        }

        public DeliverableMessage MakeDeliverable()
        {
            DeliverableMessage obj = new DeliverableMessage();
            NetworkMessageBuilder mb = new NetworkMessageBuilder();
            //construct the type of our list
            Type listType = typeof(List<>).MakeGenericType(new Type[] { typeof(MobileEntity) });
            // A null Entities passes through Convert.ChangeType as null and is sent as the JSON
            // text null. ParseMessage turns that back into a null list rather than an empty one.
            string entityJsonString = JsonConvert.SerializeObject(Convert.ChangeType(Entities, listType), Formatting.Indented, new JsonSerializerSettings
            {
                ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver()
            });
            entityJsonString = Convert.ToBase64String(Encoding.UTF8.GetBytes(entityJsonString));
            mb.IdentifyMessage(Grammar.POST_ENTITY_IDENTIFIER);
            mb.AddMessageParameter(Grammar.ENTITY_PARAMETER, entityJsonString);
            messageString = mb.ToString();
            obj.AddMessage(typeof(PostEntityMessage), this);
            return obj;
        }

        public INetworkMessage ParseMessage(string messageToParse)
        {
            string entityString = "";
            PostEntityMessage entityMessage = new PostEntityMessage();
            string[] parameters = NetworkMessageUtils.GetMessageParameters(messageToParse);
            for (int i = 0; i < parameters.Length; i++)
            {
                string[] keyValue;
                try
                {
                    // Parameters whose split throws are skipped, and a key that appears twice
                    // keeps its last value.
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
                        case Grammar.ENTITY_PARAMETER:
                            entityString = keyValue[1];
                            break;
                        case "TOKEN":
                            entityMessage.Token = keyValue[1];
                            break;
                    }
                }
            }
            // No ENTITY value means a default instance, so a TOKEN read above is lost.
            if (entityString == "")
            {
                return new PostEntityMessage();
            }
            try
            {
                byte[] data = Convert.FromBase64String(entityString);
                entityString = Encoding.UTF8.GetString(data);
                Type listType = typeof(List<>).MakeGenericType(new Type[] { typeof(MobileEntity) });
                // The list type is built at runtime as List<MobileEntity>, so the cast matches
                // whatever Json.NET returns, including null. Base64, UTF-8 and JSON failures all
                // land in the catch.
                entityMessage.Entities = (List<MobileEntity>)JsonConvert.DeserializeObject(entityString, listType);
            }
            catch (Exception)
            {
                // On failure Entities is null, but Token keeps its parsed value.
                entityMessage.Entities = null;
            }
            return entityMessage;
        }

        public void DoWork(object sender)
        {

        }
    }

}
