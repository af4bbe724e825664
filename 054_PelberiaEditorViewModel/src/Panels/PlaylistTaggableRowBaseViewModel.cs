/*
 * A clip row that holds the clip's event tags and a shot-chart location. Each tag change builds a
 * new list and assigns it under _tagsSync. RaiseEventTagsChanged then clears the cached tag info,
 * fires EventTagsChanged at once and queues the property notifications on the dispatcher. The
 * context menu lists only user tags (not SportEventTag) and sends clears and removals through
 * TaggingCommander. The shot location and court are stored as sports data keys in the clip's event
 * data and its cache.
 */
using static Pelberia.Editor.Model.Constants;
using Pelberia.Client.Skia.Shapes.Abstraction.ShotChart;
using Pelberia.Data;
using Pelberia.Editor.Data.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Services.Sport;
using Pelberia.Editor.Services.Tagging;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.ViewModel.Panels.ShotChart.Adapters;
using LanvaLix.Sport;
using LanvaLix.Tagging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Editor.ViewModel.Panels
{
    public abstract class PlaylistTaggableRowBaseViewModel : CustomerClipRowBaseViewModel, IShotChartContent
    {
        /// <summary>
        /// Fired on the caller's thread, before the dispatcher-queued property notifications.
        /// </summary>
        public event Action<ITaggableContent>? EventTagsChanged;

        protected IMvvmManager Mvvm { get; }
        protected ITaggingCommander TaggingCommander { get; }
        /// <summary>
        /// Serializes the read-modify-write of the tag list; the lookups in RemoveTagById and
        /// RemoveTagInstance run before the lock is taken.
        /// </summary>
        readonly object _tagsSync = new object();

        /// <summary>
        /// The row's transient id as text, used as the key for TaggingCommander calls.
        /// </summary>
        public string TagId => GetModel().TransientId.ToString();

        public override string Position
        {
            get
            {
                var position = GetShotLocation();
                if (position == null)
                {
                    return "";
                }
                // For example, stored X 12 and Y 40 give "12,40"; a missing coordinate gives an
                // empty string.
                return $"{position.X},{position.Y}";
            }
        }

        protected PlaylistTaggableRowBaseViewModel(Pelberia.Data.CustomerClipState model, ISportsContent sportsData, IDispatcher dispatcher, IAppConfigurationService appConfigurationService, IMvvmManager mvvmManager, ITaggingCommander taggingCommander, IClipTrimService clipTrimService) : base(model, sportsData, dispatcher, appConfigurationService, clipTrimService)
        {
            Mvvm = mvvmManager ?? throw new ArgumentNullException(nameof(mvvmManager));
            TaggingCommander = taggingCommander ?? throw new ArgumentNullException(nameof(taggingCommander));
            // Makes the model's tag list non-null after construction, so Append and Except have a
            // list to work on.
            if (GetModel().Data.Tags == null)
            {
                GetModel().Data.Tags = new List<EventTag>();
            }
        }

        public override IEnumerable<ContextMenuItemViewModel> MenuItems
        {
            get
            {
                // Sport tags are left out; with no user tags the menu is empty.
                var tags = Tags.Where(t => !(t is SportEventTag)).ToArray();
                if (!tags.Any())
                {
                    return Enumerable.Empty<ContextMenuItemViewModel>();
                }

                // Builds a "User Tags" submenu with Clear All, a splitter, then one Remove entry
                // per user tag.
                var tagItems = new List<ContextMenuItemViewModel>
                {
                    new ContextMenuItemViewModel("Clear All", Mvvm.CreateCommand(() =>
                    {
                        TaggingCommander.Clear(TagId);
                    })),
                    ContextMenuItemViewModel.Splitter

                };
                tagItems.AddRange(tags.Select(tag => new ContextMenuItemViewModel($"Remove {tag.Text}", Mvvm.CreateCommand(() =>
                {
                    TaggingCommander.Remove(TagId, tag);
                }))));

                return new[]
                {
                    new ContextMenuItemViewModel("User Tags", null, tagItems)
                };
            }
        }

        public string GetDescription() => $"#{Order} {Title} - {Comments}";

        public bool HasTagInstance(EventTag tag)
        {
            return GetTagInstance(tag) != null;
        }

        public void AddTag(EventTag tag)
        {
            lock (_tagsSync)
            {
                // Duplicates are judged with EventTagComparer; adding an existing tag leaves the
                // list unchanged, but the change is still raised.
                if (!HasTagInstance(tag))
                {
                    // Assigns a new list instead of changing the old one, so code holding the
                    // previous list sees no change.
                    GetModel().Data.Tags = GetModel().Data.Tags.Append(tag).ToList();
                }
            }
            RaiseEventTagsChanged();
        }

        public void RemoveTagById(string tagId)
        {
            if (Tags == null || !Tags.Any())
            {
                return;
            }

            // Matches by Id, where RemoveTagInstance matches with the comparer.
            var existing = Tags.FirstOrDefault(t => t.Id == tagId);
            if (existing != null)
            {
                lock (_tagsSync)
                {
                    // LINQ Except yields distinct elements, so equal duplicates left in the list
                    // collapse to one.
                    GetModel().Data.Tags = GetModel().Data.Tags.Except(new[] { existing }).ToList();
                }
                RaiseEventTagsChanged();
            }
        }

        public void RemoveTagInstance(EventTag tag)
        {
            var existing = GetTagInstance(tag);
            if (existing != null)
            {
                lock (_tagsSync)
                {
                    GetModel().Data.Tags = GetModel().Data.Tags.Except(new[] { existing }).ToList();
                }
                RaiseEventTagsChanged();
            }
        }

        public void ClearTags()
        {
            if (Tags == null || !Tags.Any())
            {
                return;
            }
            lock (_tagsSync)
            {
                // Keeps only SportEventTag entries, the same split the context menu uses for user
                // tags.
                GetModel().Data.Tags = GetModel().Data.Tags.Where(t => t is SportEventTag).ToList();
            }
            RaiseEventTagsChanged();
        }

        private void RaiseEventTagsChanged()
        {
            // Resets each cached tag-info property before the listeners and bindings are told to
            // re-read them.
            TagsInfo = null;

            SportTagsInfo = null;
            NonSportTagsInfo = null;
            TeamTagsInfo = null;
            PlayerTagsInfo = null;
            ResultTagsInfo = null;
            PlayTypeInfo = null;

            ClearUserTagCategorySortValues();
            EventTagsChanged?.Invoke(this);
            // Detach/reattach ThisClip so bindings to the row refresh.
            Dispatcher.BeginInvoke(() =>
            {
                RaisePropertyChanged(
                    nameof(Tags),
                    nameof(TagsInfo),
                    nameof(SportTagsInfo),
                    nameof(NonSportTagsInfo),
                    nameof(PlayerTagsInfo),
                    nameof(ResultTagsInfo),
                    nameof(TeamTagsInfo),
                    nameof(PlayTypeInfo)
                    );
                // Also refreshes the tag-based property names supplied by the sports data.
                RaisePropertyChanged(SportsData.TagBasedPropertyNames);
                ThisClip = null;
                RaisePropertyChanged(nameof(ThisClip));
                ThisClip = this;
                RaisePropertyChanged(nameof(ThisClip));
            });
        }

        private EventTag? GetTagInstance(EventTag tag)
        {
            if (Tags == null || !Tags.Any())
            {
                return null;
            }

            return Tags.FirstOrDefault(t => EventTagComparer.Instance.Equals(t, tag));
        }

        public void SetShotLocation(ShotLocation point, ShotChartCourt? court)
        {
            var playlistClip = GetModel();
            // Coordinates are rounded to whole numbers, e.g. 12.6 becomes 13; Math.Round rounds
            // halves to even, so 12.5 becomes 12.
            SetSportsData(playlistClip, ClipMetaDataKeys.Common.PositionX, (int)Math.Round(point.X));
            SetSportsData(playlistClip, ClipMetaDataKeys.Common.PositionY, (int)Math.Round(point.Y));
            // Stored as the enum name; a null court removes the key.
            SetSportsData(playlistClip, ClipMetaDataKeys.Common.CourtType, court?.ToString());
            RaisePropertyChanged(nameof(Position));
            RaiseModelChanged();
        }

        public void ClearShotLocation()
        {
            var playlistClip = GetModel();
            // Removes X and Y but leaves the stored court type in place.
            SetSportsData(playlistClip, ClipMetaDataKeys.Common.PositionX, null);
            SetSportsData(playlistClip, ClipMetaDataKeys.Common.PositionY, null);
            RaisePropertyChanged(nameof(Position));
            RaiseModelChanged();
        }

        public ShotLocation? GetShotLocation()
        {
            var playlistClip = GetModel();
            var x = playlistClip.GetSportsData(ClipMetaDataKeys.Common.PositionX);
            var y = playlistClip.GetSportsData(ClipMetaDataKeys.Common.PositionY);
            if (x == null || y == null)
            {
                return null;
            }
            return new ShotLocation(Convert.ToInt32(x), Convert.ToInt32(y));
        }
        public ShotChartCourt? GetCourtType()
        {
            var playlistClip = GetModel();
            var side = playlistClip.GetSportsData(ClipMetaDataKeys.Common.CourtType) as string;
            // A missing or non-string value leaves side null, so TryParse fails and null is
            // returned.
            if (Enum.TryParse<ShotChartCourt>(side, out var court))
            {
                return court;
            }
            return null;
        }

        public GameRef? GetGame() => GameRef;

        /// <summary>
        /// Stores a sports value of the clip: in its event data, which is saved with the clip, and
        /// in the cache GetSportsData reads. A null value removes the key.
        /// </summary>
        private static void SetSportsData(CustomerClipState clip, string key, object? value)
        {
            var customerClip = clip.Data.CustomerClip;
            if (value == null)
            {
                customerClip.EventData?.Remove(key);
                clip.EventDataCache.Remove(key);
                return;
            }

            // The event data dictionary is created on the first write.
            customerClip.EventData ??= new Dictionary<string, object>();
            customerClip.EventData[key] = value;
            clip.EventDataCache[key] = value;
        }
    }
}
