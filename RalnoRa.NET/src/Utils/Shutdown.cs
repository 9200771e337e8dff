using System;

namespace RalnoRa.Utils
{
    public class ShutDownRequestEventArgs : EventArgs
    {
        public string Message { get; set; }
        public bool ShowMessage { get; set; }
        public bool Restart { get; set; }
        public bool Force { get; set; }
    }

    /// <summary>
    /// Asks the program's shell to close (after work that needs every terminal restarted). The
    /// request goes to the subscribers of ShutDownRequest; with none it is only written to the log.
    /// </summary>
    public static class Shutdown
    {
        public static event EventHandler<ShutDownRequestEventArgs> ShutDownRequest;

        public static void OnShutDownRequest(string message, bool showMessage, bool restart, bool force)
        {
            Log.Write("Shutdown requested: " + message);

            var handler = ShutDownRequest;
            if (handler != null)
            {
                handler(null, new ShutDownRequestEventArgs
                {
                    Message = message,
                    ShowMessage = showMessage,
                    Restart = restart,
                    Force = force
                });
            }
        }
    }
}
