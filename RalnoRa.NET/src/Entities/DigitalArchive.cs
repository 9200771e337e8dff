/*
 * Describes one stored file for display and editing in a property grid, with its name, extension,
 * description, tag, identifier, raw bytes, dates and creator. The grid labels come from the
 * numeric translation ids in the attributes. ReadOnly(true) stops grid editing of these values,
 * but code can still assign them. Browsable(false) hides storage details such as Path, Content and
 * the two flags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    [ClassTranslation(37940)]
    public class DigitalArchive : ExtendableObject
    {
        private Guid _guid;
        private string _name;
        private string _extension;
        private string _path;
        private string _description;
        private byte[] _content;
        private DateTime _creationDate;
        private DateTime _lastChange;
        private DateTime _lastUserChange;
        private string _hashTag;
        private int _creationUserId;
        private string _pathReplaced;
        private bool _inMemory;
        private bool _systemArchive;
        /// <summary>
        /// Starts as an empty dictionary so callers can add references without a null check, though
        /// the setter can replace it with any value, including null.
        /// </summary>
        private Dictionary<string, string> _externalReferences = new Dictionary<string, string>();

        /// <summary>
        /// Guid starts as Guid.Empty and the three dates as DateTime.MinValue until the caller
        /// fills them.
        /// </summary>
        public DigitalArchive() { }

        [PropertyGridDisplayNameLocalized(37267)]
        public string Name { get => _name; set => _name = value; }
        [PropertyGridDisplayNameLocalized(37268)]
        [ReadOnly(true)]
        public string Extension { get => _extension; set => _extension = value; }
        [PropertyGridDisplayNameLocalized(37269)]
        public string Description { get => _description; set => _description = value; }
        [PropertyGridDisplayNameLocalized(36334)]
        public string HashTag { get => _hashTag; set => _hashTag = value; }
        [PropertyGridDisplayNameLocalized(38808)]
        [ReadOnly(true)]
        public Guid Guid { get => _guid; set => _guid = value; }
        [Browsable(false)]
        public string Path { get => _path; set => _path = value; }
        /// <summary>
        /// The setter stores the array reference itself, so later changes to the caller's array
        /// also show up here.
        /// </summary>
        [Browsable(false)]
        public byte[] Content { get => _content; set => _content = value; }
        [PropertyGridDisplayNameLocalized(37270)]
        [ReadOnly(true)]
        public DateTime CreationDate { get => _creationDate; set => _creationDate = value; }
        [PropertyGridDisplayNameLocalized(37271)]
        [ReadOnly(true)]
        public DateTime LastChange { get => _lastChange; set => _lastChange = value; }
        [PropertyGridDisplayNameLocalized(37272)]
        [ReadOnly(true)]
        public DateTime LastUserChange { get => _lastUserChange; set => _lastUserChange = value; }
        [PropertyGridDisplayNameLocalized(37273)]
        [ReadOnly(true)]
        public int CreationUserId { get => _creationUserId; set => _creationUserId = value; }
        [PropertyGridDisplayNameLocalized(37385)]
        [ReadOnly(true)]
        public string PathReplaced { get => _pathReplaced; set => _pathReplaced = value; }
        /// <summary>
        /// These flags are only stored, and nothing in this class reads InMemory or SystemArchive.
        /// </summary>
        [Browsable(false)]
        public bool InMemory { get => _inMemory; set => _inMemory = value; }
        [Browsable(false)]
        public bool SystemArchive { get => _systemArchive; set => _systemArchive = value; }
        [Browsable(false)]
        public Dictionary<string, string> ExternalReferences { get => _externalReferences; set => _externalReferences = value; }
    }
}
