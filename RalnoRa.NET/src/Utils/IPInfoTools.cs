using System;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;

namespace RalnoRa.Utils
{
    /// <summary>
    /// Network details that Mono does not give on Linux and macOS (the IPv4 mask of an interface),
    /// read from the system's own tools: "ip" on Linux, "ifconfig" on macOS.
    /// </summary>
    public static class IPInfoTools
    {
        /// <summary>
        /// The IPv4 mask of the interface in dotted form (e.g. "255.255.255.0"); empty when it
        /// cannot be read.
        /// </summary>
        public static string GetIPv4Mask(string interfaceName)
        {
            try
            {
                if (Platform.IsMac)
                {
                    // "inet 192.168.1.10 netmask 0xffffff00 broadcast ..."
                    Match hex = Regex.Match(Run("ifconfig", interfaceName), @"netmask\s+0x([0-9a-fA-F]{8})");
                    if (hex.Success)
                        return MaskFromBits(Convert.ToUInt32(hex.Groups[1].Value, 16));
                }
                else
                {
                    // "2: eth0    inet 192.168.1.10/24 brd ..."
                    Match prefix = Regex.Match(Run("ip", "-o -f inet addr show " + interfaceName), @"inet\s+[0-9.]+/(\d+)");
                    if (prefix.Success)
                    {
                        int length = int.Parse(prefix.Groups[1].Value);
                        uint bits = length == 0 ? 0 : uint.MaxValue << (32 - length);
                        return MaskFromBits(bits);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
            return string.Empty;
        }

        private static string MaskFromBits(uint bits)
        {
            return string.Join(".", new[] { 24, 16, 8, 0 }.Select(shift => ((bits >> shift) & 0xFF).ToString()));
        }

        private static string Run(string fileName, string arguments)
        {
            var info = new ProcessStartInfo(fileName, arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                CreateNoWindow = true
            };
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit(5000);
                return output;
            }
        }
    }
}
