using System;
using System.Drawing;
using System.IO;

namespace RalnoRa.Business
{
    /// <summary>
    /// Pictures (logos, photos, thumbnails) kept in the database resource store under their Guid.
    /// </summary>
    public static class PictureResourceManager
    {
        /// <summary>
        /// Null when nothing is stored under the id.
        /// </summary>
        public static Bitmap GetBitmap(Guid id)
        {
            return new DatabaseResourceManager().Get<Bitmap>(id);
        }

        /// <summary>
        /// The stored bytes of the picture as they were saved; null when nothing is stored under
        /// the id.
        /// </summary>
        public static Stream GetImageStream(Guid id)
        {
            byte[] content = new DatabaseResourceManager().Get<byte[]>(id);
            return content == null ? null : new MemoryStream(content);
        }
    }
}
