/*
 * Holds the plain success flag and message returned by an account creation call.
 */
using System;

namespace RalnoRa.Entities.SIBS
{
    public class CreateAccountResponse
    {
        public Boolean Success { get; set; }
        public String Message { get; set; }
    }
}
