/*
 * Runs an asset visitor over each asset before Create or Update passes it to the wrapped commands,
 * so the visit happens before the asset is stored and a throwing visitor keeps the inner call from
 * running. Delete carries only an id, so nothing is visited.
 */
using Pelberia.Data.Commands;
using Pelberia.Data.Composition.Decorators;
using LanvaLix.Assets;
using System.Threading.Tasks;

namespace Pelberia.Data.Composition.CommandsDecorators
{
    using Asset = LanvaLix.Assets.Asset;
    class AssetsPreCommandsDecorator: IDataAssetsCommands
    {
        private readonly IDataAssetsCommands _decoratedCommands;
        private readonly IArgumentVisitor<Asset> _assetVisitor;

        public AssetsPreCommandsDecorator(
            IDataAssetsCommands decoratedCommands, 
            IArgumentVisitor<Asset> assetVisitor)
        {
            _decoratedCommands = decoratedCommands;
            _assetVisitor = assetVisitor;
        }

        public async Task Create(Asset asset)
        {
            _assetVisitor.Visit(asset);
            await _decoratedCommands.Create(asset);
        }

        public async Task Delete(string id)
        {
            await _decoratedCommands.Delete(id);
        }

        public async Task Update(Asset asset)
        {
            _assetVisitor.Visit(asset);
            await _decoratedCommands.Update(asset);
        }
    }
}
