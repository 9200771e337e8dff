/*
 * An action with an id, a description and its child actions, which can form a tree. ChildActions
 * is null until it is assigned.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class UserActionBE
    {
        public List<UserActionBE> ChildActions { get; set; }
        public string Description { get; set; }
        public string Id { get; set; }
    }
}
