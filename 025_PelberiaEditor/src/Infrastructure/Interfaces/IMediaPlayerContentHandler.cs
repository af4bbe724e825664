/*
 * Describes a handler identified by a Guid. It checks whether it accepts playback content and
 * loads player content asynchronously, with an optional user-initiated flag and token. It can be
 * closed, and it answers whether it may close together with a panel or with content.
 */
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;

namespace Pelberia.Editor.Infrastructure.Interfaces;

public interface IMediaPlayerContentHandler
{
    Guid Id { get; }

    bool CanHandle(IPlaybackContent content);

    Task LoadContentAsync(IMediaPlayerContent content, bool initiatedByUser = false,
        CancellationToken token = default);

    Task Close();

    bool CanCloseWith(PanelDescriptor panelHost);

    bool CanCloseWith(IPlaybackContent content);
}
