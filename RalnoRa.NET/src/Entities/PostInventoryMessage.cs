/*
 * Carries an inventory document from a handheld to this program and answers it. MakeDeliverable
 * turns Document into Base64-wrapped JSON inside a POSTINVENTORY message along with a TOKEN, and
 * ParseMessage reverses that into a new instance. DoWork then runs on the receiving side. It
 * checks the token, has a stock document manager build the count, saves it for some operation
 * types, and writes a success or failure reply to the network stream. The static Get... methods
 * build those replies using the result names held in Grammar.
 */
using Newtonsoft.Json;
using System;
using System.Net.Sockets;
using System.Text;
using RalnoRa.Business;
using RalnoRa.Data.DeviceAuth;
using RalnoRa.Framework;
using RalnoRa.License;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.Entities
{
    public class PostInventoryMessage : INetworkMessage
    {
        /// <summary>
        /// Holds the text built by MakeDeliverable; ToMessageString returns null until
        /// MakeDeliverable has run on this instance.
        /// </summary>
        private string _messageString;

        /// <summary>
        /// Stays null after parsing unless the INVENTORY parameter decodes to a document.
        /// </summary>
        public MobileDocument Document { get; set; }

        /// <summary>
        /// Sent and read as the TOKEN parameter; DoWork passes it to
        /// DeviceAuthenticationProvider.IsValid before touching any data.
        /// </summary>
        public string Token;

        /// <summary>
        /// Keywords of the message grammar: the identifier starts a request, the parameter name
        /// keys the document, and the two result names start the replies.
        /// </summary>
        public static class Grammar
        {
            public const string POST_INVENTORY_IDENTIFIER = "POSTINVENTORY";
            public const string DOCUMENT_PARAMETER = "INVENTORY";
            public const string DOCUMENT_SYNC_SUCCESS = "INVENTORYSYNCSUCCESS";
            public const string DOCUMENT_SYNC_FAILURE = "INVENTORYSYNCFAILED";
        }

        public string ToMessageString()
        {
            return _messageString;
        }

        /// <summary>
        /// The instance created here only gives access to ParseMessage, which builds and returns
        /// its own new object; the cast holds because every path in ParseMessage returns a
        /// PostInventoryMessage.
        /// </summary>
        public static PostInventoryMessage Parse(string networkMessage)
        {
            var networkDocument = new PostInventoryMessage();
            return (PostInventoryMessage)networkDocument.ParseMessage(networkMessage);
        }

        public DeliverableMessage MakeDeliverable()
        {
            var deliverable = new DeliverableMessage();

            // Encoding runs JSON, then UTF-8 bytes, then Base64, so the value holds only letters,
            // digits, '+', '/' and '='; ParseMessage undoes the steps in reverse order.
            var documentJSON = JsonConvert.SerializeObject(Document);
            documentJSON = Convert.ToBase64String(Encoding.UTF8.GetBytes(documentJSON));

            var messageBuilder = new RalnoRa.Utils.NetworkMessageBuilder();

            messageBuilder.IdentifyMessage(Grammar.POST_INVENTORY_IDENTIFIER);
            messageBuilder.AddMessageParameter(Grammar.DOCUMENT_PARAMETER, documentJSON);
            messageBuilder.AddMessageParameter("TOKEN", Token);
            // The text cached here is what ToMessageString later returns; the deliverable is given
            // this instance, not the string.
            _messageString = messageBuilder.ToString();

            deliverable.AddMessage(typeof(PostInventoryMessage), this);

            return deliverable;
        }

        public INetworkMessage ParseMessage(string messageToParse)
        {
            // Each parameter is split into key and value. One that cannot be split or has no value
            // is skipped, unknown keys are ignored, and a repeated key keeps its last value.
            var messageParameters = RalnoRa.Utils.NetworkMessageUtils.GetMessageParameters(messageToParse);

            string DocumentAsJSON = string.Empty;

            PostInventoryMessage messageToReturn = new PostInventoryMessage();

            foreach (var parameter in messageParameters)
            {
                string[] keyValue;
                try
                {
                    keyValue = RalnoRa.Utils.NetworkMessageUtils.GetMessageKeyValue(parameter);
                }
                catch
                {
                    continue;
                }
                if (keyValue.Length < 2)
                {
                    continue;
                }
                switch (keyValue[0])
                {
                    case Grammar.DOCUMENT_PARAMETER:
                        DocumentAsJSON = keyValue[1];
                        break;
                    case "TOKEN":
                        messageToReturn.Token = keyValue[1];
                        break;
                }
            }

            // Without a document the result is a fresh, empty message, so a TOKEN read above is
            // dropped too.
            if (string.IsNullOrEmpty(DocumentAsJSON))
            {
                return new PostInventoryMessage();
            }

            // Any failure in Base64, UTF-8 or JSON decoding is caught and ignored, leaving
            // Document null while Token is still returned.
            try
            {
                var documentAsArray = Convert.FromBase64String(DocumentAsJSON);
                DocumentAsJSON = Encoding.UTF8.GetString(documentAsArray);
                // Dates in the JSON are read as day-month-year separated by dashes.
                messageToReturn.Document = JsonConvert.DeserializeObject<MobileDocument>(DocumentAsJSON, new JsonSerializerSettings
                {
                    DateFormatString = "dd-MM-yyyy",
                    Formatting = Formatting.Indented
                });
            }
            catch (Exception simEx)
            {
            }

            return messageToReturn;
        }

        /// <summary>
        /// Reply for a known mobile error: ERRORID carries ex.Code and no description is sent.
        /// DoWork uses this when a token fails validation.
        /// </summary>
        public static DeliverableMessage GetSyncFailureMessage(MobileException ex)
        {
            RalnoRa.Utils.NetworkMessageBuilder builder = new RalnoRa.Utils.NetworkMessageBuilder();

            builder.IdentifyMessage(Grammar.DOCUMENT_SYNC_FAILURE);
            builder.AddMessageParameter("ERRORID", ex.Code);
            builder.EndMessage();

            return new RalnoRa.Entities.DeliverableMessage(builder.ToString());
        }

        /// <summary>
        /// Reply for any other exception. ERRORID is always the general sync error code. When the
        /// exception has a message, that message is sent as ERRORDESCRIPTION with the same UTF-8
        /// then Base64 wrapping used for documents.
        /// </summary>
        public static DeliverableMessage GetSyncFailureMessage(Exception ex)
        {
            RalnoRa.Utils.NetworkMessageBuilder builder = new RalnoRa.Utils.NetworkMessageBuilder();

            builder.IdentifyMessage(Grammar.DOCUMENT_SYNC_FAILURE);
            builder.AddMessageParameter("ERRORID", (int)RalnoRa.License.MobileServices.GeneralSyncError);
            if (ex.Message != null)
            {
                string encodedMessage = Convert.ToBase64String(Encoding.UTF8.GetBytes(ex.Message));
                builder.AddMessageParameter("ERRORDESCRIPTION", encodedMessage);
            }
            builder.EndMessage();

            return new RalnoRa.Entities.DeliverableMessage(builder.ToString());
        }

        /// <summary>
        /// Bare failure reply that carries only the general sync error code.
        /// </summary>
        public static DeliverableMessage GetSyncFailureMessage()
        {
            RalnoRa.Utils.NetworkMessageBuilder builder = new RalnoRa.Utils.NetworkMessageBuilder();

            builder.IdentifyMessage(Grammar.DOCUMENT_SYNC_FAILURE);
            builder.AddMessageParameter("ERRORID", (int)RalnoRa.License.MobileServices.GeneralSyncError);
            builder.EndMessage();

            return new RalnoRa.Entities.DeliverableMessage(builder.ToString());
        }

        /// <summary>
        /// Success reply with no parameters.
        /// </summary>
        public static DeliverableMessage GetSyncSuccessMessage()
        {
            RalnoRa.Utils.NetworkMessageBuilder builder = new RalnoRa.Utils.NetworkMessageBuilder();

            builder.IdentifyMessage(Grammar.DOCUMENT_SYNC_SUCCESS);

            builder.EndMessage();

            return new RalnoRa.Entities.DeliverableMessage(builder.ToString());
        }

        /// <summary>
        /// Acts only when sender is a NetworkStream; any other sender gets no reply at all.
        /// </summary>
        public void DoWork(Object sender)
        {
            if (sender is NetworkStream)
            {
                NetworkStream server = sender as NetworkStream;
                // The token check comes first, so an unauthorized device gets the Unauthorized
                // code and nothing reaches the database.
                if (!DeviceAuthenticationProvider.IsValid(Token))
                {
                    var unauthorizedDeliverable = GetSyncFailureMessage(new MobileException(MobileServices.Unauthorized));
                    Utils.DataSync.sendResponse(server, unauthorizedDeliverable.PrepMessage);
                    return;
                }
                try
                {
                    // The manager works on a clone of the current database and is set up for stock
                    // documents.
                    var salesManager = new SalesDocumentManager(Data.Db.CurrentDatabase.Clone(), EDocumentType.Stock);

                    // Builds the count from the received document. A false result skips saving and
                    // leads to the failure reply that names the document.
                    bool success = salesManager.GenerateInventoryCount(Document);

                    if (success)
                    {
                        // Only inventory and inventory adjustment are saved here; ENTRY and EXIT
                        // go straight to the success reply once GenerateInventoryCount returns
                        // true.
                        if (this.Document.Type == StockOperation.INVENTORY || this.Document.Type == StockOperation.ADJUST_INVENTORY)
                        {
                            if (!salesManager.Save())
                            {
                                success = false;
                                // Throwing sends control to the catch below, which logs the error
                                // and replies with this translated text as ERRORDESCRIPTION.
                                throw new Exception(RalnoRa.Utils.Localization.Language.Translate(41014));
                            }
                        }
                    }

                    if (success)
                    {

                        // The reply goes out before the background update, the module log and the
                        // local notice below.
                        var successDeliverable = GetSyncSuccessMessage();

                        Utils.DataSync.sendResponse(server, successDeliverable.PrepMessage);

                        // Sync and module-use updates run on a separate thread that is started but
                        // not joined, so DoWork does not wait for it.
                        var updateThread = new System.Threading.Thread(delegate ()
                        {
                            var myXD = new MyXD();
                            myXD.UpdateMobileSync();
                            myXD.UpdateUsedModules(LicenseModules.RemoteConnection);
                        });
                        updateThread.Start();

                        MyXDModuleLogger.Write(MyXDModuleLogger.Module.XDItems);

                        // Shows a local notice whose text depends on the operation type; a type
                        // not listed here shows nothing.
                        switch (this.Document.Type)
                        {
                            case StockOperation.INVENTORY: MessageDispatcher.ViewMessage(Language.Translate(41018), Language.Translate(41009)); break;
                            case StockOperation.ENTRY: MessageDispatcher.ViewMessage(Language.Translate(41018), Language.Translate(41010)); break;
                            case StockOperation.EXIT: MessageDispatcher.ViewMessage(Language.Translate(41018), Language.Translate(41011)); break;
                            case StockOperation.ADJUST_INVENTORY: MessageDispatcher.ViewMessage(Language.Translate(41018), Language.Translate(41012)); break;
                        }

                    }
                    else
                    {
                        // The translated text is followed directly by the document name. The
                        // Exception overload sends this with the general error code and a Base64
                        // description.
                        var invalidDeliverable = GetSyncFailureMessage(new Exception(Language.Translate(41013) + this.Document.Name));
                        Utils.DataSync.sendResponse(server, invalidDeliverable.PrepMessage);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from building, saving or replying above lands here; it is
                    // logged, and its message is sent back as a failure.
                    Log.Write(ex);
                    var failureDeliverable = GetSyncFailureMessage(ex);
                    Utils.DataSync.sendResponse(server, failureDeliverable.PrepMessage);
                }
            }
        }
    }
}
