/*
 * Lists the five asset command groups, each exposed get-only, so code holding this interface can
 * read a group but not replace it.
 */
using Pelberia.Api.Commands.Assets;

namespace Pelberia.Api.Commands.Assets
{
    public interface IAssetsCommandsContainer
    {
        IAssetsCommands Assets { get; }
        IServerAssetsCommands ServerAssets { get; }
        IContentGroupsCommands ContentGroups { get; }
        IAnglesCommands Angles { get; }
        IEntityFilesCommands EntityFiles { get; }

    }
}
