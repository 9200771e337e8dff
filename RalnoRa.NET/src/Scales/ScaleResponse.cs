/*
 * Pairs a text payload with the Type it describes.
 */
using System;

namespace RalnoRa.Scales
{
    public class ScaleResponse
    {
        public string Data { get; set; }
        public Type DataType { get; set; }

        public ScaleResponse()
        { }
    }
}
