/*
 * Stops and starts the local XDWebAPI Windows service by application number, so its files can be
 * replaced during an update and the service resumed afterwards. KillApp and StartApp act only for
 * the AppDescriptor.XDWebAPI value and do nothing for any other number.
 */
using System;
using System.ServiceProcess;
using XDUpdaterLibrary;

namespace XDUpdaterClient
{
    public static class AppManagement
    {
        private static void KillXDWebAPI()
        {
            // Any exception is caught and ignored, including a missing service or the one-minute
            // wait running out, so the caller goes on whether or not the service stopped.
            try
            {
                ServiceController sc = new ServiceController("XDWebAPI");
                if (sc.Status.Equals(ServiceControllerStatus.Running))
                {
                    // Stop only asks the service to stop, so wait (a minute at most) until it has
                    // stopped and its files are free.
                    sc.Stop();
                    sc.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMinutes(1));
                }

                sc.Refresh();
            }
            catch (Exception)
            { }
        }

        private static void StartXDWebAPI()
        {
            try
            {
                ServiceController sc = new ServiceController("XDWebAPI");
                // Only a fully Stopped service is started; pending or paused states are left as
                // they are, and Start returns without waiting for Running.
                if (sc.Status.Equals(ServiceControllerStatus.Stopped))
                {
                    sc.Start();
                }

                sc.Refresh();
            }
            catch (Exception)
            { }
        }

        public static void KillApp(int app)
        {
            if (app == (int)AppDescriptor.XDWebAPI)
            {
                KillXDWebAPI();
            }
        }

        public static void StartApp(int app)
        {
            if (app == (int)AppDescriptor.XDWebAPI)
            {
                StartXDWebAPI();
            }
        }
    }
}
