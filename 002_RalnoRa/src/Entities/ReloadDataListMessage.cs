using System;
using RalnoRa.Data;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    /// <summary>
    /// Tells the other terminals to reload a cached list from the database; ObjectType names the
    /// entity of the list, by its assembly-qualified name under OBJECTTYPE.
    /// </summary>
    public class ReloadDataListMessage : INetworkMessage
    {
        public static class Grammar
        {
            public const string RELOAD_DATA_LIST_IDENTIFIER = "RELOADDATALIST";
            public const string OBJECT_TYPE_PARAMETER = "OBJECTTYPE";
        }

        private string _messageString;

        public Type ObjectType { get; set; }

        public string ToMessageString()
        {
            return _messageString;
        }

        public static ReloadDataListMessage Parse(string networkMessage)
        {
            return new ReloadDataListMessage().ParseMessage(networkMessage) as ReloadDataListMessage;
        }

        public DeliverableMessage MakeDeliverable()
        {
            DeliverableMessage msg = new DeliverableMessage();
            NetworkMessageBuilder mb = new NetworkMessageBuilder();
            mb.IdentifyMessage(Grammar.RELOAD_DATA_LIST_IDENTIFIER);
            mb.AddMessageParameter(Grammar.OBJECT_TYPE_PARAMETER, ObjectType == null ? "" : ObjectType.AssemblyQualifiedName);
            _messageString = mb.ToString();
            msg.AddMessage(typeof(ReloadDataListMessage), this);
            return msg;
        }

        /// <summary>
        /// A type name that does not resolve leaves ObjectType null.
        /// </summary>
        public INetworkMessage ParseMessage(string messageToParse)
        {
            ReloadDataListMessage parsed = new ReloadDataListMessage();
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
                if (keyValue.Length >= 2 && keyValue[0] == Grammar.OBJECT_TYPE_PARAMETER && keyValue[1] != "")
                {
                    parsed.ObjectType = Type.GetType(keyValue[1], false);
                }
            }
            return parsed;
        }

        /// <summary>
        /// Reloads the list cached for ObjectType; the terminals are the list sent today.
        /// </summary>
        public void DoWork(object sender)
        {
            if (ObjectType == typeof(TerminalBE))
            {
                GlobalVars.GlobalListTerminals = new TerminalProvider().GetAll();
            }
        }
    }
}
