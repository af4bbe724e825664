/*
 * Contract for types with a Mongo id that hold event assets and video angles and expose a
 * read-only event type.
 */
using System.Collections.Generic;
using LanvaLix.Sport;

namespace LanvaLix.Assets
{
    public interface IVideoContainer : IMongoId
    {
        List<EventAsset> Assets { get; set; }
        List<VideoAngle> Angles { get; set; }
        string EventType { get; }
    }
}
