/*
 * Builds and reads the reply to an entity check, which carries a correlation Guid, a boolean
 * status and the sending server's identity. MakeDeliverable fills ServerIdentity with this
 * machine's identifier and turns the JSON into Base64. It then writes KEY[EQ]value pairs separated
 * by [NP] and caches the text for ToMessageString. ParseMessage reverses this into a new instance.
 * DoWork hands the parsed reply to NetworkMessageWatchList. ToMessageString returns null until
 * MakeDeliverable has run.
 */
using Newtonsoft.Json;
using System;
using System.Text;

namespace RalnoRa.Entities
{
    public class EntityCheckResponseMessage : INetworkMessageResponse
    {
        private String _messageString;

        public Guid MessageIdentifier { set; get; }

        public bool Status { set; get; }

        public String ToMessageString()
        {
            return _messageString;
        }

        public DeliverableMessage MakeDeliverable()
        {
            var dMessage = new DeliverableMessage();

            // Any ServerIdentity set earlier is replaced by this machine's own identifier.
            this.ServerIdentity = RalnoRa.Utils.NetworkSyncUtils.MakeSelfIdentifier(false);

            var jsonGroup = JsonConvert.SerializeObject(this.ServerIdentity);
            // Base64 output uses only letters, digits, '+', '/' and '=', so the encoded JSON can
            // never contain the [EQ] or [NP] separators.
            jsonGroup = Convert.ToBase64String(Encoding.UTF8.GetBytes(jsonGroup));


            var builder = new StringBuilder();
            builder.Append(Grammar.MESSAGE_IDENTIFIER);
            builder.Append("[EQ]");
            builder.Append(this.MessageIdentifier);
            builder.Append("[NP]");


            builder.Append(Grammar.ENTITY_STATUS);
            builder.Append("[EQ]");
            // bool.ToString writes "True" or "False", and Boolean.Parse accepts both when the
            // message is read back.
            builder.Append(this.Status);
            builder.Append("[NP]");


            builder.Append("SERVERIDENTIFIER");
            builder.Append("[EQ]");
            builder.Append(jsonGroup);


            //Don deve ter aqui [NP] forçado



            this._messageString = builder.ToString();
            // The string is cached before registering, so ToMessageString already returns the
            // built text for the registered message.
            dMessage.AddMessage(typeof(EntityCheckResponseMessage), this);

            return dMessage;
        }



        public static EntityCheckResponseMessage Parse(String networkMessage)
        {
            return (EntityCheckResponseMessage)new EntityCheckResponseMessage().ParseMessage(networkMessage);
        }

        /// <summary>
        /// Leaves this instance untouched and returns a new one. Malformed pairs and unknown keys
        /// are skipped, and if a key repeats, the last value wins.
        /// </summary>
        public INetworkMessage ParseMessage(String messageToParse)
        {
            string jsonGroup = "";
            String messageIdentifier = "";
            String strStatus = "";
            var response = new EntityCheckResponseMessage();

            var messageParameters = Utils.NetworkMessageUtils.GetMessageParameters(messageToParse);
            for (int i = 0; i < messageParameters.Length; i++)
            {
                string[] valueToParse;
                try
                {
                    valueToParse = Utils.NetworkMessageUtils.GetMessageKeyValue(messageParameters[i]);
                }
                catch
                {
                    continue;
                }

                String key = valueToParse[0];

                switch (key)
                {
                    case Grammar.MESSAGE_IDENTIFIER:
                        messageIdentifier = valueToParse[1];
                        break;

                    case Grammar.ENTITY_STATUS:
                        strStatus = valueToParse[1];
                        break;


                    case "SERVERIDENTIFIER":
                        jsonGroup = valueToParse[1];
                        break;


                    default:
                        continue;
                }
            }

            // A missing field gives a blank reply with Guid.Empty, Status false and a null
            // ServerIdentity, not an exception.
            if (messageIdentifier.Equals("") || strStatus.Equals("") || jsonGroup.Equals(""))
            {
                //if there is any information missing, abort
                return (new EntityCheckResponseMessage());
            }

            // A parse failure also gives the blank reply. For example, STATUS[EQ]yes fails
            // Boolean.Parse, and non-Base64 text fails FromBase64String.
            try
            {
                response.MessageIdentifier = Guid.Parse(messageIdentifier);
                response.Status = Boolean.Parse(strStatus);

                var json = Convert.FromBase64String(jsonGroup);
                jsonGroup = Encoding.UTF8.GetString(json);
                response.ServerIdentity = JsonConvert.DeserializeObject<ServerIdentifier>(jsonGroup);
            }
            catch (Exception)
            {
                return (new EntityCheckResponseMessage());
            }

            return response;
        }

        public void DoWork(object sender)
        {
            Utils.NetworkMessageWatchList.ProcessResponse(this);
        }

        public static class Grammar
        {
            public const String MESSAGE_IDENTIFIER = "MESSAGEIDENTIFIER";
            public const String ENTITY_STATUS = "STATUS";
        }

        public ServerIdentifier ServerIdentity { set; get; }
    }
}
