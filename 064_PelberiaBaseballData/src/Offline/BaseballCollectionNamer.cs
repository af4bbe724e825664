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
        CollectionNamer.RegisterName(typeof(OfflineStateEntry), "GameOfflineState");
        CollectionNamer.RegisterName(typeof(VideoImport), "VideoFile");
        CollectionNamer.RegisterName(typeof(DataFile), "DataFile");
        CollectionNamer.RegisterName(typeof(AppOfflineStateEntry), "ApplicationUserData");
        CollectionNamer.RegisterName(typeof(FileDownloadEntry), "Download");
        CollectionNamer.RegisterName(typeof(BaseballLoggerTracking), "LoggerTracking");
        CollectionNamer.RegisterName(typeof(Camera), "Cameras");
        CollectionNamer.RegisterName(typeof(TeamsBySeasonEntity), "TeamsBySeasonEntities");
        CollectionNamer.RegisterName(typeof(HistoricalPlayerDataEntity), "HistoricalPlayerData");
    }

    internal static void Init()
    {
        // Serves only to run the static constructor and to register the types
        // used by the Baseball provider to the CollectionNamer
    }
}
