/*
 * Base of all menu entries; each instance gets a fresh random Guid as Id, which can be
 * overwritten.
 */
using System;

namespace RalnoRa.Framework
{
    public abstract class MenuItem
    {
        private Guid _id;

        public MenuItem()
        {
            _id = Guid.NewGuid();
        }

        public Guid Id { get => _id; set => _id = value; }
    }
}
