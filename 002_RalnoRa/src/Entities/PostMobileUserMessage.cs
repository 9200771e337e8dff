using Newtonsoft.Json;
using System;
using System.Text;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    /// <summary>
    /// Carries one employee as the handheld sees it and the token of the device, encoded like the
    /// other device messages (JSON in Base64 under MOBILEUSER).
    /// </summary>
    public class PostMobileUserMessage : INetworkMessage
    {
        private string messageString;

        public MobileUser MobileUser { set; get; }

        public string Token;

        public static class Grammar
        {
            public const string POST_MOBILEUSER_IDENTIFIER = "POSTMOBILEUSER";
            public const string MOBILEUSER_PARAMETER = "MOBILEUSER";
        }

        public string ToMessageString()
        {
            return messageString;
        }

        public static PostMobileUserMessage Parse(string networkMessage)
        {
            return (PostMobileUserMessage)new PostMobileUserMessage().ParseMessage(networkMessage);
        }

        public DeliverableMessage MakeDeliverable()
        {
            var deliverable = new DeliverableMessage();
            var userJSON = Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(MobileUser)));
            var messageBuilder = new NetworkMessageBuilder();
            messageBuilder.IdentifyMessage(Grammar.POST_MOBILEUSER_IDENTIFIER);
            messageBuilder.AddMessageParameter(Grammar.MOBILEUSER_PARAMETER, userJSON);
            messageBuilder.AddMessageParameter("TOKEN", Token);
            messageString = messageBuilder.ToString();
            deliverable.AddMessage(typeof(PostMobileUserMessage), this);
            return deliverable;
        }

        /// <summary>
        /// Unreadable parameters are skipped; a bad user payload leaves MobileUser null.
        /// </summary>
        public INetworkMessage ParseMessage(string messageToParse)
        {
            var messageToReturn = new PostMobileUserMessage();
            string userAsJSON = "";
            foreach (var parameter in NetworkMessageUtils.GetMessageParameters(messageToParse))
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
                    case Grammar.MOBILEUSER_PARAMETER:
                        userAsJSON = keyValue[1];
                        break;
                    case "TOKEN":
                        messageToReturn.Token = keyValue[1];
                        break;
                }
            }
            if (userAsJSON == "")
            {
                return messageToReturn;
            }
            try
            {
                userAsJSON = Encoding.UTF8.GetString(Convert.FromBase64String(userAsJSON));
                messageToReturn.MobileUser = JsonConvert.DeserializeObject<MobileUser>(userAsJSON);
            }
            catch (Exception)
            {
                messageToReturn.MobileUser = null;
            }
            return messageToReturn;
        }

        /// <summary>
        /// The handheld reads the user it gets; nothing is done on arrival.
        /// </summary>
        public void DoWork(object sender)
        {
        }
    }
}
