/*
 * Base node of a menu tree: each node has a title, a menu relation and child nodes, which may be
 * of any subtype.
 */
using System.ComponentModel.Design;
using System.Collections.Generic;
using System.Xml.Serialization;
using RalnoRa.Entities;

namespace RalnoRa.Entities.AirMenu
{
    /// <summary>
    /// These attributes let XmlSerializer write and read the listed subclasses when they appear as
    /// AmRelation values, for example inside Childs.
    /// </summary>
    [XmlInclude(typeof(AmFamily))]
    [XmlInclude(typeof(AmItem))]
    [XmlInclude(typeof(AmComplementItem))]
    [XmlInclude(typeof(AmMenu))]
    public class AmRelation
    {
        public string Title { get; set; }        
        public string MenuRelation { get; set; }        
        public List<AmRelation> Childs { get; set; }
    
        /// <summary>
        /// Childs stays null until the first Add, which creates the list.
        /// </summary>
        public void Add(AmRelation item)
        {
            if (Childs == null)
            {
                Childs = new List<AmRelation>();
            }

            Childs.Add(item);
        }
    }
}
