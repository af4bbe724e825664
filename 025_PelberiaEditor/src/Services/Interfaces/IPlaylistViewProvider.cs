/*
 * Builds playlist view columns from a sequence of editor column configurations.
 */
using System.Collections.Generic;
using Pelberia.Editor.Model;
using LanvaLix.Editor;

namespace Pelberia.Editor.Services.Interfaces
{
    public interface IPlaylistViewProvider
    {
        IEnumerable<BasePlaylistViewColumn> GetView(IEnumerable<EditorColumnConfiguration> configuration);
    }
}
