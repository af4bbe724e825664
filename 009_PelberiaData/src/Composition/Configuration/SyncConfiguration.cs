namespace Pelberia.Data.Composition.Configuration;

public class SyncConfiguration
{
    /// <summary>
    /// Collections is null until set, despite its non-null type; Schedulers starts as
    /// OnlineAvailability.
    /// </summary>
    public DataSyncCollections Collections { get; set; } = null!;
    public SyncronizationSchedulers Schedulers { get; set; }
}
