using System;

namespace RalnoRa.Entities
{
    /// <summary>
    /// A field a user adds to a report grid; the Guid identifies it (its group permissions are
    /// kept under it).
    /// </summary>
    public class DynamicGridField
    {
        public DynamicGridField()
        {
            Guid = Guid.NewGuid();
        }

        public Guid Guid { get; set; }

        /// <summary>
        /// Takes over the definition of another field, its Guid included.
        /// </summary>
        public void Copy(DynamicGridField source)
        {
            if (source == null)
                return;
            Guid = source.Guid;
        }
    }
}
