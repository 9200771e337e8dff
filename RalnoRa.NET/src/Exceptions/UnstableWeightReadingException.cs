using System;

namespace RalnoRa.Exceptions
{
    /// <summary>
    /// The scale answered while the weight was still moving; Weight is the value it gave.
    /// </summary>
    public class UnstableWeightReadingException : Exception
    {
        public UnstableWeightReadingException(decimal weight) : base("Unstable weight reading: " + weight)
        {
            Weight = weight;
        }

        public decimal Weight { get; private set; }
    }
}
