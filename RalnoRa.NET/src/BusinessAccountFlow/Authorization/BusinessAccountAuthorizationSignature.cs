/*
 * Pairs the acting user with the business account being opened.
 */
using RalnoRa.Entities;

namespace RalnoRa.BusinessAccountFlow.Authorization
{
    public class BusinessAccountAuthorizationSignature
    {
        public UserBE User { get; set; }
        public BusinessAccount BusinessAccount { get; set; }
    }
}
