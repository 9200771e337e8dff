namespace RalnoRa.Entities
{
    using System;

    /// <summary>
    /// Creating an unknown item while entering stock or purchase documents: when active, the new
    /// item is copied from the model item.
    /// </summary>
    public class ItemAutoCreationSettings
    {
        public bool Active { get; set; }
        public Guid ItemModelGuid { get; set; }
    }
}
