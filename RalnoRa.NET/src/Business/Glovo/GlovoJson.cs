/*
 * Gives GlovoComunication one untyped view of every Glovo call. The base class stores the Endpoint
 * and exposes Post, Serialize and Deserialize, and the generic subclass implements them with
 * Newtonsoft for request type T and response type K.
 */
using RalnoRa.Entities;

namespace RalnoRa.Business.Glovo
{
    abstract class GlovoJson
    {
        abstract internal GlovoPost Post { get; }

        abstract internal string Serialize();
        abstract internal bool Deserialize(string json);

        private Endpoint _endpoint;
        
        internal GlovoJson(Endpoint endpoint)
        {
            _endpoint = endpoint;
        }

        internal Endpoint EndpointType
        {
            get
            {
                return _endpoint;
            }
        }        
    }
    

    abstract class GlovoJson<T, K> : GlovoJson where T : GlovoPost
    {
        internal override GlovoPost Post
        {
            get
            {
                return Request;
            }

        }

        public T Request { get; protected set; }
        public K Response { get; protected set; }

        internal GlovoJson(Endpoint endpoint): base(endpoint)
        {
        }

        internal override string Serialize()
        {
            // A null Request yields an empty string, which is still sent as a zero-length body.
            if (Request != null)
            {
                return Newtonsoft.Json.JsonConvert.SerializeObject(Request);
            }
            return "";
        }
        /// <summary>
        /// Any parse error is swallowed and returns false, leaving Response as it was.
        /// </summary>
        internal override bool Deserialize(string json)
        {
            try
            {
                Response = Newtonsoft.Json.JsonConvert.DeserializeObject<K>(json);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
