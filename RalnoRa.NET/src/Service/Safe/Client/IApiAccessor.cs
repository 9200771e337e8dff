/*
 * Exposes a settable Configuration and ExceptionFactory plus GetBasePath.
 */
namespace RalnoRa.Service.Safe.Client
{
    public interface IApiAccessor
    {
        Configuration Configuration { get; set; }

        string GetBasePath();

        ExceptionFactory ExceptionFactory { get; set; }
    }
}
