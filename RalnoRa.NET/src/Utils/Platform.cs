using System;
using System.IO;

namespace RalnoRa.Utils
{
    /// <summary>
    /// Operating system the program runs on (under Mono, Unix covers both Linux and macOS).
    /// </summary>
    public static class Platform
    {
        public static bool IsWindows
        {
            get { return Environment.OSVersion.Platform != PlatformID.Unix && Environment.OSVersion.Platform != PlatformID.MacOSX; }
        }

        /// <summary>macOS: Mono reports Unix there too, so the system folders tell it apart.</summary>
        public static bool IsMac
        {
            get
            {
                return Environment.OSVersion.Platform == PlatformID.MacOSX
                    || (Environment.OSVersion.Platform == PlatformID.Unix && Directory.Exists("/System/Library/CoreServices") && Directory.Exists("/Applications"));
            }
        }

        /// <summary>Unix other than macOS (Linux with X11).</summary>
        public static bool IsX11
        {
            get { return !IsWindows && !IsMac; }
        }

        public static string SOStringVersion
        {
            get { return Environment.OSVersion.VersionString + (Environment.Is64BitOperatingSystem ? " x64" : " x86"); }
        }
    }
}
