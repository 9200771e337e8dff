using System;
using RalnoRa.Data;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    /// <summary>
    /// Tells the other terminals to reload a cached list from the database; ObjectType names the
    /// entity of the list, by its assembly-qualified name under OBJECTTYPE.
    /// </summary>
    public class ReloadDataListMessage : NetworkMessageBase
    {
        public static class Grammar
        {
            public const string RELOAD_DATA_LIST_IDENTIFIER = "RELOADDATALIST";
            public const string OBJECT_TYPE_PARAMETER = "OBJECTTYPE";
        }

        public Type ObjectType { get; set; }

        public override DeliverableMessage MakeDeliverable()
        {
            return MakeDeliverable(Grammar.RELOAD_DATA_LIST_IDENTIFIER, Grammar.OBJECT_TYPE_PARAMETER, ObjectType == null ? "" : ObjectType.AssemblyQualifiedName);
        }

        /// <summary>
        /// A type name that does not resolve leaves ObjectType null.
        /// </summary>
        public override INetworkMessage ParseMessage(string messageToParse)
        {
            ReloadDataListMessage parsed = new ReloadDataListMessage();
            ReadParameters(messageToParse.Replace("[EOM]", ""), (key, value) =>
            {
                if (key == Grammar.OBJECT_TYPE_PARAMETER && value != "")
                {
                    parsed.ObjectType = Type.GetType(value, false);
                }
            });
            return parsed;
        }

        /// <summary>
        /// Reloads the list cached for ObjectType; the terminals are the list sent today.
        /// </summary>
        public override void DoWork(object sender)
        {
            if (ObjectType == typeof(TerminalBE))
            {
                GlobalVars.GlobalListTerminals = new TerminalProvider().GetAll();
            }
        }
    }
}
