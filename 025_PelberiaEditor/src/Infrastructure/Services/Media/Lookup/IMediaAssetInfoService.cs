/*
 * Streams asset info state notifications for one asset id as an observable.
 */
namespace Pelberia.Editor.Infrastructure.Services.Media.Lookup
{
    public interface IMediaAssetInfoService
    {
        IObservable<MediaAssetInfoStateNotification> GetMediaAssetInfoStateObservable(string assetId);
    }
}
