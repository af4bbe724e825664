using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Data;
using Pelberia.Data.OfflineSupport;
using static Pelberia.Editor.Model.Constants;
using Pelberia.Editor.ViewModel.Extensions;
using LanvaLix.Sport;
using LanvaLix.Tagging;

namespace Pelberia.Editor.Services.Sports
{
    /// <summary>
    /// Handles specific requirements for content types that live in basketball games: the game's
    /// date and description, and the team and player names, taken from the clip's team and player
    /// tags when the cache has none yet.
    /// </summary>
    public class BasketballSportsContentAdapter : SportsContentAdapter
    {
        private readonly HashSet<string> _playerHierarchyIds;
        private readonly HashSet<string> _teamHierarchyIds;

        public BasketballSportsContentAdapter(IdFactory idFactory, ITagHierarchyRepository tagHierarchyRepository)
        {
            // Hierarchies are read once here, as the hockey adapter does.
            var allTagHierarchies = tagHierarchyRepository.Get();
            _playerHierarchyIds = new HashSet<string>(allTagHierarchies.GetPlayerHierarchies().Select(h => h.Id));
            _teamHierarchyIds = new HashSet<string>(allTagHierarchies.GetTeamHierarchies().Select(h => h.Id));
        }

        /// <inheritdoc/>
        public override string Sport => "Basketball";

        /// <inheritdoc/>
        public override void ProcessInner(CustomerClipState clip, IDictionary<string, object> eventData)
        {
            var game = clip.Data.CustomerClip?.Game;
            var cacheData = clip.EventDataCache;

            if (game != null && !cacheData.ContainsKey(ClipMetaDataKeys.Common.GameDate))
            {
                cacheData[ClipMetaDataKeys.Common.GameDate] = game.Date;
            }

            if (game?.AwayTeam != null && game.HomeTeam != null && !cacheData.ContainsKey(ClipMetaDataKeys.Common.GameDescription))
            {
                cacheData[ClipMetaDataKeys.Common.GameDescription] = $"{game.AwayTeam.Name}@{game.HomeTeam.Name}";
            }

            SetFromTags(cacheData, clip.Data.Tags, _teamHierarchyIds, ClipMetaDataKeys.Common.Team);
            SetFromTags(cacheData, clip.Data.Tags, _playerHierarchyIds, ClipMetaDataKeys.Common.PlayerName);
        }

        private static void SetFromTags(IDictionary<string, object> cacheData, List<EventTag> tags, HashSet<string> hierarchyIds, string key)
        {
            if (cacheData.ContainsKey(key) || tags == null)
            {
                return;
            }

            // The first tag of any matching hierarchy is used; tag order decides between several.
            var tag = tags.FirstOrDefault(t => hierarchyIds.Contains(t.TagHierarchyId));
            if (tag != null)
            {
                cacheData[key] = tag.Text;
            }
        }
    }
}
