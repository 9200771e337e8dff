/*
 * Wraps the result of a settings lookup: a success flag, error text, a status code, a free-form
 * report list, and the SIBSSettings payload in Data.
 */
using System;
using System.Collections.Generic;

namespace RalnoRa.Entities.SIBS
{
    public class SIBSSettingsResponse
    {
        public Boolean Success { get; set; }
        public String ErrorMessage { get; set; }
        public SIBSSettings Data { get; set; }
        public Int32 StatusCode { get; set; }
        public List<object> Report { get; set; }
    }
}
