/*
 * Wraps a mobile board and an employee number for sending as a POSTMOBILEBOARD message, and reads
 * such a message back. MakeDeliverable writes the board as Base64-wrapped JSON together with
 * USERID and TOKEN, and ParseMessage reverses this into a new instance. The static methods build
 * bare success and failure replies whose names come from Grammar.
 */
using Newtonsoft.Json;
using System;
using System.Text;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    public class PostMobileBoardMessage : INetworkMessage
    {
        /// <summary>
        /// Set only by MakeDeliverable; ToMessageString returns null before that.
        /// </summary>
        private string messageString;

        public MobileBoard MobileBoard { set; get; }

        /// <summary>
        /// Sent as USERID in decimal text; for example 42 becomes "42", and ParseMessage reads back
        /// 42.
        /// </summary>
        public int Employee;

        public string Token;

        public static class Grammar
        {
            public const string POST_MOBILEBOARD_IDENTIFIER = "POSTMOBILEBOARD";
            public const string MOBILEBOARD_PARAMETER = "MOBILEBOARD";
            public const string MOBILEBOARD_SYNC_COMPLETED = "MOBILEBOARDSYNCSUCCESS";
            public const string MOBILEBOARD_SYNC_FAILED = "MOBILEBOARDSYNCFAILED";
        }

        public string ToMessageString()
        {
            return messageString;
        }

        /// <summary>
        /// The instance created here only gives access to ParseMessage; the returned object is a
        /// different, new instance.
        /// </summary>
        public static PostMobileBoardMessage Parse(string networkMessage)
        {
            var networkDocument = new PostMobileBoardMessage();
            return (PostMobileBoardMessage)networkDocument.ParseMessage(networkMessage);
        }

        public DeliverableMessage MakeDeliverable()
        {
            var deliverable = new DeliverableMessage();
            // The board goes to JSON, then UTF-8 bytes, then Base64; ParseMessage decodes in the
            // opposite order.
            var documentJSON = JsonConvert.SerializeObject(MobileBoard);
            documentJSON = Convert.ToBase64String(Encoding.UTF8.GetBytes(documentJSON));
            var messageBuilder = new NetworkMessageBuilder();
            messageBuilder.IdentifyMessage(Grammar.POST_MOBILEBOARD_IDENTIFIER);
            messageBuilder.AddMessageParameter(Grammar.MOBILEBOARD_PARAMETER, documentJSON);
            messageBuilder.AddMessageParameter("USERID", Employee.ToString());
            messageBuilder.AddMessageParameter("TOKEN", Token);
            messageString = messageBuilder.ToString();
            // Registered under this class; whoever reads the deliverable sees that type.
            deliverable.AddMessage(typeof(PostMobileBoardMessage), this);
            return deliverable;
        }

        public INetworkMessage ParseMessage(string messageToParse)
        {
            // Parameters that cannot be split or lack a value are skipped and unknown keys are
            // ignored; for repeated keys the last value wins.
            var messageParameters = NetworkMessageUtils.GetMessageParameters(messageToParse);
            string mobileboardAsJSON = "";
            PostMobileBoardMessage messageToReturn = new PostMobileBoardMessage();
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
                    case Grammar.MOBILEBOARD_PARAMETER:
                        mobileboardAsJSON = keyValue[1];
                        break;
                    case "USERID":
                        // int.Parse sits outside any try, so a non-numeric USERID makes
                        // ParseMessage throw instead of skipping the parameter.
                        messageToReturn.Employee = int.Parse(keyValue[1]);
                        break;
                    case "TOKEN":
                        messageToReturn.Token = keyValue[1];
                        break;
                }
            }
            // With no board parameter the method returns an empty message, discarding the Employee
            // and Token already read.
            if (mobileboardAsJSON == "")
            {
                return new PostMobileBoardMessage();
            }
            // A decoding or JSON failure is caught and leaves MobileBoard null, while Employee and
            // Token stay set.
            try
            {
                var documentAsArray = Convert.FromBase64String(mobileboardAsJSON);
                mobileboardAsJSON = Encoding.UTF8.GetString(documentAsArray);
                messageToReturn.MobileBoard = JsonConvert.DeserializeObject<MobileBoard>(mobileboardAsJSON);
            }
            catch (Exception simEx)
            {
            }

            return messageToReturn;
        }

        /// <summary>
        /// Both replies carry only their identifier and no parameters.
        /// </summary>
        public static DeliverableMessage GetSyncSuccessMessage()
        {
            NetworkMessageBuilder builder = new NetworkMessageBuilder();

            builder.IdentifyMessage(Grammar.MOBILEBOARD_SYNC_COMPLETED);

            builder.EndMessage();

            return new DeliverableMessage(builder.ToString());
        }

        public static DeliverableMessage GetSyncFailureMessage()
        {
            NetworkMessageBuilder builder = new NetworkMessageBuilder();

            builder.IdentifyMessage(Grammar.MOBILEBOARD_SYNC_FAILED);

            builder.EndMessage();

            return new DeliverableMessage(builder.ToString());
        }

        public void DoWork(object sender)
        {

        }
    }

}
