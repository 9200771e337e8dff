/*
 * Value pair of a free-text description and an FTPObjectType.
 */
using System;

namespace RalnoRa.Business
{
    public struct FTPObject
    {
        public string Description { get; set; }
        public FTPObjectType Type { get; set; }
    }
}
