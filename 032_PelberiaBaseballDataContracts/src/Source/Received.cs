/*
 * Receive types for a received ball, as an array that may be null or hold several values.
 */
using LanvaLix.Baseball;

namespace Pelberia.Baseball.DataContracts.Source
{
    public class Received
    {
        public ReceiveType[] ReceiveTypes {
            get;
            set;
        }
    }
}
