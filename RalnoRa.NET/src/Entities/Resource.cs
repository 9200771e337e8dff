using System;

namespace RalnoRa.Entities
{
    /// <summary>
    /// One stored resource (a picture, a file) kept in the database under its Guid, with the
    /// version of the resource store it was written by.
    /// </summary>
    public class Resource<T>
    {
        public Guid Id { get; set; }

        public T Content { get; set; }

        /// <summary>
        /// GlobalVars.GlobalResourceManagerConfiguration.ResourceManagerVersion when it was saved.
        /// </summary>
        public int ManagerVersion { get; set; }
    }
}
