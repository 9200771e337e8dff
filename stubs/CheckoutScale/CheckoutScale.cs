// Stand-in for a checkout scale of the DibaG kind on a serial port (RalnoRa.NET's PosDevices/CheckoutScales/DibaG.cs, scale
// type 5 of WeighingScaleManager): a pseudo-terminal whose other end, PortName, the driver opens as the terminal's
// trade balance port. Each ENQ (0x05) it reads is answered with a 15-character frame: STX, 'S', three blanks, the
// weight now on the scale in grams as 8 digits, ETX, CR. Weight is the load put on it (kilograms).
// Mono opens a serial port by setting its DTR/RTS modem lines, which a pseudo-terminal does not have ("Inappropriate
// ioctl for device"); UseAsSerialPort maps MonoPosixHelper's set_signal, in the calling process only, to libc's abs,
// which returns the descriptor (success) and touches nothing. It is started in-process by the tests.
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Stubs.CheckoutScale
{
    public class CheckoutScale : IDisposable
    {
        [DllImport("libc", SetLastError = true)] private static extern int posix_openpt(int flags);
        [DllImport("libc")] private static extern int grantpt(int fd);
        [DllImport("libc")] private static extern int unlockpt(int fd);
        [DllImport("libc")] private static extern IntPtr ptsname(int fd);
        [DllImport("libc")] private static extern int read(int fd, byte[] buffer, int count);
        [DllImport("libc")] private static extern int write(int fd, byte[] buffer, int count);
        [DllImport("libc")] private static extern int close(int fd);
        [DllImport("__Internal")] private static extern void mono_dllmap_insert(IntPtr image, string dll, string func, string tdll, string tfunc);

        private const int ReadWrite = 2, NoControllingTerminal = 0x100;
        private readonly int _master;
        private volatile bool _disposed;

        public decimal Weight { get; set; }
        public string PortName { get; }

        public static void UseAsSerialPort()
        {
            // The function's own entry first: each entry that names the library sends every other function to its target.
            mono_dllmap_insert(IntPtr.Zero, "MonoPosixHelper", "set_signal", "libc.so.6", "abs");
            mono_dllmap_insert(IntPtr.Zero, "MonoPosixHelper", null, "libMonoPosixHelper.so", null);
        }

        public CheckoutScale(decimal weight)
        {
            Weight = weight;
            _master = posix_openpt(ReadWrite | NoControllingTerminal);
            if (_master < 0 || grantpt(_master) != 0 || unlockpt(_master) != 0)
            {
                throw new InvalidOperationException("no pseudo-terminal: errno " + Marshal.GetLastWin32Error());
            }
            PortName = Marshal.PtrToStringAnsi(ptsname(_master));
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            var buffer = new byte[256];
            // The end is closed here, not in Dispose, so no read can land on a descriptor the number was given to again.
            while (!_disposed)
            {
                // Until the driver opens the port, and after it closes it, the master end reads nothing.
                int count = read(_master, buffer, buffer.Length);
                if (count <= 0)
                {
                    Thread.Sleep(20);
                    continue;
                }
                for (int i = 0; i < count; i++)
                {
                    if (buffer[i] == Request)
                    {
                        byte[] frame = Encoding.ASCII.GetBytes(Frame());
                        if (CharacterTime == 0)
                        {
                            write(_master, frame, frame.Length);
                        }
                        else
                        {
                            foreach (byte character in frame)
                            {
                                write(_master, new[] { character }, 1);
                                Thread.Sleep(CharacterTime);
                            }
                        }
                    }
                }
            }
            close(_master);
        }

        // What the driver sends to ask for the weight: ENQ, as DibaG does.
        protected virtual byte Request => 0x05;

        // Milliseconds between the characters of a frame, as a real line takes (about 1 at 9600 baud); a
        // pseudo-terminal has no line speed, so 0 sends the frame at once.
        protected virtual int CharacterTime => 0;

        // The DibaG frame; a scale of another kind that is asked the same way answers with its own.
        protected virtual string Frame()
        {
            return "\u0002S   " + ((long)(Weight * 1000)).ToString("00000000") + "\u0003\r";
        }

        public void Dispose()
        {
            _disposed = true;
        }
    }
}
