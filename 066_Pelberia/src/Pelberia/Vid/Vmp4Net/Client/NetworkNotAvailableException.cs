/*
 * Reports an unavailable network as an IOException carrying only a message.
 */
using System.IO;

namespace Pelberia.Vid.Vmp4Net.Client
{
    public class NetworkNotAvailableException : IOException
    {
        public NetworkNotAvailableException(string message) : base(message)
        {
        }
    }
}
