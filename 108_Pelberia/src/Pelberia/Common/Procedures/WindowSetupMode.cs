/*
 * Serializable window layouts: the first group covers content, steps, events and reports; the
 * second covers content editing and beginner or expert playback and editing.
 */
using System;
using JetBrains.Annotations;

namespace Pelberia.Common.Procedures
{
    [Serializable]
    [UsedImplicitly]
    public enum WindowSetupMode
    {
        None,
        ContentList,
        Steps,
        Events,
        Misc,
        Report,

        ContentEditHierarchy,
        ContentEditMisc,
        ExpertNormal,
        BeginnerGuidancePlayback,
        ExpertGuidancePlayback,
        BeginnerStepPlayback,
        ExpertStepPlayback,
        ExpertEditContent,
        ExpertStepEdit,
    }
}
