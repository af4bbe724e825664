/*
 * Contract for registering, updating and deleting assets by id; OnAssetUpdate carries an asset id
 * with an update action, the same pair UpdateAsset takes.
 */
using System;
using System.Threading.Tasks;
using ApiAsset = LanvaLix.Assets.Asset;

namespace Pelberia.SourceManager.VMS.Services;

public interface IAssetUpdaterService
{
    void Start();

    void RegisterAsset(ApiAsset asset);
    
    Task RegisterAsset(string assetId);
    
    void UpdateAsset(string assetId, Action<ApiAsset> update);

    void DeleteAsset(string assetId);
    
    
    event Action<string, Action<ApiAsset>> OnAssetUpdate;
}
