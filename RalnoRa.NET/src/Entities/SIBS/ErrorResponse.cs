/*
 * Models an error reply: a numeric status code plus a list of reports, each carrying one message
 * text.
 */
using System.Collections.Generic;

namespace RalnoRa.Entities.SIBS
{
    public class ErrorResponse
    {
        public int StatusCode { get; set; }
        public List<ErrorReport> Report { get; set; }
    }

    public class ErrorReport
    {
        public string Message { get; set; }
    }
}
