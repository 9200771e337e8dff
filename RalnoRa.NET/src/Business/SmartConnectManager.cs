using RalnoRa.Utils;

namespace RalnoRa.Business
{
    /// <summary>
    /// Stand-in for the smart-connect listener, which waits for the mobile devices whose credentials are stored
    /// (MyXDCredentials) to announce themselves on the network. The devices and their protocol are not part of
    /// this program, so it listens for none and only logs that it was asked to.
    /// </summary>
    public class SmartConnectManager
    {
        public void ListenForDevicesWithCredentials()
        {
            Log.Write("Smart connect: listening for devices is not part of this build.");
        }
    }
}
