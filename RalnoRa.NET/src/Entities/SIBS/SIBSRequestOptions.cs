/*
 * Describes one outgoing REST call: the endpoint, the RestSharp HTTP method, and untyped header
 * and body objects.
 */
using System;
using System.Net;
using RestSharp;

namespace RalnoRa.Entities.SIBS
{
    public class SIBSRequestOptions
    {
        public String EndPoint { get; set; }
        public Method Method { get; set; }
        public Object Header { get; set; }
        public Object Data { get; set; }
    }
}
