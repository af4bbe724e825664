/*
 * Picks the timeline content bridge that matches an edit's type and the requested presentation
 * view. Each bridge gets only the services it needs from those injected at construction. The
 * Matrix view is checked first and works for any edit type, but its items must be
 * CustomerClipSelectionViewModel; every other view needs CustomerClipRowBaseViewModel items.
 * Custom edits branch further on Timeline or Sequencer, while the other supported edit types
 * ignore the view type. A wrong item type, an unsupported view or an unlisted edit type throws
 * instead of returning a bridge.
 */
using Splat;
using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Client.Controls.Timeline.ViewModels;
using Pelberia.Data.Commands;
using Pelberia.Data;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.Queries;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.Infrastructure.Services.Media.Lookup;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Services.Interfaces;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Services.Messaging;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline;
using LanvaLix;
using LanvaLix.Editor;
using LanvaLix.Sport;
using LanvaLix.Tagging;
using System;
using System.Threading.Tasks;
using Pelberia.Media;
using Pelberia.Client.Data.Composition;
using Pelberia.Client.Security;
using Pelberia.Editor.ViewModel.Events;
using Pelberia.Vid.Sdk.Model;

namespace Pelberia.Editor.ViewModel.Panels
{
    public class EditToTimelineFactory : ITimelineContentBridgeFactory
    {
        private readonly IDataProvider _dataProvider;
        private readonly IDataAggregator _dataAggregator;
        private readonly IHyperManagerService _assetLocator;
        private readonly IMediaAssetInfoService _mediaAssetInfoService;
        private readonly IStorageLocator _storageLocator;
        private readonly IScopeAccessProvider _scopeAccess;
        private readonly IAppConfigurationService _appConfigurationService;
        private readonly IdFactory _idFactory;

        /// <summary>
        /// These are protected so a subclass that overrides the virtual Create can reach them, and
        /// every bridge built here receives both.
        /// </summary>
        protected ITagsInfoProvider TagsInfoProvider { get; }
        protected ITagHierarchyRepository TagHierarchyRepository { get; }

        public EditToTimelineFactory(IDataProvider dataProvider,
            IDataAggregator dataAggregator,
            IHyperManagerService assetLocator,
            IMediaAssetInfoService mediaAssetInfoService,
            IAppConfigurationService appConfigurationService,
            IStorageLocator storageLocator,
            IScopeAccessProvider scopeAccess,
            ITagHierarchyRepository tagHierarchyRepository,
            IdFactory idFactory,
            ITagsInfoProvider tagsInfoProvider,
            IMessagingService messagingService)
        {
            _dataProvider = dataProvider ?? throw new ArgumentNullException(nameof(dataProvider));
            _dataAggregator = dataAggregator ?? throw new ArgumentNullException(nameof(dataAggregator));
            _assetLocator = assetLocator ?? throw new ArgumentNullException(nameof(assetLocator));
            _storageLocator = storageLocator ?? throw new ArgumentNullException(nameof(storageLocator));
            // Unlike the other stored dependencies this one is kept without a null check, so it
            // may be null; it is only passed on to the Synergy source bridge.
            _scopeAccess = scopeAccess;

            _appConfigurationService = appConfigurationService ?? throw new ArgumentNullException(nameof(appConfigurationService));

            TagHierarchyRepository = tagHierarchyRepository ?? throw new ArgumentNullException(nameof(tagHierarchyRepository));
            _idFactory = idFactory ?? throw new ArgumentNullException(nameof(idFactory));
            _mediaAssetInfoService = mediaAssetInfoService ?? throw new ArgumentNullException(nameof(mediaAssetInfoService));

            TagsInfoProvider = tagsInfoProvider ?? throw new ArgumentNullException(nameof(tagsInfoProvider));

        }

        /// <summary>
        /// For example, a Timeline request for a Custom edit with row items passes the item check
        /// and returns CustomEditTimelineBridge, while the same request with selection items
        /// throws.
        /// </summary>
        public virtual async Task<ITimelineContentBridge<TTimelineItem>> Create<TTimelineItem>(CustomerEditState editState, PresentationViewType viewType)
        {
            var edit = editState.Data;

            // Tag perspectives matrix uses a higher-level game clip collection type.
            if (viewType == PresentationViewType.Matrix)
            {
                // The Matrix branch returns before the edit type is read, so every edit type gets
                // the same matrix bridge.
                if (typeof(TTimelineItem) != typeof(CustomerClipSelectionViewModel))
                {
                    throw new ArgumentException($"{nameof(TTimelineItem)} must be {nameof(CustomerClipSelectionViewModel)} for {nameof(viewType)}={PresentationViewType.Matrix}.");
                }

                return new EditWithTagPerspectivesMatrixBridge(TagHierarchyRepository, TagsInfoProvider) as ITimelineContentBridge<TTimelineItem>;
            }

            // Every view other than Matrix shares this item type requirement.
            if (typeof(TTimelineItem) != typeof(CustomerClipRowBaseViewModel))
            {
                throw new ArgumentException($"{nameof(TTimelineItem)} must be {nameof(CustomerClipRowBaseViewModel)}.");
            }

            // Only Custom edits also branch on viewType; the other cases return one bridge for any
            // view.
            switch (edit.EditType)
            {
                case EditType.Custom:
                    switch (viewType)
                    {
                        case PresentationViewType.Timeline:
                            return new CustomEditTimelineBridge(editState,
                                TagHierarchyRepository,
                                _dataProvider,
                                _dataAggregator,
                                TagsInfoProvider) as ITimelineContentBridge<TTimelineItem>;

                        case PresentationViewType.Sequencer:
                            return new CustomEditSequencerBridge(edit, TagHierarchyRepository, TagsInfoProvider) as ITimelineContentBridge<TTimelineItem>;

                        // On a Custom edit, any view other than Timeline or Sequencer throws here.
                        default:
                            throw new NotSupportedException<PresentationViewType>(viewType);
                    }

                // This guarded case must stay above the plain Synergy case. HLS-backed Synergy
                // edits and the team's own timelines over their video assets (its games' and its practices')
                // share the HLS team-source bridge.
                case EditType.PelberiaSourceEdit when edit.GetIsHlsSynergyEdit():
                // Hls, TeamSourceEdit and Practice edits, together with HLS-backed Synergy edits,
                // fall through to this bridge.
                case EditType.Hls:
                case EditType.TeamSourceEdit:
                case EditType.Practice:
                    // Only this bridge receives the asset locator, the media asset info service
                    // and the id factory.
                    return new TeamSourceEditTimelineBridge(editState,
                        _assetLocator,
                        _mediaAssetInfoService,
                        TagHierarchyRepository,
                        _dataProvider,
                        _dataAggregator,
                        _idFactory,
                        TagsInfoProvider) as ITimelineContentBridge<TTimelineItem>;

                // This case is reached only by PelberiaSourceEdit edits for which
                // GetIsHlsSynergyEdit is false. Only this bridge gets the storage locator, the app
                // configuration and the scope access.
                case EditType.PelberiaSourceEdit:
                    return new SynergySourceEditTimelineBridge(editState,
                        _dataProvider,
                        _dataAggregator,
                        _storageLocator,
                        _appConfigurationService,
                        TagHierarchyRepository, _scopeAccess, TagsInfoProvider) as ITimelineContentBridge<TTimelineItem>;

                default:
                    // Any edit type not listed above ends here.
                    throw new NotSupportedException<EditType?>(edit.EditType); // Fallback
            }
        }
    }
}
