/*
 * Sends a handheld's update to one item's availability and applies it on the receiving side.
 * MakeDeliverable packs the item and the sender's server identifier as separate Base64-wrapped
 * JSON values, along with USERID and TOKEN. ParseMessage unpacks them into a new instance. DoWork
 * checks both the identifier and the token, updates the matching entry in the global item list and
 * saves it. It then sends a success or failure reply to the address derived from Identifier.
 * MobileItem is the JSON shape of the item.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RalnoRa.Business;
using RalnoRa.Data.DeviceAuth;
using RalnoRa.Data;
using RalnoRa.Framework;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    public class PostMobileItemMessage : INetworkMessage
    {
        /// <summary>
        /// Filled by MakeDeliverable and returned by ToMessageString; it is null until then.
        /// </summary>
        private string messageString;

        public MobileItem MobileItem { set; get; }

        /// <summary>
        /// Both the server check in DoWork and the reply address come from this value.
        /// </summary>
        public MobileServerIdentifier Identifier { set; get; }

        /// <summary>
        /// Travels as USERID in decimal text.
        /// </summary>
        public int UserId;

        public string Token;

        public static class Grammar
        {
            public const string POST_MOBILEITEM_IDENTIFIER = "POSTMOBILEITEM";
            public const string MOBILEITEM_PARAMETER = "MOBILEITEM";
            public const string MOBILEITEM_SYNC_COMPLETED = "MOBILEITEMSYNCSUCCESS";
            public const string MOBILEITEM_SYNC_FAILED = "MOBILEITEMSYNCFAILED";
            public const string SERVER_IDENTIFIER = "SERVERIDENTIFIER";
        }

        public string ToMessageString()
        {
            return messageString;
        }

        /// <summary>
        /// Returns the object built inside ParseMessage, not the instance created here.
        /// </summary>
        public static PostMobileItemMessage Parse(string networkMessage)
        {
            var networkDocument = new PostMobileItemMessage();
            return (PostMobileItemMessage)networkDocument.ParseMessage(networkMessage);
        }

        /// <summary>
        /// SERVERIDENTIFIER is written here because ParseMessage and DoWork rely on it.
        /// </summary>
        public DeliverableMessage MakeDeliverable()
        {
            var deliverable = new DeliverableMessage();
            var documentJSON = JsonConvert.SerializeObject(MobileItem);
            documentJSON = Convert.ToBase64String(Encoding.UTF8.GetBytes(documentJSON));
            var messageBuilder = new NetworkMessageBuilder();
            messageBuilder.IdentifyMessage(Grammar.POST_MOBILEITEM_IDENTIFIER);
            messageBuilder.AddMessageParameter(Grammar.MOBILEITEM_PARAMETER, documentJSON);
            // The identifier gets the same JSON, UTF-8 and Base64 wrapping as the item, under its
            // own key.
            messageBuilder.AddMessageParameter(Grammar.SERVER_IDENTIFIER, Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(Identifier))));
            messageBuilder.AddMessageParameter("USERID", UserId.ToString());
            messageBuilder.AddMessageParameter("TOKEN", Token);
            messageString = messageBuilder.ToString();
            deliverable.AddMessage(typeof(PostMobileItemMessage), this);
            return deliverable;
        }

        public INetworkMessage ParseMessage(string messageToParse)
        {
            // Parameters that fail to split or have no value are skipped, unknown keys are
            // ignored, and a repeated key keeps its last value. A non-numeric USERID makes
            // int.Parse throw out of this method.
            var messageParameters = NetworkMessageUtils.GetMessageParameters(messageToParse);
            string mobileitemAsJSON = "";
            string identifierAsJson = "";
            PostMobileItemMessage messageToReturn = new PostMobileItemMessage();
            foreach (var parameter in messageParameters)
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
                if (keyValue.Length < 2)
                {
                    continue;
                }
                switch (keyValue[0])
                {
                    case Grammar.MOBILEITEM_PARAMETER:
                        mobileitemAsJSON = keyValue[1];
                        break;
                    case Grammar.SERVER_IDENTIFIER:
                        identifierAsJson = keyValue[1];
                        break;
                    case "USERID":
                        messageToReturn.UserId = int.Parse(keyValue[1]);
                        break;
                    case "TOKEN":
                        messageToReturn.Token = keyValue[1];
                        break;
                }
            }
            // Without an item the method returns an empty message, dropping the identifier, user
            // and token read above.
            if (mobileitemAsJSON == "")
            {
                return new PostMobileItemMessage();
            }
            // The item and the identifier are decoded in separate try blocks, so a bad item still
            // lets a good identifier through, and the other way round.
            try
            {
                var documentAsArray = Convert.FromBase64String(mobileitemAsJSON);
                mobileitemAsJSON = Encoding.UTF8.GetString(documentAsArray);
                messageToReturn.MobileItem = JsonConvert.DeserializeObject<MobileItem>(mobileitemAsJSON);
            }
            catch (Exception simEx)
            {
            }

            // A missing or undecodable identifier leaves Identifier null.
            try
            {
                var documentAsArray = Convert.FromBase64String(identifierAsJson);
                identifierAsJson = Encoding.UTF8.GetString(documentAsArray);
                messageToReturn.Identifier = JsonConvert.DeserializeObject<MobileServerIdentifier>(identifierAsJson);
            }
            catch (Exception simEx)
            {
            }

            return messageToReturn;
        }

        public static DeliverableMessage GetSyncSuccessMessage()
        {
            NetworkMessageBuilder builder = new NetworkMessageBuilder();

            builder.IdentifyMessage(Grammar.MOBILEITEM_SYNC_COMPLETED);

            builder.EndMessage();

            return new DeliverableMessage(builder.ToString());
        }

        public static DeliverableMessage GetSyncFailureMessage()
        {
            NetworkMessageBuilder builder = new NetworkMessageBuilder();

            builder.IdentifyMessage(Grammar.MOBILEITEM_SYNC_FAILED);

            builder.EndMessage();

            return new DeliverableMessage(builder.ToString());
        }

        public void DoWork(object sender)
        {
            // The client is created up front because every branch below ends in the single send at
            // the bottom.
            var isClient = new IPSyncClient();

            DeliverableMessage answer;

            // Both the sending server and the device token must pass; otherwise nothing is changed
            // and only the failure reply is sent.
            if (NetworkSyncUtils.ValidateServer(Identifier) && DeviceAuthenticationProvider.IsValid(Token))
            {
                try
                {
                    // The item is found by matching its KeyId with the received Id in the shared
                    // in-memory list, so the changes below apply to that shared object before it
                    // is saved.
                    var storedItem = GlobalVars.GlobalListItemBE.FirstOrDefault(x => x.KeyId == this.MobileItem.Id);

                    // Both branches clear the sales unavailability; only the
                    // temporary-unavailability flag follows the received time, set for any nonzero
                    // value and cleared for 0.
                    if (MobileItem.UnavailableUntil != 0)
                    {
                        storedItem.SetUnavailabilityTo(EDocumentType.Sales, false);
                        storedItem.SetTemporarySaleUnavailability(true);
                    }
                    else
                    {
                        storedItem.SetUnavailabilityTo(EDocumentType.Sales, false);
                        storedItem.SetTemporarySaleUnavailability(false);
                    }

                    // The stored time is then overwritten from the received Unix value, including
                    // 0 for an available item.
                    storedItem.UnavailableUntil = storedItem.UnavailableUntil.FromUnix(MobileItem.UnavailableUntil);

                    // The save result decides the reply; DataOperationsManager.OnUpdate is told
                    // about the item only when saving succeeded.
                    var storeAnswer = new ItemProvider().Save(storedItem, false);

                    if (storeAnswer)
                    {
                        DataOperationsManager.OnUpdate(storedItem);
                        answer = GetSyncSuccessMessage();
                    }
                    else
                        answer = GetSyncFailureMessage();
                }

                catch (Exception ex)
                {
                    // Any exception while updating or saving is not logged here and becomes the
                    // plain failure reply.
                    answer = GetSyncFailureMessage();
                }
            }
            else
            {
                answer = GetSyncFailureMessage();
            }

            // The reply goes to the address built from the received Identifier, not back over an
            // incoming stream.
            isClient.SendIndividualMessage(MobileServerIdentifier.ToIdentifier(Identifier), answer, false);
        }
    }

    /// <summary>
    /// An item as the handhelds get it (MobileItemSynchronizer) and send it back
    /// (PostMobileItemMessage). UnavailableUntil is a Unix time; 0 means available.
    /// </summary>
    public class MobileItem
    {
        /// <summary>
        /// Matched against KeyId in the global item list by PostMobileItemMessage.DoWork.
        /// </summary>
        public string Id { get; set; }
        public string Name { get; set; }
        public double PurchaseNetPrice { get; set; }
        public double RetailPrice1 { get; set; }
        public double RetailPrice2 { get; set; }
        public double RetailPrice3 { get; set; }
        public double RetailPrice4 { get; set; }
        public double RetailPrice5 { get; set; }
        public int Type { get; set; }
        public int FamilyId { get; set; }
        public bool GroupOnAccount { get; set; }
        public bool GroupOnOrders { get; set; }
        public string UnitOfSaleShortName { get; set; }
        public List<ItemAttribute> Attributes { get; set; }
        public int BatchTypeId { get; set; }
        public int SerialNumberTypeId { get; set; }
        public long UnavailableUntil { get; set; }
    }
}
