/*
 * Carries the URL parts of a Glovo call; JsonIgnore keeps Id, Limit and Offset out of serialized
 * request bodies.
 */
namespace RalnoRa.Business.Glovo
{
    class GlovoPost
    {
        [Newtonsoft.Json.JsonIgnore]
        public string Id { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public int Limit { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public int Offset { get; set; }
    }
}
