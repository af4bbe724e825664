/*
 * Exception type that carries only a message.
 */
using System;

namespace Pelberia.Client.Data
{
    public class DataException : Exception
    {
        public DataException(string message) : base(message)
        {
        }
    }
}
