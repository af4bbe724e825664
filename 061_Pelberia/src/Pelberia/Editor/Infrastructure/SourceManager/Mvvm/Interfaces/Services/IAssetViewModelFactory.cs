/*
 * Wraps a plain LanvaLix Asset model in an AssetViewModel for the editor.
 */
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.ViewModel;
using LanvaLix.Assets;

namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services
{
    using Asset = LanvaLix.Assets.Asset;
    public interface IAssetViewModelFactory
    {
        AssetViewModel Create(Asset model);
    }
}
