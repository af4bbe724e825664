/*
 * Declares the contract for turning an edit and optional clips into a single string.
 */
using LanvaLix.Editor;
using System.Collections.Generic;

namespace Pelberia.Client.Communication.Interfaces
{
    public interface ICommServiceDataSerializer
    {
        string Serialize(CustomerEdit edit, IEnumerable<CustomerClip> clips = null);
    }
}
