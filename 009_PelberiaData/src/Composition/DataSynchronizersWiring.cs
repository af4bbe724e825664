/*
 * Builds two separate synchronization pipelines from a SyncConfiguration. One pushes locally
 * recorded changes to the web API, and the other fetches server data into local storage. Each
 * enabled collection flag adds one or more synchronizers or fetchers to a new
 * SynchronizationChainFactory, in the order its Chain calls appear. Build then yields a start
 * delegate and a disposable coordinator, and the start delegate is wired to whichever schedulers
 * are flagged: a trigger fired when the online service becomes available, a periodic timer, both
 * or neither. Each method returns every disposable it created and hands its chain factory back
 * through the out parameter.
 */
using Serilog;
using Pelberia.Api.Commands;
using Pelberia.Client;
using Pelberia.Client.Data.Composition.WebCommandsDecorators;
using Pelberia.Data.Commands;
using Pelberia.Data.Composition.Configuration;
using Pelberia.Data.Composition.OfflineSupport.Synchronization;
using Pelberia.Data.Local;
using Pelberia.Data.Local.Storage;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.OfflineSupport.Synchronization;
using Pelberia.Data.Queries;
using Pelberia.Data.Utils;
using Pelberia.Data.Web;
using Pelberia.Data.Web.Commands;
using Pelberia.Data.Web.Queries;
using LanvaLix.Config;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Data.Composition
{
    public static class DataSynchronizersWiring
    {
        /// <summary>
        /// All push synchronizers share one set of store factories over the same local database
        /// factory, one client delegate and one token-linking delegate. Each collection therefore
        /// differs only in its web provider, its web commands and the DataSynchronizerFactory
        /// method that builds it.
        /// </summary>
        public static IEnumerable<IDisposable> SetupChangesSynchronizer(ILocalDatabaseFactory localDatabaseFactory, IClientFactory clientFactory, IUserContext userContext, IdFactory idFactory, IdSelector idSelector, SyncConfiguration config, IOnline online, IOffline offline, out SynchronizationChainFactory chainFactory)
        {
            // The permanent, changes and audit store factories are passed together to every
            // synchronizer below except clip watched. The changes store factory is also given to
            // each command decorator.
            var permanentStoreFactory = new PermanentStoreFactory(localDatabaseFactory);
            var changesStoreFactory = new ChangesStoreFactory(localDatabaseFactory, idFactory, idSelector);
            var auditStoreFactory = new AuditStoreFactory(localDatabaseFactory, idSelector);

            // The authenticated client is requested from the factory on each invocation and is not
            // cached here. Cancellation is checked both before and after that lookup, so a run
            // cancelled meanwhile never returns the client.
            var clientFunc = new Func<CancellationToken, ISynergyClient>(cancellation =>
            {
                cancellation.ThrowIfCancellationRequested();
                var client = clientFactory.GetAuthenticatedClient(userContext);
                cancellation.ThrowIfCancellationRequested();
                return client;
            });
            // The resulting token is cancelled when either the caller's manual token or the token
            // from online.CancellationTokenSourceFactory is cancelled. For example, a run with
            // CancellationToken.None still stops once the online side cancels its token.
            var cancelSource = new Func<CancellationToken, CancellationToken>(manualCancellation => CancellationTokenSource.CreateLinkedTokenSource(manualCancellation, online.CancellationTokenSourceFactory()).Token);


            // Synchronizers are appended in the order of the Chain calls below, which follows the
            // order of the config checks.
            chainFactory = new SynchronizationChainFactory(userContext, online, offline);
            if (config.Collections.Editor.Edits)
            {
                // This provider takes the user context. The clips, assets, generic items, editor
                // folders and chat message providers do not.
                var editsWebProvider = new WebEditsProvider(clientFunc, userContext, cancelSource);

                // Most web command types here get false as their second argument. Only the editor
                // folder commands pass true, and the generic items and chat message commands take
                // no such argument.
                var editsCommand = new WebEditsCommands(clientFunc, false, cancelSource);
                IDataEditsCommands decoratedEditsCommands = new EditsWebCommandsDecorator(editsCommand, changesStoreFactory);

                var editsSynchronizer = DataSynchronizerFactory.CreateEditsSynchronizer(editsWebProvider, decoratedEditsCommands, permanentStoreFactory, changesStoreFactory, auditStoreFactory, online, offline);
                chainFactory.Chain(editsSynchronizer);
            }

            if (config.Collections.Editor.Clips)
            {
                var clipsWebProvider = new WebClipsProvider(clientFunc, cancelSource);

                var clipsCommand = new WebClipsCommands(clientFunc, false, cancelSource);
                IDataClipsCommands decoratedCommands = new ClipsWebCommandsDecorator(clipsCommand, changesStoreFactory);

                var clipsSynchronizer = DataSynchronizerFactory.CreateClipsSynchronizer(clipsWebProvider, decoratedCommands, permanentStoreFactory, changesStoreFactory, auditStoreFactory, online, offline);
                // The clips and clips order synchronizers share one provider and one decorated
                // command instance.
                var clipsOrderSynchronizer = DataSynchronizerFactory.CreateClipsOrderSynchronizer(clipsWebProvider, decoratedCommands, permanentStoreFactory, changesStoreFactory, auditStoreFactory, online, offline);
                chainFactory.Chain(clipsSynchronizer);
                chainFactory.Chain(clipsOrderSynchronizer);

                // Slides are only considered inside the clips block, because the slide
                // synchronizer reuses the clips provider and the decorated clips commands. With
                // Slides set but Clips cleared, no slide synchronizer is created.
                if (config.Collections.Editor.Slides)
                {
                    var slidesSynchronizer = DataSynchronizerFactory.CreateSlidesSynchronizer(clipsWebProvider, decoratedCommands, permanentStoreFactory, changesStoreFactory, auditStoreFactory, online, offline);
                    chainFactory.Chain(slidesSynchronizer);
                }
            }

            if (config.Collections.Editor.Overlays)
            {
                // Unlike most providers, this one gets no cancellation delegate. A single provider
                // and a single decorated command set feed both the text and the image overlay
                // synchronizers.
                var overlayWebProvider = new WebTextOverlaysProvider(clientFunc);

                var textOverlaysCommand = new WebTextOverlaysCommands(clientFunc, false, cancelSource);
                ITextOverlaysCommands decoratedCommands = new TextOverlaysWebCommandsDecorator(textOverlaysCommand, changesStoreFactory);

                var textOverlaysSynchronizer = DataSynchronizerFactory.CreateTextOverlaySynchronizer(overlayWebProvider, decoratedCommands, permanentStoreFactory, changesStoreFactory, auditStoreFactory, online, offline);
                var imageOverlaysSynchronizer = DataSynchronizerFactory.CreateImageOverlaySynchronizer(overlayWebProvider, decoratedCommands, permanentStoreFactory, changesStoreFactory, auditStoreFactory, online, offline);
                chainFactory.Chain(textOverlaysSynchronizer);
                chainFactory.Chain(imageOverlaysSynchronizer);
            }

            if (config.Collections.Common.AppData)
            {
                var webAppStorageProvider = new WebApplicationStorageProvider(clientFunc, userContext, LanvaLix.Config.ApplicationId.PelberiaEditor, cancelSource);

                var appStorageCommand = new WebApplicationStorageCommands(clientFunc, false, userContext, LanvaLix.Config.ApplicationId.PelberiaEditor, cancelSource);
                // Application storage is the only collection here whose commands go in
                // undecorated. The editor's application id scopes both the provider and the
                // commands.
                var synchronizer = DataSynchronizerFactory.CreateAppDataSynchronizer(webAppStorageProvider, appStorageCommand, permanentStoreFactory, changesStoreFactory, auditStoreFactory, online, offline);
                chainFactory.Chain(synchronizer);
            }

            if (config.Collections.Tagging.EventTags)
            {
                // This block is switched on by Tagging.EventTags and wires local capture events.
                // The event tags themselves are wired by the Tagging.Templates block below.
                var webLocalCaptureEventsProvider = new WebLocalCaptureEventsProvider(clientFunc, userContext, cancelSource);

                var localCaptureEventsCommand = new WebLocalCaptureEventsCommands(clientFunc, false, cancelSource);
                IDataLocalCaptureEventsCommands decoratedCommands = new LocalCaptureEventsWebCommandsDecorator(localCaptureEventsCommand, changesStoreFactory);

                var synchronizer = DataSynchronizerFactory.CreateLocalCaptureEventsSynchronizer(webLocalCaptureEventsProvider, decoratedCommands, permanentStoreFactory, changesStoreFactory, auditStoreFactory, online, offline);
                chainFactory.Chain(synchronizer);
            }

            if (config.Collections.Editor.GenericItems)
            {
                var itemsProvider = new WebGenericItemsProvider(clientFunc, cancelSource);

                var itemsCommand = new WebGenericItemsCommands(clientFunc, cancelSource);
                IDataGenericItemsCommands decoratedCommands = new GenericItemsWebCommandsDecorator(itemsCommand, changesStoreFactory);

                var synchronizer = DataSynchronizerFactory.CreateGenericItemSynchronizer(itemsProvider, decoratedCommands, permanentStoreFactory, changesStoreFactory, auditStoreFactory, online, offline);
                chainFactory.Chain(synchronizer);
            }

            if (config.Collections.Tagging.Templates)
            {
                // Like the overlays provider, the event tags provider is built without the
                // cancellation delegate.
                var webEventTagsProvider = new WebEventTagsProvider(clientFunc);

                var eventTagsCommand = new WebEventTagsCommands(clientFunc, false, cancelSource);
                IEventTagsCommands decoratedCommands = new EventTagsWebCommandsDecorator(eventTagsCommand, changesStoreFactory);

                var eventTemplatesSynchronizer = DataSynchronizerFactory.CreateTaggingTemplatesSynchronizer(webEventTagsProvider, decoratedCommands, permanentStoreFactory, changesStoreFactory, auditStoreFactory, online, offline);
                // Tag templates are chained before the tags, so tags are pushed after the
                // templates they may refer to.
                var eventTagsSynchronizer = DataSynchronizerFactory.CreateEventTagsSynchronizer(webEventTagsProvider, decoratedCommands, permanentStoreFactory, changesStoreFactory, auditStoreFactory, online, offline);
                chainFactory.Chain(eventTemplatesSynchronizer);
                chainFactory.Chain(eventTagsSynchronizer);
            }

            if (config.Collections.Common.Assets)
            {
                var webAssetsProvider = new WebAssetsProvider(clientFunc, cancelSource);

                // Despite its name, this variable holds the assets web commands, which the assets
                // decorator then wraps.
                var webEventTagsCommand = new WebAssetsCommands(clientFunc, false, cancelSource);
                IDataAssetsCommands decoratedCommands = new AssetsWebCommandsDecorator(webEventTagsCommand, changesStoreFactory);

                var assetsSynchronizer = DataSynchronizerFactory.CreateAssetsSynchronizer(webAssetsProvider, decoratedCommands, permanentStoreFactory, changesStoreFactory, auditStoreFactory, online, offline);
                chainFactory.Chain(assetsSynchronizer);
            }

            if (config.Collections.Common.ClipWatched)
            {
                // Clip watched state is pushed through the common web commands alone. No provider
                // is used and only the changes store factory is passed, so the permanent and audit
                // stores play no part.
                var webCommonCommands = new WebCommonCommands(clientFunc, false, cancelSource);

                var clipWatchedSynchronizer = DataSynchronizerFactory.CreateClipWatchedSynchronizer(webCommonCommands, changesStoreFactory, online, offline);
                chainFactory.Chain(clipWatchedSynchronizer);
            }

            if (config.Collections.Editor.EditorFolders)
            {
                var editorFoldersWebProvider = new WebEditorFoldersProvider(clientFunc, cancelSource);

                // These commands reach the synchronizer undecorated, without the changes store
                // factory wrapper used by most other collections.
                var editorFoldersWebCommands = new WebEditorFoldersCommands(clientFunc, true, cancelSource);

                var commandSynchronizer = DataSynchronizerFactory.CreateEditorFoldersSynchronizer(editorFoldersWebProvider, editorFoldersWebCommands, permanentStoreFactory, changesStoreFactory, auditStoreFactory, online, offline);

                chainFactory.Chain(commandSynchronizer);
            }

            if (config.Collections.Editor.ChatMessages)
            {
                var chatMessagesWebProvider = new WebChatMessagesProvider(clientFunc, cancelSource);

                var chatMessagesWebCommands = new WebChatMessagesCommands(clientFunc, cancelSource);
                IDataChatMessagesCommands decoratedCommands = new ChatMessagesWebCommandsDecorator(chatMessagesWebCommands, changesStoreFactory);

                var commandSynchronizer = DataSynchronizerFactory.CreateChatMessageSynchronizer(chatMessagesWebProvider, decoratedCommands, permanentStoreFactory, changesStoreFactory, auditStoreFactory, online, offline);

                chainFactory.Chain(commandSynchronizer);
            }


            // Build is called however many synchronizers were chained, including none.
            var disposables = new List<IDisposable>();
            // startIt is what the schedulers below invoke. coordinatooor is returned for disposal
            // along with the rest.
            var (startIt, coordinatooor) = chainFactory.Build();
            disposables.Add(coordinatooor);

            // HasFlag allows both schedulers to be enabled together. With neither flag set, only
            // the coordinator is returned and nothing in this method invokes startIt.
            if (config.Schedulers.HasFlag(SyncronizationSchedulers.OnlineAvailability))
            {
                // Both the subscription and the trigger are kept for disposal. Disposing the
                // result therefore removes the subscription and disposes the trigger.
                var trigger = new SynchronizationTrigger("sync_triggered_changes_push", userContext, online.WhenServiceBecomesAvailable);
                disposables.Add(trigger.Subscribe(startIt));
                disposables.Add(trigger);
            }

            if (config.Schedulers.HasFlag(SyncronizationSchedulers.Periodic))
            {
                // This uses the push-specific start delay and period from Timers. The fetch
                // pipeline below uses its own pair.
                var periodical = new DataSynchronizer("sync_scheduled_changes_push", userContext, Timers.SyncChangesStart, Timers.SyncChangesPeriod, startIt, online, offline);
                disposables.Add(periodical);
            }
            // The array holds the coordinator first, then any trigger subscription and trigger,
            // then the periodic synchronizer. The caller owns these and disposes them.
            return disposables.ToArray();
        }

        /// <summary>
        /// Mirrors the push setup in the fetch direction. The fetchers come from the injected
        /// dataFetcherFactory and read through the given data provider, so no web clients or store
        /// factories are built here.
        /// </summary>
        public static IEnumerable<IDisposable> SetupDataFetcher(IUserContext userContext, IDataProvider dataProvider, ICollection<string> applicationDataNames, Func<string, CancellationToken, Task> overlayImagesDownloader, ILastSyncStatusProvider lastSyncStatusProvider, SyncConfiguration config, IDataFetcherFactory dataFetcherFactory, IOnline online, IOffline offline, out SynchronizationChainFactory chainFactory)
        {
            chainFactory = new SynchronizationChainFactory(userContext, online, offline);

            // Called before any fetcher is created. It hands the factory the last sync status
            // provider, the online and offline services, and Task.Delay as the delay function.
            dataFetcherFactory.Initialize(lastSyncStatusProvider, online, offline, Task.Delay);

            // The edits fetcher needs both Edits and Clips enabled; with either flag cleared, it
            // is not chained. Besides edits and clips, it receives the assets and text overlay
            // providers and the overlay image downloader.
            if (config.Collections.Editor.Edits && config.Collections.Editor.Clips)
            {
                chainFactory.Chain(dataFetcherFactory.CreateEditsFetcher(userContext, dataProvider.Edits, dataProvider.Clips, dataProvider.Assets, dataProvider.TextOverlays, overlayImagesDownloader));
            }

            if (config.Collections.Common.AppData)
            {
                var applicationsFetcher = dataFetcherFactory.CreateApplicationDataFetcher(dataProvider.ApplicationStorage, applicationDataNames);
                chainFactory.Chain(applicationsFetcher);
            }

            // Sports, users and practice sessions are only fetched; the push pipeline above has no
            // synchronizer for them.
            if (config.Collections.Sport.Sports)
            {
                var sportFetcher = dataFetcherFactory.CreateSportDataFetcher(userContext, dataProvider.Common);
                chainFactory.Chain(sportFetcher);
            }

            if (config.Collections.Security.Users)
            {
                var usersFetcher = dataFetcherFactory.CreateUserDataFetcher(dataProvider.User);
                chainFactory.Chain(usersFetcher);
            }

            if (config.Collections.Common.Assets)
            {
                var assetsFetcher = dataFetcherFactory.CreateAssetDataFetcher(dataProvider.Assets);
                chainFactory.Chain(assetsFetcher);
            }

            if (config.Collections.Tagging.Templates)
            {
                var taggingTemplatesFetcher = dataFetcherFactory.CreateTaggingTemplatesDataFetcher(dataProvider.EventTags);
                chainFactory.Chain(taggingTemplatesFetcher);
            }

            if (config.Collections.Editor.PracticeSessions)
            {
                var practiceSessionsDataFetcher = dataFetcherFactory.CreatePracticeSessionsDataFetcher(dataProvider.PracticeSessions);
                chainFactory.Chain(practiceSessionsDataFetcher);
            }

            if (config.Collections.Editor.GenericItems)
            {
                var genericItemsDataFetcher = dataFetcherFactory.CreateGenericItemsDataFetcher(dataProvider.GenericItems);
                chainFactory.Chain(genericItemsDataFetcher);
            }

            var disposables = new List<IDisposable>();
            // As in the push setup, the coordinator comes first in the returned disposables.
            var (startIt, coordinatooor) = chainFactory.Build();
            disposables.Add(coordinatooor);

            if (config.Schedulers.HasFlag(SyncronizationSchedulers.OnlineAvailability))
            {
                // The trigger name differs from the push trigger, so the two pipelines stay
                // distinguishable while sharing the same availability event.
                var trigger = new SynchronizationTrigger("sync_triggered_data_fetch", userContext, online.WhenServiceBecomesAvailable);
                disposables.Add(trigger.Subscribe(startIt));
                disposables.Add(trigger);
            }

            if (config.Schedulers.HasFlag(SyncronizationSchedulers.Periodic))
            {
                // Fetch runs use SyncFetcherStart and SyncFetcherPeriod, separate from the push
                // timers.
                var periodical = new DataSynchronizer("sync_scheduled_data_fetch", userContext, Timers.SyncFetcherStart, Timers.SyncFetcherPeriod, startIt, online, offline);
                disposables.Add(periodical);
            }

            return disposables.ToArray();
        }
    }
}
