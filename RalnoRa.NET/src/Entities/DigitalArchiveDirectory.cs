/*
 * Models one folder of the digital archive tree with its identity, parent link, path, permission
 * and display state. Only Caption and IsExpanded raise PropertyChanged, so a bound view refreshes
 * for those two and not for the other properties. Clone returns a shallow copy of all fields.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace RalnoRa.Entities
{
    public class DigitalArchiveDirectory : ExtendableObject, INotifyPropertyChanged
    {
        private int _id;
        private Guid _folderIdentifier;
        private string _name;
        private int _idParent;
        private string _path;
        private Type _type;
        private int _creationUserId;
        private int _permissionType;
        private bool _isSelected;
        private string _caption;
        private bool _inMemory;
        /// <summary>
        /// Starts true, so a new folder appears expanded.
        /// </summary>
        private bool _isExpanded = true;

        public DigitalArchiveDirectory() { }

        public int Id { get => _id; set => _id = value; }
        public Guid FolderIdentifier { get => _folderIdentifier; set => _folderIdentifier = value; }
        public string Name { get => _name; set => _name = value; }
        public int IdParent { get => _idParent; set => _idParent = value; }
        public string Path { get => _path; set => _path = value; }
        public Type Type { get => _type; set => _type = value; }
        public int CreationUserId { get => _creationUserId; set => _creationUserId = value; }
        public int PermissionType { get => _permissionType; set => _permissionType = value; }
        public string Caption
        {
            get => _caption;
            // Notifies on every assignment, even when the value has not changed.
            set
            {
                _caption = value;
                RaisePropertyChanged("Caption");
            }
        }
        public bool InMemory { get => _inMemory; set => _inMemory = value; }
        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                _isExpanded = value;
                RaisePropertyChanged("IsExpanded");
            }
        }
        public bool SystemFolder { get; set; }

        /// <summary>
        /// Declared with new because the base type already has a member of this name, and
        /// RaisePropertyChanged invokes only this event.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// MemberwiseClone copies fields as they are, so Type and the PropertyChanged delegate are
        /// shared and the copy notifies the same handlers that were attached when it was cloned.
        /// </summary>
        public DigitalArchiveDirectory Clone()
        {
            return (DigitalArchiveDirectory)this.MemberwiseClone();
        }
    }
}
