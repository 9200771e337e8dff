/*
 * Shapes of the JSON body the client parses: a validity flag, a list of errors, and a Data text
 * that holds the token or the request id, depending on the call.
 */
using System;
using System.Collections.Generic;

namespace RalnoRa.Service.Jallanor {
    public class JallanorResponse {
        public Guid CorrelationId { get; set; }
        public bool IsValid { get; set; }
        public List<JallanorError> Errors { get; set; }
        public string Data { get; set; }
    }

    public class JallanorError {
        public string Code { get; set; }
        public string Field { get; set; }
        public List<string> Values { get; set; }
    }

}
