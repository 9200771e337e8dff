/*
 * Flattens an ItemGroupBE into id, parentid and title for JSON, and keeps the source group in
 * Family for later lookup.
 */
namespace RalnoRa.Entities.AirMenu
{
     /// <summary>
    /// Entidade JSON que representa uma Familia.
    /// </summary>
    public class AmJSONFamily
    {
        private int _id;
        private int _parentid;
        private string _title;
        /// <summary>
        /// Set only by the ItemGroupBE constructor. It has no public property, so serialization of
        /// the public members leaves it out.
        /// </summary>
        private ItemGroupBE _family;

        public int id
        {
            get
            {
                return  _id;
            }
            set
            {
                _id = value;
            }
        }

        public int parentid
        {
            get
            {
                return _parentid;
            }
            set
            {
                _parentid = value;
            }
        }

        public string title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
            }
        }

        /// <summary>
        /// Leaves all values at their defaults, with Family null.
        /// </summary>
        public AmJSONFamily()
        {

        }

        /// <summary>
        /// Original data. Do not use in serialization.
        /// </summary>
        internal ItemGroupBE Family { get { return _family; } }

        /// <summary>
        /// Copies Id, IdParent and Description from the group and keeps a reference to it. A null
        /// family throws a NullReferenceException on the first access.
        /// </summary>
        public AmJSONFamily(ItemGroupBE family)
        {
            _id = family.Id;
            _parentid = family.IdParent;
            _title = family.Description; 
            _family = family;
        }
    }
}
