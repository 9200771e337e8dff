/*
 * Turns a record change into network text and back: MakeDeliverable writes the type name, the
 * operation number and the payload as named parameters and caches the text, ParseMessage reads
 * such text into a new SyncMessage, and DoWork on the receiving side passes the message to the
 * injector of its type. The payload is decoded only after every parameter is read, because the
 * type decides how its JSON is deserialized.
 */
using System;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.DataSync
{
    /// <summary>
    /// Tells other terminals that a record was created, changed or deleted. The record travels as
    /// JSON (base64) with its type name; on arrival the injector named by the type's
    /// DataSyncProvider attribute takes it in.
    /// </summary>
    public class SyncMessage : INetworkMessage
    {
        public static class Grammar
        {
            public const string SYNC_IDENTIFIER = "SYNCMESSAGE";
            public const string OBJECT_PARAMETER = "OBJECT";
            public const string TYPE_PARAMETER = "OBJECTTYPE";
            public const string OPERATION_PARAMETER = "OPERATION";
        }

        public enum OperationType
        {
            Create = 0,
            Update = 1,
            Delete = 2
        }

        /// <summary>
        /// Filled only by MakeDeliverable; before that, and on every instance ParseMessage returns,
        /// ToMessageString gives null.
        /// </summary>
        private string _messageString;

        public object Object { get; set; }
        public Type ObjectType { get; set; }
        public OperationType Operation { get; set; }

        public string ToMessageString()
        {
            return _messageString;
        }

        public DeliverableMessage MakeDeliverable()
        {
            var builder = new NetworkMessageBuilder();
            builder.IdentifyMessage(Grammar.SYNC_IDENTIFIER);
            // The assembly-qualified name lets Type.GetType in ParseMessage find the type in
            // another assembly; an empty value stands for no type.
            builder.AddMessageParameter(Grammar.TYPE_PARAMETER, ObjectType == null ? string.Empty : ObjectType.AssemblyQualifiedName);
            // Sent as its number, e.g. Delete as "2", which ParseMessage casts back to the enum.
            builder.AddMessageParameter(Grammar.OPERATION_PARAMETER, ((int)Operation).ToString());
            builder.AddMessageParameter(Grammar.OBJECT_PARAMETER, Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(Object))));
            _messageString = builder.ToString();

            var deliverable = new DeliverableMessage();
            deliverable.AddMessage(typeof(SyncMessage), this);
            return deliverable;
        }

        public INetworkMessage ParseMessage(string messageToParse)
        {
            var message = new SyncMessage();
            // Kept until the loop ends, because the OBJECT parameter may come before OBJECTTYPE.
            string objectJson = null;
            foreach (var parameter in NetworkMessageUtils.GetMessageParameters(messageToParse))
            {
                string[] keyValue;
                try
                {
                    keyValue = NetworkMessageUtils.GetMessageKeyValue(parameter);
                }
                catch
                {
                    // A parameter that cannot be split is skipped instead of failing the whole
                    // message.
                    continue;
                }
                if (keyValue.Length < 2)
                    continue;
                switch (keyValue[0])
                {
                    case Grammar.TYPE_PARAMETER:
                        // Type.GetType returns null for a name it cannot resolve, so such a
                        // message stays typeless and DoWork ignores it.
                        message.ObjectType = string.IsNullOrEmpty(keyValue[1]) ? null : Type.GetType(keyValue[1]);
                        break;
                    case Grammar.OPERATION_PARAMETER:
                        message.Operation = (OperationType)Convert.ToInt32(keyValue[1]);
                        break;
                    case Grammar.OBJECT_PARAMETER:
                        objectJson = Encoding.UTF8.GetString(Convert.FromBase64String(keyValue[1]));
                        break;
                }
            }
            if (objectJson != null)
                message.Object = message.ObjectType == null ? JsonConvert.DeserializeObject(objectJson) : JsonConvert.DeserializeObject(objectJson, message.ObjectType);
            return message;
        }

        /// <summary>
        /// Hands the message to the injector of its type; types without one are ignored.
        /// </summary>
        public void DoWork(object sender)
        {
            if (ObjectType == null)
                return;
            // Inherited attributes count too, so a DataSyncProvider on a base class also serves
            // its subclasses.
            var provider = ObjectType.GetCustomAttributes(typeof(DataSyncProvider), true).OfType<DataSyncProvider>().FirstOrDefault();
            // The provider type must implement ISyncInjector; a new instance of it, made through
            // its parameterless constructor, handles each message.
            if (provider == null || !typeof(ISyncInjector).IsAssignableFrom(provider.Type))
                return;
            ((ISyncInjector)Activator.CreateInstance(provider.Type)).Inject(this);
        }
    }
}
