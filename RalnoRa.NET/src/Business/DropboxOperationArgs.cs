using System;

namespace RalnoRa.Business
{
    /// <summary>
    /// The step a Dropbox backup or restore is at, as text for the user.
    /// </summary>
    public class DropboxOperationArgs : EventArgs
    {
        public string OperationDescription { get; set; }
    }
}
