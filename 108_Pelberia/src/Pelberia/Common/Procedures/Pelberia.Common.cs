/*
 * Keeps procedures in step with the application by converting a procedure's data between internal
 * format levels, one level at a time. It also decides which versioned runtime behaviours apply to
 * a procedure. Each format level is an ordinal of ConversionLevel stored in
 * Procedure.InternalFormatCount, and UpgradeOneStep runs the conversion for the next level before
 * recording it, so levels must be applied in order. Later conversions rely on earlier ones: the
 * toggle-action conversion reads EventGroups, which the event-group conversion creates. Runtime
 * behaviours are keyed to the three-part application version that added them and are compared with
 * the version saved in a procedure to answer support checks and build upgrade notices. The other
 * helpers map format levels to application versions and warn when the running application is newer
 * than the live one.
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.Common.Highlighting;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using UnityEngine;
using BelvoTo.InternalBackend;
using static Pelberia.Common.Procedures.ProcedureVersioningUtils;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// Holds no mutable state of its own; neither dictionary is modified after static
    /// initialisation, so every method depends only on its arguments, the procedure it is given and
    /// application-wide version information.
    /// </summary>
    public static class ProcedureVersioningUtils
    {
        /// <summary>
        /// Each member's ordinal is the value stored in InternalFormatCount (Old is 0,
        /// GuidanceOverrideToShortFormat is 7), so the members must stay in this order. A new level
        /// goes at the end, together with a case in UpgradeOneStep, a version in
        /// GetFirstVersionForInternalTarget and a new CurrentMaxVersion.
        /// </summary>
        public enum ConversionLevel
        {
            Old,
            NewStepStructure,
            NewLanguageSetup,
            /// <summary>
            /// Moving up to UniqueIds runs no conversion in UpgradeOneStep; only the counter
            /// changes.
            /// </summary>
            UniqueIds,
            EventsLinearTimelineFormat,
            EventGroups,
            ToggleEventConfigurationActionToOneList,
            GuidanceOverrideToShortFormat
        }

        /// <summary>
        /// Keys for versioned runtime behaviour. A member with no entry in
        /// _procedureBehaviourDefinitions is treated as added in 0.0.0 and as applying to
        /// unversioned procedures.
        /// </summary>
        public enum ProcedureBehaviourType
        {
            UseBoundsCenterAsHighlightPosition,
            ScaleGrabPointPositionsWithObject,
            EnforceUniformScaling,
            UseSocketSizeBugFix,
            ContinueNonCompletingAndLoopingActionsInEvents,
            ExecuteToggleEventsInParallel,
            TestOnDeactivatedAreas,
        }

        /// <summary>
        /// The highest level any conversion here reaches. UpgradeToAtLeast clamps to it, and
        /// GetCurrentInternalTarget returns its ordinal, 7.
        /// </summary>
        public const ConversionLevel CurrentMaxVersion = ConversionLevel.GuidanceOverrideToShortFormat;

        /// <summary>
        /// For each behaviour, this gives the major, minor and patch application version it first
        /// applies to. It also gives the answer SupportsBehaviour returns when a procedure carries
        /// no version at all. Versions are compared as int arrays through
        /// ApplicationInformationUtility.VersionCompare.
        /// </summary>
        private static readonly Dictionary<ProcedureBehaviourType, (int[] added, bool ignoreSettingInPlayer)> _procedureBehaviourDefinitions = new Dictionary<ProcedureBehaviourType, (int[] added, bool ignoreSettingInPlayer)>
        {
            { ProcedureBehaviourType.UseBoundsCenterAsHighlightPosition, (added: new[] { 3,0,0 }, ignoreSettingInPlayer: true) },
            { ProcedureBehaviourType.ScaleGrabPointPositionsWithObject, (added: new[] { 3,0,1 }, ignoreSettingInPlayer: true) },
            { ProcedureBehaviourType.EnforceUniformScaling, (added: new[] { 3,0,1 }, ignoreSettingInPlayer: false) },
            { ProcedureBehaviourType.UseSocketSizeBugFix, (added: new[] { 3,6,0 }, ignoreSettingInPlayer: false) },
            { ProcedureBehaviourType.ContinueNonCompletingAndLoopingActionsInEvents, (added: new[] { 3,6,0 }, ignoreSettingInPlayer: true) },
            { ProcedureBehaviourType.ExecuteToggleEventsInParallel, (added: new[] { 3,7,0 }, ignoreSettingInPlayer: false) },
            { ProcedureBehaviourType.TestOnDeactivatedAreas, (added: new[] { 3,7,0 }, ignoreSettingInPlayer: false) },
        };

        /// <summary>
        /// User-facing notices for behaviours newer than a procedure's version.
        /// GetRuntimeBehaviourUpgradeTexts pairs each key with its entry in
        /// _procedureBehaviourDefinitions, so a key added here also needs a version there.
        /// </summary>
        private static readonly Dictionary<ProcedureBehaviourType, string> _procedureRuntimeBehaviourUpgradeMessages = new Dictionary<ProcedureBehaviourType, string>
        {
            { ProcedureBehaviourType.UseBoundsCenterAsHighlightPosition, "Object highlights use bounds center instead of object pivot." },
            { ProcedureBehaviourType.ScaleGrabPointPositionsWithObject, "Grab point positions are correct on scaled objects." },
            { ProcedureBehaviourType.EnforceUniformScaling, "Uniform scaling is now enforced throughout the Procedure Builder." },
            { ProcedureBehaviourType.UseSocketSizeBugFix, "Fixed a bug in operations using default socket size on scaled objects that made users able to release anywhere. Please verify that interactions throughout the procedure still behave as intended." },
            { ProcedureBehaviourType.ContinueNonCompletingAndLoopingActionsInEvents, "Fixed a bug in events that caused actions with 'Complete before finishing operation' disabled to be stopped when the event was disabled. They will now continue to run." },
            { ProcedureBehaviourType.ExecuteToggleEventsInParallel, "Toggling multiple events will now execute in parallel and not wait for each to finish." },
            { ProcedureBehaviourType.TestOnDeactivatedAreas, "\"Move Inside Area\" and \"Check Inside Area\" will now test as \"Outside\" if the collider is disabled. Previously, the test would not be performed, if the object was disabled" }
        };

        /// <summary>
        /// Returns whether a behaviour is supported by the current procedure player. If the loaded
        /// procedure has no version, returns whether the behaviour ignores the setting in the player.
        /// </summary>
        public static bool SupportsBehaviour(ProcedureBehaviourType behaviourType, ProcedurePlayer player)
        {
            // An unlisted behaviour gets added version 0.0.0 and ignoreSettingInPlayer true, so it
            // is reported as supported for unversioned procedures too.
            if (!_procedureBehaviourDefinitions.TryGetValue(behaviourType, out (int[] added, bool ignoreSettingInPlayer) behaviourDefinition))
            {
                behaviourDefinition = (added: new[] { 0, 0, 0 }, ignoreSettingInPlayer: true);
            }

            // Any missing link in the chain (no state, no procedure, no value or no version) gives
            // null and takes the unversioned branch.
            var procedureSynergyVersion = player.State?.Procedure?.Value?.MeltaTroVersion;

            // Example: a procedure saved at 3.6.0 supports UseSocketSizeBugFix (added 3.6.0,
            // compare gives 0). It does not support ExecuteToggleEventsInParallel (added 3.7.0,
            // compare is negative).
            return procedureSynergyVersion == null
                ? behaviourDefinition.ignoreSettingInPlayer
                : ApplicationInformationUtility.VersionCompare(procedureSynergyVersion.ToArray(), behaviourDefinition.added) >= 0;
        }

        /// <summary>
        /// Returns true if the provided procedure synergy version is lower than
        /// any of the required versions by runtime behaviours.
        /// Example: 3.0.0 means that the procedure is older than any version 3.0.0 or above
        /// </summary>
        public static bool HasNewerRuntimeBehaviour(List<int> procedureSynergyVersion)
        {
            // Stops at the first behaviour whose added version is above the procedure's. With the
            // table above, 3.6.0 returns true because of the 3.7.0 entries, while 3.7.0 returns
            // false. procedureSynergyVersion must not be null, since ToArray is called on it.
            foreach (var (_, behaviourDefinition) in _procedureBehaviourDefinitions)
            {
                if (ApplicationInformationUtility.VersionCompare(behaviourDefinition.added, procedureSynergyVersion.ToArray()) > 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the list of upgrade texts for the procedure runtime behaviours that are relevant for specified version
        /// </summary>
        public static List<string> GetRuntimeBehaviourUpgradeTexts(List<int> procedureSynergyVersion)
        {
            var outputList = new List<string>();
            // Only keys in the message dictionary can produce text; a behaviour that has a version
            // but no message is never reported.
            foreach (var (behaviourType, message) in _procedureRuntimeBehaviourUpgradeMessages)
            {
                // Same fallback as SupportsBehaviour: without a definition the added version is
                // 0.0.0, so the message is kept only if the procedure's version compares below
                // 0.0.0.
                if (!_procedureBehaviourDefinitions.TryGetValue(behaviourType, out (int[] added, bool ignoreSettingInPlayer) behaviourDefinition))
                {
                    behaviourDefinition = (added: new[] { 0, 0, 0 }, ignoreSettingInPlayer: true);
                }

                // The test is strictly greater, so a procedure saved in the very version that
                // added a behaviour already has it and gets no notice. Example: for 3.6.0 the list
                // holds the ExecuteToggleEventsInParallel and TestOnDeactivatedAreas texts.
                if (ApplicationInformationUtility.VersionCompare(behaviourDefinition.added, procedureSynergyVersion.ToArray()) > 0)
                {
                    outputList.Add(message);
                }
            }

            return outputList;
        }

        /// <summary>
        /// Returns a warning when the running application version is above the maximum live version
        /// reported in the user state, otherwise null.
        /// </summary>
        public static string GetUploadWarning()
        {
            // Without a version response, the running application's own version is used. It
            // compares equal to itself and so yields no warning.
            string highestAllowedVersion = SynergyStateManager.GetSingleton<SynergyUserState>(false).VersionResponse?.Value?.maximumLiveVersion ?? ApplicationInformationUtility.Instance.VersionString;
            if (ApplicationInformationUtility.VersionCompare(ApplicationInformationUtility.Instance.GetVersionArray(), ApplicationInformationUtility.GetVersionFromString(highestAllowedVersion)) > 0)
            {
                return "You are overwriting the live procedure with a version of MeltaTro not yet released. The live version of MeltaTro is not compatible with this version.";
            }

            return null;
        }

        /// <summary>
        /// The ordinal of CurrentMaxVersion, which is the level a fully upgraded procedure stores
        /// in InternalFormatCount.
        /// </summary>
        public static int GetCurrentInternalTarget()
        {
            return (int)CurrentMaxVersion;
        }

        /// <summary>
        /// Moves a procedure to an exact level, down or up, one step at a time. At most one of the
        /// two loops runs, because each stops at the target.
        /// </summary>
        private static void ModifyToTarget(Procedure procedure, int targetInternal)
        {
            while (procedure.InternalFormatCount > targetInternal)
            {
                DowngradeOneStep(procedure);
            }

            while (procedure.InternalFormatCount < targetInternal)
            {
                UpgradeOneStep(procedure);
            }
        }

        /// <summary>
        /// Raises a procedure to target but never lowers it, so a procedure already at or above
        /// target is left untouched. Example: at level 4 with target EventGroups (5), one step
        /// runs, the event-group conversion.
        /// </summary>
        public static void UpgradeToAtLeast(Procedure procedure, ConversionLevel target)
        {
            // Clamping keeps InternalFormatCount from being raised past the highest level this
            // class defines.
            if (target > CurrentMaxVersion)
            {
                Debug.LogError("Trying to upgrade Procedure internal version to " + target + " Max is " + CurrentMaxVersion);
                target = CurrentMaxVersion;
            }

            while (procedure.InternalFormatCount < (int)target)
            {
                UpgradeOneStep(procedure);
            }
        }

        /// <summary>
        /// Converts from the stored level to the next one and only then stores the new level, so a
        /// conversion that throws does not advance the count. Levels without a case, such as
        /// UniqueIds, just advance the counter.
        /// </summary>
        private static void UpgradeOneStep(Procedure procedure)
        {
            // Example: at level 3 the target is EventsLinearTimelineFormat (4), which runs the
            // linear timeline conversion.
            var upgradeTarget = (ConversionLevel)procedure.InternalFormatCount;
            upgradeTarget++;
            Debug.Log("Upgrading internal version to " + upgradeTarget);
            switch (upgradeTarget)
            {
                case ConversionLevel.NewStepStructure:
                    UpgradeStepStructure(procedure);
                    break;
                case ConversionLevel.NewLanguageSetup:
                    UpgradeLanguageSetup(procedure);
                    break;
                case ConversionLevel.EventsLinearTimelineFormat:
                    UpgradeEventsToLinearTimelineFormat(procedure);
                    break;
                case ConversionLevel.EventGroups:
                    UpgradeToEventGroups(procedure);
                    break;
                case ConversionLevel.ToggleEventConfigurationActionToOneList:
                    UpgradeToggleEventConfigurationActionToOneList(procedure);
                    break;
                case ConversionLevel.GuidanceOverrideToShortFormat:
                    UpgradeGuidanceOverrideToShortFormat(procedure);
                    break;
            }

            procedure.InternalFormatCount = (int)upgradeTarget;
        }

        /// <summary>
        /// Undoes the conversion that produced the current level and lowers the count by one. Only
        /// levels 1 and 2 have undo code; levels above 3 are lowered without touching the data.
        /// </summary>
        private static void DowngradeOneStep(Procedure procedure)
        {
            switch (procedure.InternalFormatCount)
            {
                case 1:
                    DowngradeStepStructure(procedure);
                    break;
                case 2:
                    DowngradeLanguageSetup(procedure);
                    break;
                case 3:
                    // At level 3 the method logs and returns before the decrement, so the count
                    // stays at 3.
                    Debug.LogError("We can no longer downgrade below internal format 3");
                    return;
            }

            procedure.InternalFormatCount--;
        }

        /// <summary>
        /// Maps an application version to a format level. Below 2.9.0 gives Old, below 3.0.0 gives
        /// NewStepStructure, below 3.3.0 gives NewLanguageSetup, and 3.3.0 or later gives the
        /// highest level. Example: 3.0.1 gives NewLanguageSetup (2).
        /// </summary>
        private static int GetInternalTargetForIntendedVersion(int[] version)
        {
            int res = ApplicationInformationUtility.VersionCompare(version, new[] { 2, 9, 0 });
            if (res < 0)
            {
                return (int)ConversionLevel.Old;
            }

            res = ApplicationInformationUtility.VersionCompare(version, new[] { 3, 0, 0 });
            if (res < 0)
            {
                return (int)ConversionLevel.NewStepStructure;
            }

            res = ApplicationInformationUtility.VersionCompare(version, new[] { 3, 3, 0 });
            return res < 0 ? (int)ConversionLevel.NewLanguageSetup : (int)ConversionLevel.GuidanceOverrideToShortFormat;
        }

        /// <summary>
        /// Gives the first application version that uses each level. Several levels share 3.7.0,
        /// and an ordinal outside the enum gives null.
        /// </summary>
        public static int[] GetFirstVersionForInternalTarget(int internalLevel)
        {
            switch ((ConversionLevel)internalLevel)
            {
                case ConversionLevel.Old:
                    return new[] { 0, 0, 0 };
                case ConversionLevel.NewStepStructure:
                    return new[] { 2, 9, 0 };
                case ConversionLevel.NewLanguageSetup:
                    return new[] { 3, 0, 0 };
                case ConversionLevel.UniqueIds:
                    return new[] { 3, 3, 0 };
                case ConversionLevel.EventsLinearTimelineFormat:
                    return new[] { 3, 5, 0 };
                case ConversionLevel.EventGroups:
                    return new[] { 3, 7, 0 };
                case ConversionLevel.ToggleEventConfigurationActionToOneList:
                    return new[] { 3, 7, 0 };
                case ConversionLevel.GuidanceOverrideToShortFormat:
                    return new[] { 3, 7, 0 };
                default:
                    return null;
            }
        }

        /// <summary>
        /// Builds a new list on every call, so callers may change it freely.
        /// </summary>
        public static List<int[]> GetSuggestedVersionChoices()
        {
            var output = new List<int[]>();
            output.Add(new[] { 2, 8, 0 });
            output.Add(new[] { 3, 0, 0 });
            output.Add(new[] { 3, 0, 1 });
            output.Add(new[] { 3, 3, 0 });
            return output;
        }

        /// <summary>
        /// Returns the running application's version, not an entry from GetSuggestedVersionChoices.
        /// </summary>
        public static int[] GetLatestSuggestedVersion()
        {
            return ApplicationInformationUtility.Instance.GetVersionArray();
        }

        #region Upgrade Methods

        /// <summary>
        /// Rebuilds the language list from the plain locale strings, skipping null and empty ones.
        /// A null SupportedLanguages yields an empty Languages list, and SupportedLanguages itself
        /// is left as it was.
        /// </summary>
        private static void UpgradeLanguageSetup(Procedure procedure)
        {
            var newLanguages = new List<LanguageSetting>();
            if (procedure.SupportedLanguages != null)
            {
                foreach (string lang in procedure.SupportedLanguages)
                {
                    if (!string.IsNullOrEmpty(lang))
                    {
                        newLanguages.Add(new LanguageSetting { Locale = lang });
                    }
                }
            }

            procedure.Languages = newLanguages;
        }

        /// <summary>
        /// Reverse of UpgradeLanguageSetup: keeps the locale of every non-null setting with a
        /// non-empty locale, and leaves Languages in place.
        /// </summary>
        private static void DowngradeLanguageSetup(Procedure procedure)
        {
            var effectiveLanguages = new List<string>();
            if (procedure.Languages != null)
            {
                foreach (LanguageSetting lang in procedure.Languages)
                {
                    if (lang != null && !string.IsNullOrEmpty(lang.Locale))
                    {
                        effectiveLanguages.Add(lang.Locale);
                    }
                }
            }

            procedure.SupportedLanguages = effectiveLanguages;
        }

        /// <summary>
        /// Turns each old step into one or more new steps, one per run of grouped operations, and
        /// splits old step groups wherever an old step carries an ID. The built list replaces
        /// StepGroups only after every group is done; a null StepGroups is left as is.
        /// </summary>
        private static void UpgradeStepStructure(Procedure procedure)
        {
            if (procedure.StepGroups == null)
            {
                return;
            }

            var newStepGroups = new List<StepGroup>();
            foreach (StepGroup oldStepGroup in procedure.StepGroups)
            {
                var newStepGroup = new StepGroup();
                newStepGroups.Add(newStepGroup);

                var oldSteps = oldStepGroup.Steps;
                if (oldSteps != null)
                {
                    foreach (Step oldStep in oldSteps)
                    {
                        var newStep = new Step();
                        // An ID on an old step starts a new group named by that ID. The current
                        // group is reused only while it is still empty, so a leading ID just names
                        // the first group.
                        if (!string.IsNullOrEmpty(oldStep.ID))
                        {
                            if (newStepGroup.Steps.Count != 0)
                            {
                                newStepGroup = new StepGroup();
                                newStepGroups.Add(newStepGroup);
                            }

                            newStepGroup.ID = oldStep.ID;
                            // The step's own ID is cleared because it moved to the group; it may
                            // be set again below from the operations' guidance ID.
                            newStep.ID = null;
                        }
                        newStepGroup.Steps.Add(newStep);

                        // Example: operations with groups 1, 1, null, 2 give three runs, [1,1],
                        // [null] and [2], and so three steps.
                        var operationGroups = GetGroupedOperations(oldStep);

                        for (int i = 0; i < operationGroups.Count; i++)
                        {
                            var operationGroup = operationGroups[i];

                            // Each run's guidance ID and voice-guidance flag move up from the
                            // operations onto the step. The operations' IDs are then cleared so
                            // the ID lives in one place only.
                            newStep.ID = GetGuidanceIdFromOperations(operationGroup);
                            newStep.MustCompleteVoiceGuidance = GetMustCompleteFromOperations(operationGroup);
                            foreach (Operation op in operationGroup)
                            {
                                op.ID = null;
                            }

                            newStep.Operations = operationGroup;
                            // The first run fills the step created above; each further run gets a
                            // fresh step appended to the same group.
                            if (i < operationGroups.Count - 1)
                            {
                                newStep = new Step();
                                newStep.ID = null;
                                newStepGroup.Steps.Add(newStep);
                            }
                        }
                    }

                    // After the steps are placed, the old group's ID is written to the current new
                    // group, the last one created for this old group, replacing any step ID it
                    // took. When oldSteps is null, the group stays empty and gets no ID.
                    newStepGroup.ID = oldStepGroup.ID;
                }
            }

            procedure.StepGroups = newStepGroups;
        }

        /// <summary>
        /// Splits a step's operations into runs of consecutive operations that share the same
        /// non-null Group. An operation with a null Group always starts its own run, even right
        /// after another null. Null operations are logged and dropped. Example: groups 1, 1, 2,
        /// null, null give [1,1], [2], [null], [null].
        /// </summary>
        private static List<List<Operation>> GetGroupedOperations(Step step)
        {
            var output = new List<List<Operation>>();

            int? lastGroupId = null;

            foreach (Operation operation in step.Operations)
            {
                if (operation == null)
                {
                    Debug.LogWarning("Null operation");
                    continue;
                }

                int? operationGroup = operation.Group;

                if (operationGroup != null && operationGroup == lastGroupId)
                {
                    output.Last().Add(operation);
                }
                else
                {
                    output.Add(new List<Operation> { operation });
                }

                lastGroupId = operationGroup;
            }

            return output;
        }

        /// <summary>
        /// The last non-empty ID in the run wins; if there is none, the result is null.
        /// </summary>
        private static string GetGuidanceIdFromOperations(List<Operation> operationGroup)
        {
            string output = null;
            foreach (Operation operation in operationGroup)
            {
                if (!string.IsNullOrEmpty(operation.ID))
                {
                    output = operation.ID;
                }
            }

            return output;
        }

        /// <summary>
        /// Returns true when any operation in the run has true, otherwise null; a false value is
        /// never carried over. Example: [false, null] gives null, and [false, true] gives true.
        /// </summary>
        private static bool? GetMustCompleteFromOperations(List<Operation> operationGroup)
        {
            bool? mustCompleteVoiceGuidance = null;
            foreach (var operation in operationGroup)
            {
                if (operation.MustCompleteVoiceGuidance != null && operation.MustCompleteVoiceGuidance.Value)
                {
                    mustCompleteVoiceGuidance = operation.MustCompleteVoiceGuidance;
                }
            }

            return mustCompleteVoiceGuidance;
        }

        /// <summary>
        /// Reverse of UpgradeStepStructure, done in place for each step: the step's ID and
        /// voice-guidance flag are pushed back onto its operations, and the step ID is cleared. The
        /// group structure and group IDs stay as they are.
        /// </summary>
        private static void DowngradeStepStructure(Procedure procedure)
        {
            if (procedure.StepGroups == null)
            {
                return;
            }

            foreach (StepGroup newStepGroup in procedure.StepGroups)
            {
                foreach (Step newStep in newStepGroup.Steps)
                {
                    if (newStep.Operations != null && newStep.Operations.Count > 0)
                    {
                        // Several operations are marked as one group with Group 1, while a single
                        // operation gets no group, matching how GetGroupedOperations reads them.
                        if (newStep.Operations.Count > 1)
                        {
                            for (int i = 0; i < newStep.Operations.Count; i++)
                            {
                                Operation operation = newStep.Operations[i];
                                operation.Group = 1;
                                operation.MustCompleteVoiceGuidance = newStep.MustCompleteVoiceGuidance;
                            }
                        }
                        else if (newStep.Operations.Count == 1)
                        {
                            Operation operation = newStep.Operations[0];
                            operation.Group = null;
                            operation.MustCompleteVoiceGuidance = newStep.MustCompleteVoiceGuidance;
                        }

                        // Only the first operation carries the step ID, which is the form
                        // GetGuidanceIdFromOperations reads back.
                        newStep.Operations[0].ID = newStep.ID;
                    }
                    else if (!string.IsNullOrEmpty(newStep.ID))
                    {
                        // A step with an ID but no operations gets a zero-length wait operation,
                        // so the ID and voice-guidance flag still have an operation to live on.
                        newStep.Operations = new List<Operation>();

                        var dummyWaitOperation = new WaitOperation();
                        newStep.Operations.Add(dummyWaitOperation);
                        dummyWaitOperation.Duration = 0;
                        dummyWaitOperation.ID = newStep.ID;
                        dummyWaitOperation.MustCompleteVoiceGuidance = newStep.MustCompleteVoiceGuidance;
                    }

                    newStep.ID = null;
                }
            }
        }


        /// <summary>
        /// Converts each event's activate/deactivate model into an ordered list of event steps: one
        /// step for the activate operations, then one for the deactivate operations, each followed
        /// by the matching actions. Events with neither kind of operation are not touched.
        /// </summary>
        private static void UpgradeEventsToLinearTimelineFormat(Procedure procedure)
        {
            foreach (EventConfiguration eventConfiguration in procedure.EventConfigurations ?? new List<EventConfiguration>())
            {
                var activateOperations = eventConfiguration.ActivateOperations ?? new List<Operation>();
                var deactivateOperations = eventConfiguration.DeactivateOperations ?? new List<Operation>();
                if (activateOperations.Count > 0 || deactivateOperations.Count > 0)
                {
                    Debug.Log("[Events][" + eventConfiguration.ID + "] Upgrading event to linear timeline format");

                    eventConfiguration.Repeat = true;
                    if (eventConfiguration.Steps == null)
                    {
                        eventConfiguration.Steps = new List<EventStep>();
                    }

                    // The first trigger value (the former OnActivation) maps to OnEnter, any other to
                    // OnExit; the same rule applies to deactivation.
                    var activateStep = AddStep(eventConfiguration, activateOperations, eventConfiguration.OnActivateActions ?? new List<ConfigurationAction>(), eventConfiguration.ActivateTrigger == EventConfiguration.EventActivateTrigger.WhenOnePlayerActivates ? MoveInsideAreaOperation.CompletionTrigger.OnEnter : MoveInsideAreaOperation.CompletionTrigger.OnExit);
                    // Either step is null when its operation list is empty. The activate step is
                    // created first, so it comes first in Steps.
                    var deactivateStep = AddStep(eventConfiguration, deactivateOperations, eventConfiguration.OnDeactivateActions ?? new List<ConfigurationAction>(), eventConfiguration.DeactivateTrigger == EventConfiguration.EventDeactivateTrigger.WhenOnePlayerDeactivates ? MoveInsideAreaOperation.CompletionTrigger.OnEnter : MoveInsideAreaOperation.CompletionTrigger.OnExit);

                    // Runs only when activateOperations is non-empty, so activateStep is not null
                    // here. Each operation's exit actions follow the activate step, and its enter
                    // actions become event-level enter actions.
                    foreach (var operation in activateOperations)
                    {
                        activateStep.AfterActions.AddRange(operation.OnExitActions ?? new List<ConfigurationAction>());
                        eventConfiguration.OnEnterActions.AddRange(operation.OnEnterActions ?? new List<ConfigurationAction>());
                        operation.OnEnterActions = new List<ConfigurationAction>();
                        operation.OnExitActions = new List<ConfigurationAction>();
                    }

                    // For deactivate operations, exit actions follow the deactivate step. Enter
                    // actions go after the activate step when there is one, otherwise onto the
                    // event's enter actions.
                    foreach (var operation in deactivateOperations)
                    {
                        deactivateStep.AfterActions.AddRange(operation.OnExitActions ?? new List<ConfigurationAction>());
                        (activateStep != null ? activateStep.AfterActions : eventConfiguration.OnEnterActions).AddRange(operation.OnEnterActions ?? new List<ConfigurationAction>());
                        operation.OnEnterActions = new List<ConfigurationAction>();
                        operation.OnExitActions = new List<ConfigurationAction>();
                    }

                    // The lists are replaced rather than cleared because the new steps hold the
                    // very same list objects. The action list passed to AddStep is
                    // OnActivateActions or OnDeactivateActions itself when not null, so Clear
                    // would empty the steps too.
                    eventConfiguration.ActivateOperations = new List<Operation>();
                    eventConfiguration.DeactivateOperations = new List<Operation>();

                    eventConfiguration.OnActivateActions = new List<ConfigurationAction>();
                    eventConfiguration.OnDeactivateActions = new List<ConfigurationAction>();
                }
            }

            // Creates an event step that reuses the given lists without copying, after setting the
            // completion trigger on every MoveInsideAreaOperation in them. Returns null for an
            // empty list, so no empty step is added.
            EventStep AddStep(EventConfiguration eventConfiguration, List<Operation> operations, List<ConfigurationAction> actions, MoveInsideAreaOperation.CompletionTrigger completionTrigger)
            {
                if (operations.Count == 0)
                {
                    return null;
                }

                if (operations.Count > 1)
                {
                    Debug.Log("[Events][" + eventConfiguration.ID + "] More than one operation in step. This is not supported in the future. Backwards compatible for now, however.");
                }

                foreach (var op in operations)
                {
                    if (op is MoveInsideAreaOperation moveInAreaOperation)
                    {
                        Debug.Log(string.Format("[Events][{0}] Migrating trigger on {1} to {2}", eventConfiguration.ID, op.GetType().Name, completionTrigger));
                        moveInAreaOperation.OperationCompletionTrigger = completionTrigger;
                    }
                }

                var stepGroup = new EventStep { Operations = operations, AfterActions = actions };
                eventConfiguration.Steps.Add(stepGroup);
                return stepGroup;
            }
        }

        /// <summary>
        /// Moves all top-level event configurations into one new group with the ID "Event group",
        /// appended after any existing groups. EventGroups is non-null afterwards.
        /// </summary>
        private static void UpgradeToEventGroups(Procedure procedure)
        {
            if (procedure.EventGroups == null)
            {
                procedure.EventGroups = new List<EventGroup>();
            }

            if (procedure.EventConfigurations != null && procedure.EventConfigurations.Count > 0)
            {
                // The events are copied into a new list before the source is cleared; sharing the
                // list would leave the group empty.
                procedure.EventGroups.Add(new EventGroup
                {
                    ID = "Event group",
                    Events = new List<EventConfiguration>(procedure.EventConfigurations)
                });

                procedure.EventConfigurations.Clear();
            }
        }

        /// <summary>
        /// Replaces the separate Enable and Disable ID lists of each toggle action with one Events
        /// list. Actions are gathered from step operations (enter and exit), from events (enter,
        /// exit and step after-actions), and from the progress actions of transform, move and
        /// rotate operations in both steps and events.
        /// </summary>
        private static void UpgradeToggleEventConfigurationActionToOneList(Procedure procedure)
        {
            var allActions = new List<ConfigurationAction>();
            var newEventGroupOperations = new List<Operation>();
            foreach (var stepGroup in procedure.StepGroups ?? new List<StepGroup>())
            {
                foreach (var step in stepGroup?.Steps ?? new List<Step>())
                {
                    // A step whose Operations is null contributes no actions.
                    allActions.AddRange((step.Operations ?? new List<Operation>()).SelectMany(operation => operation.OnEnterActions ?? new List<ConfigurationAction>()));
                    allActions.AddRange((step.Operations ?? new List<Operation>()).SelectMany(operation => operation.OnExitActions ?? new List<ConfigurationAction>()));
                    newEventGroupOperations.AddRange(step.Operations ?? new List<Operation>());
                }
            }

            // EventGroups is read without a null check; this relies on the event-group conversion,
            // one level earlier, which leaves it non-null.
            foreach (var eventGroup in procedure.EventGroups)
            {
                foreach (var eventConfiguration in eventGroup?.Events ?? new List<EventConfiguration>())
                {
                    allActions.AddRange(eventConfiguration.OnEnterActions ?? new List<ConfigurationAction>());
                    allActions.AddRange(eventConfiguration.OnExitActions ?? new List<ConfigurationAction>());
                    allActions.AddRange((eventConfiguration.Steps ?? new List<EventStep>()).SelectMany(step => step.AfterActions ?? new List<ConfigurationAction>()));
                    newEventGroupOperations.AddRange((eventConfiguration.Steps ?? new List<EventStep>()).SelectMany(step => step.Operations ?? new List<Operation>()));
                }
            }

            // Each matching type check adds that operation's progress actions; other operation
            // types add none.
            foreach (var operation in newEventGroupOperations)
            {
                if (operation is TransformOperation transformOperation)
                {
                    allActions.AddRange(transformOperation.OnProgressActions ?? new List<ConfigurationAction>());
                }
                if (operation is MoveObjectOperation moveObjectOperation)
                {
                    allActions.AddRange(moveObjectOperation.OnProgressActions ?? new List<ConfigurationAction>());
                }
                if (operation is RotateObjectOperation rotateObjectOperation)
                {
                    allActions.AddRange(rotateObjectOperation.OnProgressActions ?? new List<ConfigurationAction>());
                }
            }


            // Only toggle actions among the collected ones are converted; other action types are
            // ignored.
            var toggleActions = allActions
                .Select(action => action as ToggleEventConfigurationsAction)
                .Where(action => action != null)
                .ToList();

            // Enabled IDs are added before disabled ones, and null IDs are skipped. An ID without
            // a prefix is stored in prefixed form as an event ID, while a prefixed one is kept as
            // is.
            foreach (var toggleAction in toggleActions)
            {
                if (toggleAction.Events == null)
                {
                    toggleAction.Events = new List<ToggleEventEntry>();
                }

                foreach (var enabled in (toggleAction.Enable ?? new List<string>()).Where(a => a != null))
                {
                    toggleAction.Events.Add(new ToggleEventEntry
                    {
                        Enabled = true,
                        EventOrEventGroupId = ProcedureIDSet.HasPrefix(enabled) ? enabled : ProcedureIDSet.ShortToPrefix(enabled, IDClass.E_Event)
                    });
                }

                foreach (var disabled in (toggleAction.Disable ?? new List<string>()).Where(a => a != null))
                {
                    toggleAction.Events.Add(new ToggleEventEntry
                    {
                        Enabled = false,
                        EventOrEventGroupId = ProcedureIDSet.HasPrefix(disabled) ? disabled : ProcedureIDSet.ShortToPrefix(disabled, IDClass.E_Event)
                    });
                }

                // Clearing the old lists means a second visit to the same action, for example when
                // it was collected twice, adds no further entries.
                toggleAction.Enable?.Clear();
                toggleAction.Disable?.Clear();
            }
        }

        /// <summary>
        /// Moves the old highlight override settings of operations into GuidanceOverrideSettings
        /// and sets guidance defaults, by traversing the procedure.
        /// </summary>
        private static void UpgradeGuidanceOverrideToShortFormat(Procedure procedure)
        {
            var upgrade = new GuidanceUpgrade();
            upgrade.Traverse(procedure, true);
        }

        /// <summary>
        /// Update acts on procedures, operations and grabbable configuration actions; any other
        /// object is left unchanged.
        /// </summary>
        private class GuidanceUpgrade : TraverseInfo
        {
            protected override void Update(object obj)
            {
                if (obj is Procedure proc)
                {
                    // we want to default true
                    proc.GuidanceEventSettings.ShowProgressIndicator = true;
                }
                else if (obj is Operation op)
                {
                    var old = op.OperationOverrideSettings?.HighlightOverrideSettings;
                    // For a MoveToOperation the guidance settings are rebuilt from scratch before
                    // copying; for other operations the existing GuidanceOverrideSettings object
                    // is updated in place.
                    if (op is MoveToOperation)
                    {
                        // show highlight socket (true) since we want this to be default true for normal operations
                        op.GuidanceOverrideSettings = new HighlightOverrideSettings
                        {
                            ShowHighlightSocket = true,
                        };
                    }

                    // Without old highlight settings, the operation keeps its guidance settings
                    // (the fresh MoveTo defaults or the existing ones), and
                    // OperationOverrideSettings is left as it was.
                    if (old == null) return;
                    var guidance = op.GuidanceOverrideSettings;
                    guidance.ShowThroughGeometry = old.ShowThroughGeometry;
                    guidance.ShowHighlightLine = old.ShowHighlightLine;
                    // The progress indicator is switched on for every migrated operation, and
                    // ShowDirectionalArrows takes the old placement indicator value.
                    guidance.ShowProgressIndicator = true;
                    guidance.ShowHighlightSocket = old.ShowHighlightSocket;
                    guidance.ShowPlacementIndicator = old.ShowPlacementIndicator;
                    guidance.ShowDirectionalArrows = old.ShowPlacementIndicator;
                    guidance.ShowHighlight = old.ShowHighlight;

                    // A shown placement indicator switches the plain highlight off. Example: old
                    // placement indicator true and highlight true give placement true, arrows true
                    // and highlight false.
                    if (guidance.ShowPlacementIndicator == true) guidance.ShowHighlight = false;

                    //Remove the operationOverrideSettings
                    op.OperationOverrideSettings = null;
                }
                else if (obj is GrabbableConfigurationAction grab)
                {
                    // A hidden highlighter turns off both the placement indicator and the
                    // highlight; any other value sets both to null, leaving them unset.
                    if (grab.ShowHighlighter == false)
                    {
                        grab.GuidanceOverrideSettings.ShowPlacementIndicator = false;
                        grab.GuidanceOverrideSettings.ShowHighlight = false;
                    }
                    else
                    {
                        grab.GuidanceOverrideSettings.ShowPlacementIndicator = null;
                        grab.GuidanceOverrideSettings.ShowHighlight = null;
                    }
                }
            }
        }

        #endregion
    }
}
