/*
 * Returns a success flag, a message and the resulting User record.
 */
using System;

namespace RalnoRa.Entities.SIBS
{
    public class UserResponse
    {
        public Boolean Success { get; set; }
        public String Message { get; set; }
        public User User { get; set; }
    }
}
