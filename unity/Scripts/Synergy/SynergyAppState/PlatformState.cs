using Synergy.StateManager;
using UnityEngine;

namespace Synergy.SynergyAppState
{
    /// <summary>
    /// What the app runs on, published at start by PlatformSpecificSetup from the platform the
    /// scene is set up for.
    /// </summary>
    public class PlatformState : StateHolder<PlatformState>
    {
        /// <summary>
        /// The platforms a scene can be set up for, under the names the scripts use.
        /// </summary>
        public enum Type
        {
            NotSet,
            Pc,
            Mac,
            IOS,
            Android,
            VR,
            Quest,
            HoloLens2,
            AR,
            Vision,
            DesktopVr,
            HybridMultiUser,
            Default = NotSet,
            Windows = Pc,
            Desktop = Pc,
            DESKTOP = Pc,
            Standalone = Pc,
            iOS = IOS,
            uIOS = IOS,
            IDevice = IOS,
            Vr = VR,
            XR = VR,
            Oculus = Quest,
            Mr = HoloLens2,
        }

        /// <summary>
        /// The mode a headset or AR device is in: the headset's own space, a camera passthrough
        /// (AR) or the shared space.
        /// </summary>
        public enum SubState
        {
            Unity,
            Vr,
            Ar,
            Space,
        }

        /// <summary>
        /// Set when the application starts quitting, so scripts torn down with it skip their
        /// cleanup of states that are already gone.
        /// </summary>
        public static bool IsQuitting { get; private set; }

        static PlatformState()
        {
            Application.quitting += () => IsQuitting = true;
        }

        public readonly Type PlatformType;
        public StateField<SubState> PlatformSubState;

        public StateField<bool> IsEditor = new StateField<bool>(false);
        public StateField<bool> IsIntegrationTest = new StateField<bool>(false);
        public StateField<bool> IsPC;
        public StateField<bool> IsMac;
        public StateField<bool> IsIOS;
        public StateField<bool> IsIphone;
        public StateField<bool> IsIpad;
        public StateField<bool> IsVisionOS;
        public StateField<bool> IsVR;
        public StateField<bool> IsOculusQuest;
        public StateField<bool> IsPicoHeadset;
        public StateField<bool> Is2dPlatform;
        public StateField<bool> IsARSupported;

        /// <summary>
        /// The procedure builder is a desktop tool.
        /// </summary>
        public bool IsProcedureBuilderSupportedOnPlatform => Is2dPlatform && !IsIOS;

        public PlatformState(Type platform, SubState initialSubState, bool simulateIphoneInEditor = false)
        {
            PlatformType = platform;
            PlatformSubState = new StateField<SubState>(initialSubState, nameof(PlatformSubState));

            bool isIOS = platform == Type.IOS;
            bool isIpad = isIOS && SystemInfo.deviceModel.Contains("iPad");
            bool isVR = platform == Type.VR || platform == Type.Quest || platform == Type.DesktopVr || platform == Type.HoloLens2;

            IsPC = new StateField<bool>(platform == Type.Pc);
            IsMac = new StateField<bool>(platform == Type.Mac);
            IsIOS = new StateField<bool>(isIOS);
            IsIpad = new StateField<bool>(isIpad);
            IsIphone = new StateField<bool>((isIOS && !isIpad) || (simulateIphoneInEditor && Application.isEditor));
            IsVisionOS = new StateField<bool>(platform == Type.Vision);
            IsVR = new StateField<bool>(isVR);
            IsOculusQuest = new StateField<bool>(platform == Type.Quest);
            IsPicoHeadset = new StateField<bool>(platform == Type.Android && SystemInfo.deviceModel.Contains("Pico"));
            Is2dPlatform = new StateField<bool>(platform == Type.Pc || platform == Type.Mac || isIOS || platform == Type.Android);
            IsARSupported = new StateField<bool>(isIOS || platform == Type.AR || platform == Type.Vision || platform == Type.HoloLens2);
        }

        /// <summary>
        /// The platform's name as a user reads it, e.g. in "not available for iPhone".
        /// </summary>
        public string UserFormattedPlatformName()
        {
            if (IsIphone) return "iPhone";
            if (IsIpad) return "iPad";
            switch (PlatformType)
            {
                case Type.Pc: return "PC";
                case Type.Mac: return "Mac";
                case Type.Vision: return "Apple Vision Pro";
                case Type.Quest: return "Meta Quest";
                case Type.HoloLens2: return "HoloLens 2";
                case Type.Android: return "Android";
                case Type.AR: return "AR";
                default: return "VR";
            }
        }
    }
}
