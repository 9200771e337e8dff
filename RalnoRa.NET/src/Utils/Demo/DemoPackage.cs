namespace RalnoRa.Utils.Demo
{
    /// <summary>
    /// Demo data a brand ships instead of the default one (IBranding.CustomDemoPackage): the
    /// folder holding the demo databases and the licence file installed with them.
    /// </summary>
    public class DemoPackage
    {
        public string Description { get; set; }

        public string DemoFolder { get; set; }

        public string LicenseFileName { get; set; }
    }
}
