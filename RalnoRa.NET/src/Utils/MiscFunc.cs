namespace MiscFunc.Settings
{
    /// <summary>
    /// The values of the on/off switches in xd.ini (IniFile.CheckDatabase, IniFile.VerifyDatabase).
    /// </summary>
    public static class Constant
    {
        public const string StatusON = "ON";
    }
}
