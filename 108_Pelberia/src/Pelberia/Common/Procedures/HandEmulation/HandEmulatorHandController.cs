/*
 * Thin wrapper over an avatar hand used as the emulator's hand model. Awake makes the hand
 * visible, and SetHandPose forwards to the pose handler. GrabPointParent is only stored here;
 * HandEmulator and HandEmulatorGrabPoint set and compare it to track which point holds the hand.
 */
using Pelberia.Common.Multiplayer.Avatars;
using UnityEngine;

namespace Pelberia.Common.Procedures.HandEmulation
{
    public class HandEmulatorHandController : MonoBehaviour
    {
        [SerializeField] private AvatarHandPoseHandler _avatarHandPoseHandler;
        [SerializeField] private AvatarHand _avatarHand;
        
        private Transform _grabPointParent;
        public Transform GrabPointParent
        {
            get { return _grabPointParent; }
            set { _grabPointParent = value; }
        }

        private void Awake()
        {
            _avatarHand.SetHandVisibility(true, false);
        }

        public void SetHandPose(HandPose handPose, bool instant)
        {
            _avatarHandPoseHandler.SetPose(handPose, instant, false);
        }
    }
}
