using System;

namespace Pelberia.Baseball.VideoPlayer.Avalonia;

/// <summary>
/// The sync point of the side-by-side players: one position per player, unset until a user sets
/// it, made fresh whenever the players' playlist changes.
/// </summary>
public sealed class SyncPoint
{
    private SyncPoint(int playersCount)
    {
        Positions = new TimeSpan?[playersCount];
    }

    public TimeSpan?[] Positions { get; }

    public static SyncPoint Create(int playersCount) => new(playersCount);
}
