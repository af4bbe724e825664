/*
 * Rewrites an event tag in place so it matches the current tag hierarchies. Retired node ids are
 * remapped to their replacements, and practice-team tags are moved into the team hierarchy.
 * Built-in tags get fixed display text. Any tag with no hierarchy becomes a user tag with a fresh
 * node id. The steps run in a fixed order, and running it again on an already migrated tag changes
 * nothing.
 */
using System;
using LanvaLix.Tagging;

namespace Pelberia.Client.Data.Composition
{
    public static class TaggingDataExtensions
    {
        private const string OutcomeHierarchyId = "5e456a29663c6b5fc446a61f";
        private const string PracticeTeamHierarchyId = "5e456a27663c6b5fc446a61b";
        private const string TeamHierarchyId = "5e456a27663c6b5fc446a61a";
        private const string UserTagsHierarchyId = "5e456a2a663c6b5fc446a622";
        private const string PlayTypeHierarchyId = "5e456a28663c6b5fc446a61e";

        private const string RemovedStatsTurnoverNodeId = "5e456a24cdfb44a81c4b2c4a";
        private const string TurnoverNodeId = "5e456a24cdfb44a81c4b2c46";
        private const string FoulCommittedNodeId = "5e456a24cdfb44a81c4b2c50";
        private const string StolenPossessionNodeId = "5e456a24cdfb44a81c4b2c4b";
        private const string HalfCourtSetNodeId = "5e456a24cdfb44a81c4b2c15";
        private const string TransitionOffenseNodeId = "5e456a24cdfb44a81c4b2c18";
        private const string TransitionTurnoverNodeId = "5e456a24cdfb44a81c4b2c19";
        private const string TransitionNodeId = "5e456a24cdfb44a81c4b2c52";
        private const string PushNodeId = "5e456a24cdfb44a81c4b2c1a";
        private const string OutofBoundsNodeId = "5e456a24cdfb44a81c4b2c1f";

        public static void TryMigrate(this EventTag tag)
        {
            if (tag == null)
                return;

            // This remap runs before the text fixes so that later checks see the new node id.
            if (tag.NodeId == RemovedStatsTurnoverNodeId)
            {
                tag.NodeId = TurnoverNodeId;
                tag.TagHierarchyId = OutcomeHierarchyId;
            }

            // Example: a non-user tag on TransitionTurnoverNodeId becomes TransitionOffenseNodeId
            // in the play-type hierarchy, and the check further down then sets its Text to
            // "Transition".
            switch (tag.NodeId)
            {
                case TransitionTurnoverNodeId:
                case TransitionNodeId:
                    tag.NodeId = TransitionOffenseNodeId;
                    tag.TagHierarchyId = PlayTypeHierarchyId;
                    break;
            }

            // Display text is overwritten only for built-in tags; user tags keep their own text.
            if (!tag.IsUserTag && tag.NodeId == FoulCommittedNodeId)
                tag.Text = "Foul";

            if (!tag.IsUserTag && tag.NodeId == StolenPossessionNodeId)
                tag.Text = "Steal";

            if (tag.TagHierarchyId == PracticeTeamHierarchyId)
                tag.TagHierarchyId = TeamHierarchyId;

            if (!tag.IsUserTag && tag.NodeId == HalfCourtSetNodeId)
                tag.Text = "Half Court Set";

            if (!tag.IsUserTag && tag.NodeId == TransitionOffenseNodeId)
                tag.Text = "Transition";

            if (!tag.IsUserTag && tag.NodeId == PushNodeId)
                tag.Text = "Push";

            if (!tag.IsUserTag && tag.NodeId == OutofBoundsNodeId)
                tag.Text = "Out of Bounds";

            // This runs last, so a tag that got a hierarchy above is left alone. Only a tag still
            // lacking one is made a user tag, with a new GUID node id, and any node id it had
            // before is replaced.
            if (tag.TagHierarchyId == null)
            {
                tag.TagHierarchyId = UserTagsHierarchyId;
                tag.IsUserTag = true;
                tag.NodeId = Guid.NewGuid().ToString();
            }
        }
    }
}
