using System.Collections.Generic;

namespace RalnoRa.Service.Safe.Client
{
    /// <summary>
    /// What a WithHttpInfo call returns: the HTTP status code and headers of the reply together
    /// with the data read from its body.
    /// </summary>
    public class ApiResponse<T>
    {
        public int StatusCode { get; private set; }

        public IDictionary<string, string> Headers { get; private set; }

        public T Data { get; private set; }

        public ApiResponse(int statusCode, IDictionary<string, string> headers, T data)
        {
            StatusCode = statusCode;
            Headers = headers;
            Data = data;
        }
    }
}
