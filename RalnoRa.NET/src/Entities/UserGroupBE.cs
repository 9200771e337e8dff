/*
 * Holds one user group: its number, its description, and its permissions, each an action
 * configuration found by a string key.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class UserGroupBE : ExtendableObject
    {
        public string Description { get; set; }
        public int Id { get; set; }
        public Dictionary<string, UserActionConfigBE> Permissions { get; set; }
    }
}
