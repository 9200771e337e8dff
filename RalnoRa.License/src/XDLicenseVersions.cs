namespace RalnoRa.License
{
    /// <summary>
    /// Sequential from 0, so an unset value reads as XD2014.
    /// </summary>
    public enum XDLicenseVersions
    {
        XD2014 = 0,
        XD2015 = 1,
        XD2016 = 2,
        XD2017 = 3,
        XD2018 = 4,
        XD2019 = 5,

        // Layout versions of the licence file, ordered so that a later layout compares greater.
        Base = 100,
        Version1 = 101,
        Version2 = 102,
        Version3 = 103,
    }
}
