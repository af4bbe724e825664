using System;
using Avalonia.Controls;

namespace Pelberia.Editor.View.Services;

/// <summary>
/// Tells which layout currently hosts the media player.
/// </summary>
public interface IPlayerHostService
{
    IObservable<Grid> ActivePlayerHost { get; }

    void SetPlayerHost(Grid layout);
}
