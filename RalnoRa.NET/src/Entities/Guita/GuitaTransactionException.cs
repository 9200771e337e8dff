/*
 * Exception raised for payment transaction failures; it carries only a message.
 */
using System;

namespace RalnoRa.Entities.Guita
{
    public class GuitaTransactionException : System.Exception
    {
        public GuitaTransactionException(string message) : base(message) {}
    }
}
