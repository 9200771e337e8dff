namespace RalnoRa.Plugins
{
    /// <summary>
    /// The "no service" choice for Multibanco references: a configuration whose
    /// MBReferenceServiceId is this Id uses no IMBReferenceService.
    /// </summary>
    public static class MBReferenceServiceNone
    {
        public const string Id = "None";
    }
}
