/*
 * Result of a request: a numeric response code, the response text and an error description.
 */
namespace RalnoRa.Entities
{
    public class RequestResponse
    {
        public RequestResponse() { }

        public int ResponseCode { get; set; }

        public string Response { get; set; }

        public string ErrorDescription { get; set; }

    }
}
