/*
 * Bundles the five asset-related command groups into one holder, so callers can reach them all
 * through a single IAssetsCommandsContainer.
 */
namespace Pelberia.Api.Commands.Assets
{
    public class AssetsCommandsContainer : IAssetsCommandsContainer
    {
        public IAssetsCommands Assets { get; }
        public IServerAssetsCommands ServerAssets { get; }
        public IContentGroupsCommands ContentGroups { get; }
        public IAnglesCommands Angles { get; }

        public IEntityFilesCommands EntityFiles { get; }

        public AssetsCommandsContainer(
            IAssetsCommands assets,
            IServerAssetsCommands serverAssets,
            IContentGroupsCommands contentGroups,
            IAnglesCommands angles,
            IEntityFilesCommands entityFiles)
        {
            // Arguments are stored as given, with no null check, so a null dependency shows up
            // only when its property is used.
            this.Assets = assets;
            this.ServerAssets = serverAssets;
            this.ContentGroups = contentGroups;
            this.Angles = angles;
            this.EntityFiles = entityFiles;
        }
    }
}
