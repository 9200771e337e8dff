namespace RalnoRa.Entities
{
    /// <summary>
    /// Carries one employee as the handheld sees it and the token of the device, encoded like the
    /// other device messages (JSON in Base64 under MOBILEUSER). The handheld reads the user it
    /// gets; nothing is done on arrival.
    /// </summary>
    public class PostMobileUserMessage : NetworkMessageBase
    {
        public MobileUser MobileUser { set; get; }

        public string Token;

        public static class Grammar
        {
            public const string POST_MOBILEUSER_IDENTIFIER = "POSTMOBILEUSER";
            public const string MOBILEUSER_PARAMETER = "MOBILEUSER";
        }

        public override DeliverableMessage MakeDeliverable()
        {
            return MakeDeliverable(Grammar.POST_MOBILEUSER_IDENTIFIER, Grammar.MOBILEUSER_PARAMETER, ToBase64Json(MobileUser), "TOKEN", Token);
        }

        /// <summary>
        /// Unreadable parameters are skipped; a bad user payload leaves MobileUser null.
        /// </summary>
        public override INetworkMessage ParseMessage(string messageToParse)
        {
            var messageToReturn = new PostMobileUserMessage();
            string userAsJSON = "";
            ReadParameters(messageToParse, (key, value) =>
            {
                switch (key)
                {
                    case Grammar.MOBILEUSER_PARAMETER:
                        userAsJSON = value;
                        break;
                    case "TOKEN":
                        messageToReturn.Token = value;
                        break;
                }
            });
            messageToReturn.MobileUser = FromBase64Json<MobileUser>(userAsJSON);
            return messageToReturn;
        }
    }
}
