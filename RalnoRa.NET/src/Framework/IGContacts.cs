/*
 * Exports a non-generic list of visible rows to a file path.
 */
using System.Collections;

namespace RalnoRa.Framework
{
    public interface IGContacts
    {
        void Export(string path, IList VisibleData);
    }
}
