/*
 * Builds SynchronizationChainStep instances, one kind per data area: edits together with clips,
 * assets and text overlays, application data, sport data, user data, assets, tagging templates,
 * practice sessions and generic items. Initialize receives the dependencies shared by every step:
 * the last sync status provider, online and offline access, and a delay function that takes an int
 * and a cancellation token. Each Create method takes only the providers for its own step.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Data.Local;
using Pelberia.Data.Queries;
using Pelberia.Data.Web;
using LanvaLix.Editor;
using LanvaLix.Security;
using Serilog;
using CustomerEntities = Pelberia.Data.Entities;
using Entities = LanvaLix;

namespace Pelberia.Data.Composition.OfflineSupport.Synchronization;

public interface IDataFetcherFactory
{
    void Initialize(ILastSyncStatusProvider lastSyncStatusProvider, IOnline online, IOffline offline,
        Func<int, CancellationToken, Task> delayTask);

    /// <summary>
    /// The edits step also receives a delegate, given a string and a cancellation token, that
    /// downloads overlay images.
    /// </summary>
    SynchronizationChainStep CreateEditsFetcher(
        IUserContext userContext,
        IDataEditsProvider editsProvider,
        IDataClipsProvider clipsProvider,
        IDataAssetsProvider assetsProvider,
        IDataTextOverlaysProvider textOverlaysProvider,
        Func<string, CancellationToken, Task> overlayImagesDownloader
    );

    /// <summary>
    /// The application data step takes a collection of names along with its provider.
    /// </summary>
    SynchronizationChainStep CreateApplicationDataFetcher(IDataApplicationStorageProvider userDataProvider,
        ICollection<string> names);

    SynchronizationChainStep CreateSportDataFetcher(IUserContext userContext, IDataCommonProvider commonProvider);

    SynchronizationChainStep CreateUserDataFetcher(IDataUserProvider userDataProvider);

    SynchronizationChainStep CreateAssetDataFetcher(IDataAssetsProvider dataProvider);

    SynchronizationChainStep CreateTaggingTemplatesDataFetcher(IDataEventTagsProvider dataProvider);

    SynchronizationChainStep CreatePracticeSessionsDataFetcher(IDataPracticeSessionsProvider practiceSessionsProvider);
    SynchronizationChainStep CreateGenericItemsDataFetcher(IDataGenericItemsProvider practiceSessionsProvider);
}
