namespace RalnoRa.Interfaces
{
    /// <summary>
    /// API for BL projects to interact with the UI layer, enabling the user to save files.
    /// </summary>
    public interface IFileChooserDispatcher
    {
        /// <summary>
        /// Present a system dialog to the user for choosing a path to save a file.
        /// </summary>
        /// <param name="folderPath">Folder to start in the dialog or null for the default folder.</param>
        /// <param name="fileName">The initial file name or null for the default file name.</param>
        /// <param name="extensionFilter">The initial extension filter or null for no initial filter</param>
        /// <returns>The selected file path or null if the user chooses cancel.</returns>
        string ShowSaveFileDialog(string folderPath, string fileName, string extensionFilter);

        /// <summary>
        /// Present a system dialog to the user for choosing a path to open a file.
        /// </summary>
        /// <param name="folderPath">Folder to start in the dialog or null for the default folder.</param>
        /// <param name="fileName">The initial file name or null for the default file name.</param>
        /// <param name="extensionFilter">The initial extension filter or null for no initial filter</param>
        /// <returns>The selected file path or null if the user chooses cancel.</returns>
        string ShowOpenFileDialog(string folderPath, string fileName, string extensionFilter);

    }
}
