/*
 * Pairs a Guid with a Bitmap so a picture travels together with its identifier.
 */
using System;
using System.Drawing;

namespace RalnoRa.Entities
{
    public class ExtraFieldPicture
    {
        private Guid _guid;
        private Bitmap _bitmap;

        public Guid Guid { get { return _guid; } set { _guid = value; } }
        public Bitmap Bitmap { get { return _bitmap; } set { _bitmap = value; } }
    }
}
