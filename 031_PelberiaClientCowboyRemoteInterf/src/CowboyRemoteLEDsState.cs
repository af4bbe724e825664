/*
 * Maps remote buttons to LED states, inheriting all Dictionary behaviour unchanged.
 */
using System.Collections.Generic;

namespace Pelberia.Client.CowboyRemote.Interfaces
{
    public class CowboyRemoteLEDsState : Dictionary<CowboyRemoteButton, CowboyRemoteLEDState>
    {
        public CowboyRemoteLEDsState()
        {
        }
    }
}
