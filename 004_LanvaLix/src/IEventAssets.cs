/*
 * Contract for any type that exposes a settable list of event assets.
 */
using System.Collections.Generic;
using LanvaLix.Sport;

namespace LanvaLix
{
    public interface IEventAssets
    {
        List<EventAsset> Assets { get; set; }
    }
}
