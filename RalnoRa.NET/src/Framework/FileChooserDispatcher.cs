/*
 * Static gateway that forwards open and save file dialog requests to one registered client and
 * returns the path string that client gives back.
 */
using RalnoRa.Interfaces;

namespace RalnoRa.Framework
{
    public static class FileChooserDispatcher
    {
        static Interfaces.IFileChooserDispatcher _dispatcher;

        /// <summary>
        /// Must run before either dialog call, since until then a call throws
        /// NullReferenceException; a later call replaces the client.
        /// </summary>
        public static void SetDispatcherClient(Interfaces.IFileChooserDispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        public static string ShowOpenFileDialog(string folderPath, string fileName, string extensionFilter)
        {
            return _dispatcher.ShowOpenFileDialog(folderPath, fileName, extensionFilter);
        }

        public static string ShowSaveFileDialog(string folderPath, string fileName, string extensionFilter)
        {
            return _dispatcher.ShowSaveFileDialog(folderPath, fileName, extensionFilter);
        }
    }
}
