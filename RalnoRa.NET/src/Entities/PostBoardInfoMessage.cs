/*
 * Converts a BoardInfo to a POSTBOARDCONTENT message and back. MakeDeliverable serializes Info as
 * indented camel-case JSON and Base64-encodes it under BOARDINFO. It caches the built string for
 * ToMessageString and wraps this instance in a DeliverableMessage. ParseMessage finds BOARDINFO
 * and reverses the encoding onto a new instance.
 */
using Newtonsoft.Json;
using System;
using System.Text;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    public class PostBoardInfoMessage : INetworkMessage
    {
        public static class Grammar
        {
            public const string POST_BOARD_CONTENT_IDENTIFIER = "POSTBOARDCONTENT";
            public const string BOARD_INFO_PARAMETER = "BOARDINFO";
        }

        public BoardInfo Info;
        /// <summary>
        /// Null until MakeDeliverable runs.
        /// </summary>
        private string messageString { get; set; }

        public string ToMessageString()
        {
           return messageString;
        }

        public static PostBoardInfoMessage Parse(string networkMessage)
        {
            // ParseMessage writes into a new object, not the receiver, so the instance created
            // here is only a way to call it.
            return (PostBoardInfoMessage)new PostBoardInfoMessage().ParseMessage(networkMessage);
        }

        public DeliverableMessage MakeDeliverable()
        {
            DeliverableMessage obj = new DeliverableMessage();

            NetworkMessageBuilder mb = new NetworkMessageBuilder();
            // Convert.ChangeType passes Info through unchanged when its runtime type is exactly
            // BoardInfo.
            string boardInfoString = JsonConvert.SerializeObject(Convert.ChangeType(Info, typeof(BoardInfo)), Formatting.Indented, new JsonSerializerSettings
            {
                ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver()
            });
            boardInfoString = Convert.ToBase64String(Encoding.UTF8.GetBytes(boardInfoString));
            mb.IdentifyMessage(Grammar.POST_BOARD_CONTENT_IDENTIFIER);
            mb.AddMessageParameter(Grammar.BOARD_INFO_PARAMETER, boardInfoString);
            messageString = mb.ToString();
            obj.AddMessage(typeof(PostBoardInfoMessage), this);
            return obj; 
        }

        public INetworkMessage ParseMessage(string messageToParse)
        {
            string content = "";

            PostBoardInfoMessage tm = new PostBoardInfoMessage();
            string[] parameters = NetworkMessageUtils.GetMessageParameters(messageToParse);
            for (int i = 0; i < parameters.Length; i++)
            {
                string[] keyValue;
                try
                {
                    // Parameters whose split throws, and pairs with fewer than two parts, are
                    // skipped. Every key other than BOARDINFO is ignored, and a repeated BOARDINFO
                    // keeps the last value.
                    keyValue = NetworkMessageUtils.GetMessageKeyValue(parameters[i]);
                }
                catch
                {
                    continue;
                }
                if (keyValue.Length >= 2)
                {
                    if (keyValue[0] == Grammar.BOARD_INFO_PARAMETER)
                    {
                        content = keyValue[1];
                    }
                }
            }
            // Without BOARDINFO the caller gets a default instance with Info null.
            if (content == "")
            {
                return new PostBoardInfoMessage();
            }
            try
            {
                byte[] info = Convert.FromBase64String(content);
                content = Encoding.UTF8.GetString(info);
                tm.Info = (BoardInfo)JsonConvert.DeserializeObject(content, typeof(BoardInfo));
                
            }
            catch (Exception)
            {
                // Bad Base64, or JSON that does not fit BoardInfo, yields Info null instead of an
                // exception.
                tm.Info = null;
            }
            return tm;
        }

        public void DoWork(object sender)
        {
        }
    }

}
