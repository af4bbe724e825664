/*
 * Rebuilds a practice session's groups from stored workout groups. The session's groups are
 * cleared, then each non-null stored group becomes a model group with its players, labels and
 * asset ids and is added. A failure in one group is reported and skipped so the rest still load.
 * Any other failure is reported by TryToBuildPracticeSessionGroups, which then returns false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.DataContracts.Baseball.Practice;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Practice;
using static System.CommonContract;
using PracticeSession = Pelberia.Baseball.Model.Practice.PracticeSession;
using TrainingWorkoutGroup = Pelberia.Baseball.DataContracts.Baseball.Practice.TrainingWorkoutGroup;

namespace Pelberia.Baseball.DataBuilders
{
    /// <summary>
    ///     Practice session groups builder: replaces the session's groups with the stored ones,
    ///     each with its players, labels and asset ids.
    /// </summary>
    public sealed class PracticeSessionGroupsBuilder : GameBuilderBase
    {
        private readonly PracticeSession                    _session;
        private readonly IEnumerable<TrainingWorkoutGroup>  _rGroups;

        public PracticeSessionGroupsBuilder(PracticeSession session, IEnumerable<TrainingWorkoutGroup> rGroups)
            : base(DataSourceType.Pelberia)
        {
            RequiresArgumentNotNull(session != null, nameof(session));
            RequiresArgumentNotNull(rGroups != null, nameof(rGroups));

            _session = session;
            _rGroups = rGroups;
        }

        private PracticeSessionGroup BuildGroup(TrainingWorkoutGroup dbGroup)
        {
            // The group keeps the stored index and is tied to the builder's session.
            var group = new PracticeSessionGroup(dbGroup.BuildEntityId(), _session, dbGroup.Index);

            // Null player entries are dropped. A null players, labels or asset list leaves that
            // collection as it was created.
            if (dbGroup.Players != null)
                group.Players.AddRange(dbGroup.Players.Where(p => p != null).Select(p => p.BuildPlayer()));
            if (dbGroup.Labels != null)
                group.Labels.AddRange(ModelBuilder.BuildTrainingWorkoutLabelsFlat(dbGroup.Labels));
            if (dbGroup.AssetIds != null)
                group.AssetIds.AddRange(dbGroup.AssetIds);

            return group;
        }

        private void BuildPracticeSessionGroups()
        {
            // Clearing first means groups missing from the stored list do not survive a rebuild,
            // and an empty list leaves the session with no groups.
            _session.ClearGroups();

            foreach (var dbGroup in _rGroups.Where(g => g != null))
            {
                try
                {
                    _session.AddGroup(BuildGroup(dbGroup));
                }
                catch (Exception lastError)
                {
                    // Reported per group so one bad record does not stop the others; that group is
                    // simply absent from the session.
                    ReportError(_session, "Failed to build practice session group.", lastError, dbGroup);
                }
            }
        }

        public bool TryToBuildPracticeSessionGroups()
        {
            try
            {
                BuildPracticeSessionGroups();
                return true;
            }
            catch (Exception lastError)
            {
                ReportError(_session, "Failed to build practice session groups.", lastError, this);
                return false;
            }
        }
    }
}
