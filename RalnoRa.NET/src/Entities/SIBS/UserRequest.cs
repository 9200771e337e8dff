/*
 * Carries the UserName, Vat and Password values of a user request.
 */
using System;

namespace RalnoRa.Entities.SIBS
{
    public class UserRequest
    {
        public String UserName { get; set; }
        public String Vat { get; set; }
        public String Password { get; set; }
    }
}
