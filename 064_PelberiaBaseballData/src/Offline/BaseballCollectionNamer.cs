using Pelberia.Data.Entities;
using Pelberia.Data.Local.Storage;
using LanvaLix.Local;
using LanvaLix.Payroll;

namespace Pelberia.Baseball.Data.Offline;

/// <summary>
/// Maps entity types to storage collection names. Renaming a string points that type at a different
/// collection.
/// </summary>
internal static class BaseballCollectionNamer
{
    static BaseballCollectionNamer()
    {
        CollectionNamer.RegisterSharedName(typeof(OfflineStateEntry), "GameOfflineState");
        CollectionNamer.RegisterSharedName(typeof(VideoImport), "VideoFile");
        CollectionNamer.RegisterSharedName(typeof(DataFile), "DataFile");
        CollectionNamer.RegisterSharedName(typeof(AppOfflineStateEntry), "ApplicationUserData");
        CollectionNamer.RegisterSharedName(typeof(FileDownloadEntry), "Download");
        CollectionNamer.RegisterSharedName(typeof(BaseballLoggerTracking), "LoggerTracking");
        CollectionNamer.RegisterSharedName(typeof(Camera), "Cameras");
        CollectionNamer.RegisterSharedName(typeof(TeamsBySeasonEntity), "TeamsBySeasonEntities");
        CollectionNamer.RegisterSharedName(typeof(HistoricalPlayerDataEntity), "HistoricalPlayerData");
    }

    internal static void Init()
    {
        // Serves only to run the static constructor and to register the types
        // used by the Baseball provider to the CollectionNamer
    }
}
