/*
 * Wraps a network message as the text that is sent, and recovers the message type from received
 * text. AddMessage appends to the message's own text its MESSAGETYPE, a fresh MESSAGEID, the local
 * TERMINALID and an [EOM] end marker. The receiving constructor keeps the raw text and resolves
 * MESSAGETYPE to a type implementing INetworkMessage. ToNetworkMessage then creates an instance of
 * that type and calls its ParseMessage on the stored text.
 */
using System;
using System.Linq;
using System.Text;

namespace RalnoRa.Entities
{
    public class DeliverableMessage
    {
        string _message;
        Type _type;

        public Type Type { get { return _type; } }

        public string PrepMessage { get { return _message; } }

        public void AddMessage(Type messageType, INetworkMessage message)
        {
            _type = messageType;
            StringBuilder messageBuilder = new StringBuilder();

            messageBuilder.Append(message.ToMessageString());
            messageBuilder.Append("[NP]");
            messageBuilder.Append("MESSAGETYPE");
            messageBuilder.Append("[EQ]");
            // A Type is appended through its ToString, the namespace-qualified name without the
            // assembly, such as "RalnoRa.Entities.CheckTerminalMessage"; Type.GetType on receipt
            // resolves such a name only in the calling assembly or mscorlib.
            messageBuilder.Append(messageType);
            messageBuilder.Append("[NP]");
            messageBuilder.Append("MESSAGEID");
            messageBuilder.Append("[EQ]");
            // Each call makes a new GUID, so wrapping the same message twice gives two different
            // ids.
            messageBuilder.Append(Guid.NewGuid().ToString());
            messageBuilder.Append("[NP]");
            messageBuilder.Append("TERMINALID");
            messageBuilder.Append("[EQ]");
            messageBuilder.Append(Utils.IniFile.Terminal);

            //The message must have the entity of the class to be sent ("MESSAGETYPE[EQ]XXXX") and the message identification (MESSAGEID) for control reasons
            messageBuilder.Append("[EOM]");
            _message = messageBuilder.ToString();
        }

        public DeliverableMessage()
        {
        }

        public DeliverableMessage(string message)
        {
            var parameters = Utils.NetworkMessageUtils.GetMessageParameters(message);
            string messageClassType = null;
            // Every parameter is scanned; if MESSAGETYPE appears more than once, the last one
            // wins.
            for(int i = 0; i < parameters.Length; i++)
            {
                string[] keyVal;
                try
                {
                    keyVal = Utils.NetworkMessageUtils.GetMessageKeyValue(parameters[i]);
                }
                catch
                {
                    continue;
                }
                if(keyVal[0] == "MESSAGETYPE")
                {
                    messageClassType = keyVal[1];
                }
            }
            if (messageClassType != null)
            {
                Type resolvedType = Type.GetType(messageClassType);
                // A name that does not resolve, an abstract type or one not implementing
                // INetworkMessage leaves Type null.
                if (resolvedType != null && !resolvedType.IsAbstract && typeof(INetworkMessage).IsAssignableFrom(resolvedType))
                {
                    _type = resolvedType;
                }
            }
            // The received text is kept unchanged, trailer included, and is what ToNetworkMessage
            // hands to ParseMessage.
            _message = message;
        }

        public INetworkMessage ToNetworkMessage()
        {
            // If the constructor left Type null, this line throws a NullReferenceException.
            return Type.GetMethod("ParseMessage").Invoke(Utils.DynamicInitializer.NewInstance(Type, true), new object[] { PrepMessage }) as INetworkMessage;
        }
    }
}
