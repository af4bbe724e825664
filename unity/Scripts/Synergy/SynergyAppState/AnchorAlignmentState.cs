using Synergy.StateManager;

namespace Synergy.SynergyAppState
{
    /// <summary>
    /// Whether the shared space is anchored to the room (by a QR code) and whether the user is
    /// aligning it right now.
    /// </summary>
    public class AnchorAlignmentState : StateHolder<AnchorAlignmentState>
    {
        public enum EAlignmentState
        {
            Disabled,
            PendingDisable,
            AnchorRootDeactivated,
            InProgress,
            Alignment,
            HAS_ANCHOR,
            aligning = InProgress,
            aligned = HAS_ANCHOR,
        }

        public readonly string QrNotAvailableHeaderGeneral = "QR code scanning not available";
        public readonly string QrNotAvailableMessageGeneral = "This device cannot scan QR codes: the app has no access to the camera.";

        public StateField<EAlignmentState> AlignmentState = new StateField<EAlignmentState>(EAlignmentState.Disabled, nameof(AlignmentState));
        /// <summary>
        /// The app may use the camera to scan QR codes.
        /// </summary>
        public StateField<bool> QrCamAccess = new StateField<bool>(false);
    }
}
