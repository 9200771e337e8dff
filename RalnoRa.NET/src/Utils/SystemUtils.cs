
/*
 * Reads the first baseboard serial number through WMI on Windows, returning "0" on other platforms
 * or when the query throws.
 */
namespace RalnoRa.Utils
{
    public static class SystemUtils
    {
        public static string GetBoardSerialNumber()
        {
            string result = "0";
            try
            {
                if (Platform.IsWindows)
                {
                    foreach (System.Management.ManagementBaseObject o in
                        new System.Management.ManagementObjectSearcher("select * from Win32_BaseBoard").Get())
                    {
                        result = (string) o.GetPropertyValue("SerialNumber");
                        break;
                    }
                }
            }
            catch { }
            return result;
        }
    }
}
