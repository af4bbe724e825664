namespace Pelberia.Data.Composition.Configuration;

public class SyncConfiguration
{
    /// <summary>
    /// Both properties are null until set, despite the non-null types.
    /// </summary>
    public DataSyncCollections Collections { get; set; } = null!;
    public SyncronizationSchedulers Schedulers { get; set; } = null!;
}
