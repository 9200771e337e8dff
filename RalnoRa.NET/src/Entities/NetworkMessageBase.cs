using System;
using System.Text;
using Newtonsoft.Json;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    /// <summary>
    /// What the network messages share: the text kept by MakeDeliverable, the reading of the
    /// name/value parameters and the JSON-in-Base64 payloads. A message with nothing to do on
    /// arrival keeps the empty DoWork.
    /// </summary>
    public abstract class NetworkMessageBase : INetworkMessage
    {
        private string _messageString;

        public string ToMessageString()
        {
            return _messageString;
        }

        public abstract DeliverableMessage MakeDeliverable();

        public abstract INetworkMessage ParseMessage(string messageToParse);

        public virtual void DoWork(object sender)
        {
        }

        /// <summary>
        /// Builds the message from its identifier and the names and values that follow it in
        /// turn, and registers it under its own type.
        /// </summary>
        protected DeliverableMessage MakeDeliverable(string identifier, params string[] namesAndValues)
        {
            DeliverableMessage msg = new DeliverableMessage();
            NetworkMessageBuilder mb = new NetworkMessageBuilder();
            mb.IdentifyMessage(identifier);
            for (int i = 0; i + 1 < namesAndValues.Length; i += 2)
            {
                mb.AddMessageParameter(namesAndValues[i], namesAndValues[i + 1]);
            }
            _messageString = mb.ToString();
            msg.AddMessage(GetType(), this);
            return msg;
        }

        /// <summary>
        /// Hands each name and value of the message to read, in order; unreadable parameters and
        /// parameters without a value are skipped.
        /// </summary>
        protected static void ReadParameters(string messageToParse, Action<string, string> read)
        {
            foreach (string parameter in NetworkMessageUtils.GetMessageParameters(messageToParse))
            {
                string[] keyValue;
                try
                {
                    keyValue = NetworkMessageUtils.GetMessageKeyValue(parameter);
                }
                catch
                {
                    continue;
                }
                if (keyValue.Length >= 2)
                {
                    read(keyValue[0], keyValue[1]);
                }
            }
        }

        protected static string ToBase64Json(object value)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value)));
        }

        /// <summary>
        /// Empty text, text that is not Base64 and bad JSON give the default (null).
        /// </summary>
        protected static T FromBase64Json<T>(string base64)
        {
            if (base64 == "")
            {
                return default(T);
            }
            try
            {
                return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(Convert.FromBase64String(base64)));
            }
            catch (Exception)
            {
                return default(T);
            }
        }
    }
}
