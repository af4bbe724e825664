/*
 * One player's entry inside a tracking frame: a document reference, tracklet, team, jersey,
 * location, ball possession and score.
 */
using LanvaLix.Security;

namespace LanvaLix.Operations.PlayerTracking
{
    public class CVPlayerTrackingItem
    {
        public string Id { get; set; }
        public DocumentRef PlayerId { get; set; }
        public string TrackletId { get; set; }
        public int? TeamIndex { get; set; }
        public string Jersey { get; set; }
        public CVCoordinates Location { get; set; }
        public bool BallPossession { get; set; }
        public decimal Score { get; set; }
        /// <summary>
        /// Null when interpolation was not reported, which is kept apart from false.
        /// </summary>
        public bool? IsInterpolated { get; set; }
    }
}
