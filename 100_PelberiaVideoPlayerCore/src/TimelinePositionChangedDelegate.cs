/*
 * Callback signature reporting a timeline position and whether it is in sync.
 */
using System;

namespace Pelberia.VideoPlayer.Core
{
    public delegate void TimelinePositionChangedDelegate(TimeSpan position, bool inSync);
}
