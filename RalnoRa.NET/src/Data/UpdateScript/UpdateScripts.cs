using System;
using System.Collections.Generic;

namespace RalnoRa.Data.UpdateScript
{
    /// <summary>
    /// The update scripts in the order they run. XConfig.UpdateScript keeps the version of the last
    /// one that completed; each script runs once, when its version is above that.
    /// </summary>
    internal static class UpdateScripts
    {
        public static readonly IList<IUpdateScript> Scripts = new List<IUpdateScript>
        {
            new UpdateScript398(),
            new UpdateScript399(),
            new UpdateScript400(),
            new UpdateScript401(),
            new UpdateScript402(),
            new UpdateScript403(),
            new UpdateScript404(),
            new UpdateScript405()
        }.AsReadOnly();
    }

    /// <summary>
    /// Thrown by an update script whose failure must stop the start, not only the scripts after it.
    /// </summary>
    public class CriticalUpdateScriptException : Exception
    {
        public CriticalUpdateScriptException(string message) : base(message)
        {
        }

        public CriticalUpdateScriptException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
