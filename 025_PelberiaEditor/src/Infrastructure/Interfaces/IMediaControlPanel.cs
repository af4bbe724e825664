/*
 * Control panel identified by HostId that sets or unloads content per player id, can unload one
 * specific playback content, and refreshes trims.
 */
using System;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;

namespace Pelberia.Editor.Infrastructure.Interfaces;

public interface IMediaControlPanel
{
    Guid HostId { get; }

    void SetContent(Guid playerId, IMediaPlayerContent content);
    void UnloadContent(Guid playerId);
    void UnloadContent(Guid playerId, IPlaybackContent content);
    void UpdateTrims();
}
