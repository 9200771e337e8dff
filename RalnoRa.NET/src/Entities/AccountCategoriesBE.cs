/*
 * Describes an account category by Id, name and description, with Guid references to a picture and
 * its thumbnail; both stay Guid.Empty until set.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class AccountCategoriesBE
    {
        public string Description { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
        public Guid PictureId { get; set; }
        public Guid ThumbId { get; set; }
    }
}
