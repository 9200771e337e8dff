using System;

namespace RalnoRa.Exceptions
{
    /// <summary>
    /// The database was made by a newer version of the program (its version is above the highest this program knows): the program must be updated before it can use it.
    /// </summary>
    public class MustUpdateVersionException : Exception
    {
        public MustUpdateVersionException() : base("The database belongs to a newer version of the program; update the program.")
        {
        }
    }
}
