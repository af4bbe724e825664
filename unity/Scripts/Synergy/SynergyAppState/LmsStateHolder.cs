using Synergy.StateManager;

namespace Synergy.SynergyAppState
{
    /// <summary>The LMS (SCORM) launch the app was started with, if any, and how far the trainee has come.</summary>
    public class LmsStateHolder : StateHolder<LmsStateHolder>
    {
        public enum TrainingStatusEnum
        {
            FreeMode,
            InProgress,
            Completed,
        }

        public StateField<ScormPackageInfo> ScormPackageInfo = new StateField<ScormPackageInfo>(default);
        public StateField<TrainingInfo> TrainingInfo = new StateField<TrainingInfo>(null);
        public StateField<TrainingStatusEnum> TrainingStatus = new StateField<TrainingStatusEnum>(TrainingStatusEnum.FreeMode);
    }

    /// <summary>The SCORM package the LMS launched the app for, and the learner.</summary>
    public struct ScormPackageInfo
    {
        public string SpaceVersion;
        public string PackageId;
        public string PackageVersion;
        public string LmsHost;
        public string LearnerId;
        public string LearnerName;
    }

    /// <summary>The training an LMS launch asks for: the space, a multi-user session to join, and whether to say when it is done.</summary>
    public class TrainingInfo
    {
        public string TargetSpaceId;
        public bool ShowCompletedPopup = true;
        public string MultiuserTrainingId;
    }
}
