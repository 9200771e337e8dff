/*
 * Asks other peers whether an entity, given by type and key, is being edited, and gathers their
 * answers. MakeDeliverable encodes an identifier GUID, the entity type's assembly-qualified name,
 * the key and the sender's identity. On the receiver, ParseMessage rebuilds them and DoWork, when
 * run by a DataSyncService and a syncer exists for the type, asks the service's CheckEntityEdition
 * handler and sends an EntityCheckResponseMessage carrying the same GUID back to the sender. On
 * the sender, AddResponse stores replies and, on the first positive one, stops further processing
 * and raises ResponseReceived.
 */
using System;
using System.Collections.Generic;
using System.Text;
using RalnoRa.DataSync;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    /// <summary>
    /// DoWork fills in the type and key, passes this to the CheckEntityEdition handler, then reads
    /// InEdition back after the call.
    /// </summary>
    public class CheckEntityEditionArgs : EventArgs
    {
        /// <summary>
        /// Stays false unless a handler sets it, so with no handler attached the reply reports the
        /// entity as not in edition.
        /// </summary>
        public bool InEdition { get; set; }
        public Type EntityType { get; set; }
        public object EntityKeyId { get; set; }
    }

    public class EntityCheckMessage : INetworkMessage, ISynchronousNetworkMessage
    {
        bool _requiresResponse = false;
        /// <summary>
        /// Receives every response passed to AddResponse, positive or not.
        /// </summary>
        List<object> _responseList;
        string _messageString;

        public Type EntityType { get; set; }
        public object EntityKey { get; set; }
        public Guid Identifier { get; set; }
        public ServerIdentifier ServerIdentity { get; set; }

        /// <summary>
        /// Each instance gets a fresh GUID and the local identity; ParseMessage sets both from the
        /// incoming text instead.
        /// </summary>
        public EntityCheckMessage()
        {
            Identifier = Guid.NewGuid();
            ServerIdentity = Utils.NetworkSyncUtils.MakeSelfIdentifier(false);
            _responseList = new List<object>();
        }

        /// <summary>
        /// Turns false on the first positive response and is never reset.
        /// </summary>
        bool _continueProcessing = true;

        ~EntityCheckMessage()
        {
            ResponseReceived = null;
        }

        public string ToMessageString()
        {
            return _messageString;
        }

        public DeliverableMessage MakeDeliverable()
        {
            DeliverableMessage msg = new DeliverableMessage();

            // Refreshed before encoding so replies are addressed back to this process.
            ServerIdentity = Utils.NetworkSyncUtils.MakeSelfIdentifier(false);
            string serverIdentifierParam = Newtonsoft.Json.JsonConvert.SerializeObject(ServerIdentity);
            serverIdentifierParam = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(serverIdentifierParam));

            StringBuilder toPassMessage = new StringBuilder();
            toPassMessage.Append(Grammar.MESSAGE_IDENTIFIER);
            toPassMessage.Append("[EQ]");
            // The full text reads "IDENTIFIER[EQ]<guid>[NP]ENTITYTYPE[EQ]<type
            // name>[NP]ENTITYKEY[EQ]<key>[NP]SERVERIDENTIFIER[EQ]<base64>".
            toPassMessage.Append(Identifier);
            toPassMessage.Append("[NP]");
            toPassMessage.Append(Grammar.ENTITY_TYPE);
            toPassMessage.Append("[EQ]");
            // Assembly-qualified so Type.GetType on the receiver can load types from other
            // assemblies; EntityType must be set, or this line throws.
            toPassMessage.Append(EntityType.AssemblyQualifiedName);
            toPassMessage.Append("[NP]");
            toPassMessage.Append(Grammar.ENTITY_KEY);
            toPassMessage.Append("[EQ]");
            // The key is written through its ToString and comes back as a string, so a numeric key
            // 42 arrives as "42".
            toPassMessage.Append(EntityKey);
            toPassMessage.Append("[NP]");
            toPassMessage.Append("SERVERIDENTIFIER");
            toPassMessage.Append("[EQ]");
            toPassMessage.Append(serverIdentifierParam);

            _messageString = toPassMessage.ToString();

            msg.AddMessage(typeof(EntityCheckMessage), this);

            return msg;
        }

        public INetworkMessage ParseMessage(string messageToParse)
        {
            string typeStr = "";
            string keyStr = "";
            string identifierStr = "";
            string serverIdentityStr = "";

            EntityCheckMessage ecm = new EntityCheckMessage();

            string[] vals = Utils.NetworkMessageUtils.GetMessageParameters(messageToParse);
            if (vals != null)
            {
                // Starts at 0, unlike CheckTerminalMessage, because the IDENTIFIER pair is written
                // first.
                for (int i = 0; i < vals.Length; i++)
                {
                    string[] keyVal;
                    try
                    {
                        keyVal = Utils.NetworkMessageUtils.GetMessageKeyValue(vals[i]);
                    }
                    catch
                    {
                        continue;
                    }

                    // Entries without a value part are skipped.
                    if (keyVal != null && keyVal.Length > 1)
                    {
                        switch (keyVal[0])
                        {
                            case Grammar.ENTITY_TYPE:
                                typeStr = keyVal[1];
                                break;
                            case Grammar.ENTITY_KEY:
                                keyStr = keyVal[1];
                                break;
                            case Grammar.MESSAGE_IDENTIFIER:
                                identifierStr = keyVal[1];
                                break;
                            case "SERVERIDENTIFIER":
                                serverIdentityStr = keyVal[1];
                                break;
                        }
                    }
                }
            }

            // Type, key and identifier are required; SERVERIDENTIFIER is not checked here and is
            // decoded in the try block below.
            if (typeStr == "" || keyStr == "" || identifierStr == "")
            {
                // Incomplete input yields a fresh instance with a new GUID and the local identity,
                // not an error.
                return new EntityCheckMessage();
            }

            // Type.GetType returns null when the type cannot be loaded, leaving EntityType null.
            ecm.EntityType = Type.GetType(typeStr);
            ecm.EntityKey = keyStr;

            // A bad GUID, bad base64 or bad JSON discards the whole parse and returns a blank
            // instance.
            try
            {
                ecm.Identifier = Guid.Parse(identifierStr);

                byte[] converter = System.Convert.FromBase64String(serverIdentityStr);

                serverIdentityStr = System.Text.Encoding.UTF8.GetString(converter);

                ecm.ServerIdentity = Newtonsoft.Json.JsonConvert.DeserializeObject<ServerIdentifier>(serverIdentityStr);
            }
            catch(Exception)
            {
                return new EntityCheckMessage();
            }

            return ecm;
        }

        public static EntityCheckMessage Parse(string networkMessage)
        {
            return new EntityCheckMessage().ParseMessage(networkMessage) as EntityCheckMessage;
        }

        public bool RequiresResponse { get { return _requiresResponse; } set { _requiresResponse = value; } }

        public void RaiseResponse(bool Status)
        {
            // Raises the event with no response message attached.
            RaiseResponse(Status, null);
        }

        private void RaiseResponse(bool Status, INetworkMessageResponse msg)
        {
            // With no subscribers nothing happens.
            if (this.ResponseReceived != null)
            {
                ResponseReceivedEventArgs args = new ResponseReceivedEventArgs();
                args.Status = Status;
                args.ResponseMessage = msg;

                this.ResponseReceived(this, args);
            }
        }

        public event EventHandler<ResponseReceivedEventArgs> ResponseReceived;

        public void AddResponse(INetworkMessageResponse response)
        {
            _responseList.Add(response);

            // Only a true Status ends processing; false answers are only stored, so the sender
            // keeps waiting for other peers.
            if ((response as EntityCheckResponseMessage).Status == true)
            {
                _continueProcessing = false;
                RaiseResponse(true, response);
            }
        }

        public void DoWork(object sender)
        {
            // When run by any other sender, nothing is done and no reply is sent.
            if (sender is DataSyncService)
            {
                var serv = sender as DataSyncService;
                bool syncEnabled = false;
                // The syncer lookup decides whether this type takes part in sync; a type without
                // one gets no reply at all.
                Utils.DataSync.CheckAndFillSyncerDictionary(EntityType);
                Type syncerForType = Utils.DataSync.GetSyncerTypeFor(EntityType);
                if (syncerForType != null)
                {
                    syncEnabled = true;
                }

                if (syncEnabled)
                {
                    CheckEntityEditionArgs args = new CheckEntityEditionArgs();
                    args.EntityKeyId = EntityKey;
                    args.EntityType = EntityType;

                    if(serv.CheckEntityEdition != null)
                    {
                        // The handler runs synchronously, so InEdition is already set when the
                        // response is built below.
                        serv.CheckEntityEdition(this, args);
                    }

                    EntityCheckResponseMessage response = new EntityCheckResponseMessage();
                    // Echoing Identifier lets the original sender match this reply to its request.
                    response.MessageIdentifier = Identifier;
                    response.Status = args.InEdition;

                    Utils.DataSync.DefaultClient.SendIndividualMessage(ServerIdentity, response.MakeDeliverable(), false);
                }
            }
        }

        /// <summary>
        /// Becomes false after the first positive response arrives through AddResponse.
        /// </summary>
        public bool ContinueProcessing { get { return _continueProcessing; } }

        public static class Grammar
        {
            /// <summary>
            /// Identificador del mensaje de verificación. Nos ayuda al procesar las respuestas.
            /// </summary>
            public const string MESSAGE_IDENTIFIER = "IDENTIFIER";
            /// <summary>
            /// Tipo del dato del mensaje recibido.
            /// </summary>
            public const string ENTITY_TYPE = "ENTITYTYPE";
            /// <summary>
            /// Llave primaria del dato recibido.
            /// </summary>
            public const string ENTITY_KEY = "ENTITYKEY";
        }
    }
}
