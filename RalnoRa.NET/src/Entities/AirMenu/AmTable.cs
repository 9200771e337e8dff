/*
 * Holds a table's name and number together with its top-level menu nodes.
 */
using System.Collections.Generic;

namespace RalnoRa.Entities.AirMenu
{
    public class AmTable
    {
        public string Name { get; set; }  
        public int Number { get; set; }
        public List<AmRelation> AmFamilyList { get; set; }

        public AmTable()
        {
            AmFamilyList = new List<AmRelation>();
        }

        /// <summary>
        /// List.AddRange throws ArgumentNullException when familyList is null.
        /// </summary>
        public void AddRange(List<AmRelation> familyList)
        {
            AmFamilyList.AddRange(familyList);
        }

        public void Add(AmRelation family)
        {
            AmFamilyList.Add(family);
        }
    }
}
