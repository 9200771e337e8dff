/*
 * Holds an id, name and content type for one entry of Layout.MetaData.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace RalnoRa.Utils.Printing
{
    public class LayoutMetaData
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public Type ContentType { get; set; }
        
    }
}
