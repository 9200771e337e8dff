using RestSharp;

namespace RalnoRa.Entities.Guita
{
    // ReSharper disable once ClassNeverInstantiated.Global
    // ReSharper disable once UnusedAutoPropertyAccessor.Global
    public class RequestOptions
    {
        public string EndPoint { get; set; }
        public Method Method { get; set; }
        /// <summary>
        /// Header and Data are left untyped.
        /// </summary>
        public object Header { get; set; }
        public object Data { get; set; }
    }
}
