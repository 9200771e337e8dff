/*
 * Sends a typed list of objects as a POSTDATALIST message with paging numbers (SIZE, TOTALSIZE,
 * PART, LIMIT) and a sync version, and rebuilds the list on receipt. MakeDeliverable serializes
 * Object as List<ObjectType> to camel-case JSON, Base64-encodes it and writes ObjectType's name
 * beside it. ParseMessage resolves that name back to a Type and admits it only through
 * IsKnownListType. It then deserializes the payload into a List of that type. The element type
 * must therefore resolve by name on the receiving side.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    public class PostDataListMessage : INetworkMessage
    {
        public static class Grammar
        {
            public const string POST_DATALIST_IDENTIFIER = "POSTDATALIST";
            public const string DATALIST_OBJECTTYPE_PARAMETER = "OBJECTTYPE";
            public const string DATALIST_OBJECT_PARAMETER = "OBJECT";
            public const string DATALIST_SIZE_PARAMETER = "SIZE";
            public const string DATALIST_TOTALSIZE_PARAMETER = "TOTALSIZE";
            public const string DATALIST_PART_PARAMETER = "PART";
            public const string DATALIST_LIMIT_PARAMETER = "LIMIT";
        }

        /// <summary>
        /// Element type of the list, not the list type. It must be set before MakeDeliverable,
        /// which builds List&lt;ObjectType&gt; from it.
        /// </summary>
        public Type ObjectType { get; set; }
        /// <summary>
        /// Expected to be exactly a List&lt;ObjectType&gt; or null; see MakeDeliverable.
        /// </summary>
        public object Object { get; set; }
        public int SyncVersion { get; set; }
        public int Size { get; set; }
        public int TotalSize { get; set; }
        public int Part { get; set; }
        public int Limit { get; set; }
        
        public PostDataListMessage()
        {

        }
        /// <summary>
        /// Leaves SyncVersion and the paging values at 0.
        /// </summary>
        public PostDataListMessage(object obj, Type objectType)
            : this(obj, objectType, 0) //Overload
        {
        }

        /// <summary>
        /// Chains with syncVersion 0, so this overload carries paging values but no sync version.
        /// </summary>
        public PostDataListMessage(object obj, Type objectType, int size, int totalSize, int part, int limit)
            : this(obj, objectType, 0) //Overload
        {
            Size = size;
            TotalSize = totalSize;
            Part = part;
            Limit = limit;
        }

        public PostDataListMessage(object obj, Type objectType, int syncVersion)
        {
            this.Object = obj;
            this.ObjectType = objectType;
            this.SyncVersion = syncVersion;
        }

        string _messageString;
        public string ToMessageString()
        {
            return _messageString;
        }

        public static PostDataListMessage Parse(string networkMessage)
        {
            return (PostDataListMessage)new PostDataListMessage().ParseMessage(networkMessage);
        }

        public DeliverableMessage MakeDeliverable()
        {
            DeliverableMessage obj = new DeliverableMessage();
            //construct the type of our list
            Type listType = typeof(List<>).MakeGenericType(new Type[] { ObjectType });
            // Convert.ChangeType returns Object unchanged when its runtime type is exactly
            // List<ObjectType>. Null passes through and is written as the JSON text null, while an
            // array or any other collection type throws InvalidCastException here.
            string listJsonString = JsonConvert.SerializeObject(Convert.ChangeType(Object, listType), Formatting.Indented, new JsonSerializerSettings
            {
                ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver()
            });
            listJsonString = Convert.ToBase64String(Encoding.UTF8.GetBytes(listJsonString));

            NetworkMessageBuilder mb = new NetworkMessageBuilder();
            mb.IdentifyMessage(Grammar.POST_DATALIST_IDENTIFIER);
            mb.AddMessageParameter(Grammar.DATALIST_OBJECT_PARAMETER, listJsonString);
            // Type.ToString gives the full name without the assembly; for example, typeof(string)
            // yields "System.String". ParseMessage hands this name to Type.GetType, which finds
            // such names only in the calling assembly or the core library.
            mb.AddMessageParameter(Grammar.DATALIST_OBJECTTYPE_PARAMETER, ObjectType.ToString());
            mb.AddMessageParameter(Grammar.DATALIST_SIZE_PARAMETER, Size.ToString());
            mb.AddMessageParameter(Grammar.DATALIST_TOTALSIZE_PARAMETER, TotalSize.ToString());
            mb.AddMessageParameter(Grammar.DATALIST_PART_PARAMETER, Part.ToString());
            mb.AddMessageParameter(Grammar.DATALIST_LIMIT_PARAMETER, Limit.ToString());
            // SYNCVERSION is read back by ParseMessage into SyncVersion.
            mb.AddMessageParameter("SYNCVERSION", SyncVersion);
            _messageString = mb.ToString();
            obj.AddMessage(typeof(PostDataListMessage), this);
            return obj;
        }

        public INetworkMessage ParseMessage(string messageToParse)
        {
            string objectTypeString = "";
            string objJsonString = "";
            PostDataListMessage postDataListMsg = new PostDataListMessage();
            string[] parameters = NetworkMessageUtils.GetMessageParameters(messageToParse);
            for (int i = 0; i < parameters.Length; i++)
            {
                string[] keyValue;
                try
                {
                    keyValue = NetworkMessageUtils.GetMessageKeyValue(parameters[i]);
                }
                catch
                {
                    continue;
                }
                if (keyValue.Length >= 2)
                {
                    switch (keyValue[0])
                    {
                        case Grammar.DATALIST_OBJECTTYPE_PARAMETER:
                            objectTypeString = keyValue[1];
                            break;
                        case Grammar.DATALIST_OBJECT_PARAMETER:
                            objJsonString = keyValue[1];
                            break;
                        case Grammar.DATALIST_SIZE_PARAMETER:
                            // These int.Parse calls are outside any try, so a non-numeric paging
                            // or sync value throws out of ParseMessage.
                            postDataListMsg.Size = int.Parse(keyValue[1]);
                            break;
                        case Grammar.DATALIST_TOTALSIZE_PARAMETER:
                            postDataListMsg.TotalSize = int.Parse(keyValue[1]);
                            break;
                        case Grammar.DATALIST_PART_PARAMETER:
                            postDataListMsg.Part = int.Parse(keyValue[1]);
                            break;
                        case Grammar.DATALIST_LIMIT_PARAMETER:
                            postDataListMsg.Limit = int.Parse(keyValue[1]);
                            break;
                        case "SYNCVERSION":
                            postDataListMsg.SyncVersion = int.Parse(keyValue[1]);
                            break;
                    }
                }
            }
            // If either half is missing, the caller gets a default instance and any paging or sync
            // values already parsed are discarded.
            if (objectTypeString == "" || objJsonString == "")
            {
                return new PostDataListMessage();
            }
            // Type.GetType returns null for a name it cannot resolve.
            Type objectType = Type.GetType(objectTypeString);
            // Only element types accepted by IsKnownListType are kept. Otherwise ObjectType is
            // null, MakeGenericType below throws, and the catch leaves Object null too. Trace:
            // "System.String" resolves to string from the core library, passes, and the payload is
            // read as List<string>.
            postDataListMsg.ObjectType = IsKnownListType(objectType) ? objectType : null;
            try
            {
                byte[] data = Convert.FromBase64String(objJsonString);
                objJsonString = Encoding.UTF8.GetString(data);
                var listType = typeof(List<>).MakeGenericType(new Type[] { postDataListMsg.ObjectType });
                postDataListMsg.Object = JsonConvert.DeserializeObject(objJsonString, listType);
            }
            catch (Exception)
            {
                // Any Base64, JSON or type failure ends here, so callers must check Object for
                // null. ObjectType and the parsed numbers survive.
                postDataListMsg.Object = null;
            }
            
            return postDataListMsg;
        }

        /// <summary>
        /// Accepts a type only if it, each array element type and each generic argument, checked
        /// recursively, come from this assembly or the assembly that defines object. For example,
        /// int[] passes through its element int. A type from any other assembly, or one with such a
        /// generic argument, is refused.
        /// </summary>
        private static bool IsKnownListType(Type type)
        {
            if (type == null) return false;
            if (type.IsArray) return IsKnownListType(type.GetElementType());
            if (type.Assembly != typeof(PostDataListMessage).Assembly && type.Assembly != typeof(object).Assembly) return false;
            if (type.IsGenericType)
            {
                foreach (Type arg in type.GetGenericArguments())
                {
                    if (!IsKnownListType(arg)) return false;
                }
            }
            return true;
        }

        public void DoWork(object sender)
        { }
    }
}
