using Pelberia.Data;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.ViewModel;
using Pelberia.Editor.Interfaces;
using Pelberia.Editor.Model.Extensions;

namespace Pelberia.Editor.ViewModel.Services.MediaUploadBatchClose;

/// <summary>
/// The media of an edit that is only on this machine: the edit's assets that have a local copy
/// and are not in the cloud. Uploading converts them where needed and uploads them, as the video
/// assets panel's "Convert and Upload" does.
/// </summary>
public class EditMediaUploader(IAssetManager assetManager, IAssetViewModelSharedCommands assetCommands) : IEditMediaUploader
{
    public bool HasAssetsToConvertOrUpload(CustomerEditState edit) => GetLocalOnlyAssets(edit).Any();

    public Task InitiateUpload(CustomerEditState edit) => assetCommands.ConvertAndUploadManyAsync(GetLocalOnlyAssets(edit));

    private List<AssetViewModel> GetLocalOnlyAssets(CustomerEditState edit) =>
        edit?.Data.GetAssets()
            .Select(a => assetManager.GetAsset(a.AssetID))
            .Where(a => a is { IsPresentOnRemote: false } && a.AssetMap?.LocalPermanent?.HasInstance == true)
            .Distinct()
            .ToList() ?? [];
}
