/*
 * Callback signature reporting a player index, its position and its total timeline position.
 */
using System;

namespace Pelberia.VideoPlayer.Core
{
    public delegate void PositionChangedByPlayerDelegate(int playerIndex, TimeSpan position, TimeSpan totalPosition);
}
