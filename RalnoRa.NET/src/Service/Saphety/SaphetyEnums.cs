/*
 * Both enums set explicit values; Error is 3 in both, though the two enums are distinct types.
 */
namespace RalnoRa.Service.Saphety
{
    public enum IntegrationStatus
    {
        Sent = 0,
        Paid = 1,
        Received = 2,
        Error = 3,
        NotSent = 4,
        NotIntegrated = 5,
        Rejected = 6
    }

    public enum RequestStatus
    {
        Queued = 0,
        Starting = 1,
        Running = 2,
        Error = 3,
        Finished = 4
    }
}
