namespace RalnoRa.Entities.UpdatePack
{
    /// <summary>
    /// Platform of the running process, sent to the update server as a number.
    /// </summary>
    public enum OperatingSystemArch
    {
        Win32 = 1,
        Win64 = 2,
        Linux32 = 3,
        Linux64 = 4,
        MacOS = 5
    }
}
