// Stand-in for a Dallas key reader on a serial port (RalnoRa.NET's PosDevices/DallasKey.cs): a pseudo-terminal whose other
// end, PortName, DallasKey opens. Present(serial) sends what the reader sends when a key touches it (the preamble,
// the key's serial number, the postamble); Remove() sends the removal frame. Both wait until the port is opened and set
// up (its line settings no longer canonical), so nothing sent is lost or translated before the program reads it.
// Open the port as CheckoutScale.UseAsSerialPort() allows. It is started in-process by the tests.
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Stubs.CheckoutScale
{
    public class DallasKeyReader : IDisposable
    {
        [DllImport("libc", SetLastError = true)] private static extern int posix_openpt(int flags);
        [DllImport("libc")] private static extern int grantpt(int fd);
        [DllImport("libc")] private static extern int unlockpt(int fd);
        [DllImport("libc")] private static extern IntPtr ptsname(int fd);
        [DllImport("libc")] private static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc")] private static extern int write(int fd, byte[] buffer, int count);
        [DllImport("libc")] private static extern int close(int fd);

        private const int ReadWrite = 2, NoControllingTerminal = 0x100, Canonical = 0x2;
        private readonly int _master;
        private readonly string _preAmble, _postAmble, _removeData;

        public string PortName { get; }

        public DallasKeyReader(string preAmble, string postAmble, string removeData)
        {
            _preAmble = preAmble;
            _postAmble = postAmble;
            _removeData = removeData;
            _master = posix_openpt(ReadWrite | NoControllingTerminal);
            if (_master < 0 || grantpt(_master) != 0 || unlockpt(_master) != 0)
            {
                throw new InvalidOperationException("no pseudo-terminal: errno " + Marshal.GetLastWin32Error());
            }
            PortName = Marshal.PtrToStringAnsi(ptsname(_master));
        }

        public void Present(string serialNumber)
        {
            Send(_preAmble + serialNumber + _postAmble);
        }

        public void Remove()
        {
            Send(_removeData);
        }

        // Sends the bytes as they are, e.g. part of a frame, as a reader does when a frame comes in pieces.
        public void Send(string frame)
        {
            // The master end reads the terminal's settings; c_lflag is the fourth 32-bit field.
            var termios = new byte[64];
            for (int i = 0; i < 500 && (tcgetattr(_master, termios) != 0 || (BitConverter.ToInt32(termios, 12) & Canonical) != 0); i++)
            {
                Thread.Sleep(10);
            }
            byte[] bytes = Encoding.ASCII.GetBytes(frame);
            write(_master, bytes, bytes.Length);
        }

        public void Dispose()
        {
            close(_master);
        }
    }
}
