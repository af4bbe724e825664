using System;
using Microsoft.MixedReality.Toolkit.Input;
using Pelberia.Common.Highlighting;
using Pelberia.Common.Procedures;
using UnityEngine;

namespace Pelberia.Common
{
    /// <summary>
    /// Makes a procedure object grabbable for the rest of the procedure (the "Make Grabbable"
    /// configuration action): a rigidbody that stays put until grabbed (or falls at once, for
    /// immediate physics), the hand interaction and a highlight. Steps that work with the object
    /// (grab and place, look at, use tool) listen to it being taken and let go.
    /// </summary>
    public class GrabbableController : MonoBehaviour
    {
        /// <summary>Held or let go, with the pointer that holds it (null when let go).</summary>
        public event Action<bool, IMixedRealityPointer> GrabbableUpdated;

        public bool IsGrabbed { get; private set; }

        /// <summary>Stays where it is let go ("no physics") instead of falling.</summary>
        public bool EndAsKinematic { get; private set; }

        public Highlighter Highlighter { get; private set; }

        private ProcedurePlayer _player;
        private GrabbableConfigurationAction _configuration;
        private ObjectInteractionHelper _interaction;
        private Rigidbody _rigidbody;
        private bool _addedRigidbody;

        /// <summary>Applies the action's change to the object: grabbable in one of the three ways, or not grabbable any more.</summary>
        public static void Setup(GameObject go, GrabbableConfigurationAction configuration, ProcedurePlayer player)
        {
            var controller = go.GetComponent<GrabbableController>();
            if (configuration.ObjectBehavior == GrabbableConfigurationAction.GrabbableChange.NotGrabbable)
            {
                if (controller != null)
                    controller.ForceDestroy();
                return;
            }

            if (controller == null)
                controller = go.AddComponent<GrabbableController>();
            controller.Configure(configuration, player);
        }

        private void Configure(GrabbableConfigurationAction configuration, ProcedurePlayer player)
        {
            _configuration = configuration;
            _player = player;
            EndAsKinematic = configuration.ObjectBehavior == GrabbableConfigurationAction.GrabbableChange.PersistentKinematic;

            _rigidbody = GetComponent<Rigidbody>();
            if (_rigidbody == null)
            {
                _rigidbody = gameObject.AddComponent<Rigidbody>();
                _addedRigidbody = true;
            }
            _rigidbody.useGravity = true;
            _rigidbody.isKinematic = configuration.ObjectBehavior != GrabbableConfigurationAction.GrabbableChange.Dynamic;

            SetupHighlighter();

            _interaction = gameObject.GetComponent<ObjectInteractionHelper>() ?? gameObject.AddComponent<ObjectInteractionHelper>();
            _interaction.Setup(player, gameObject, Highlighter, player.HighlightSettings, true, false,
                PressOperation.PressInteractionType.Grab, OnGrabbed, OnReleased, null, null, null, EndAsKinematic);
        }

        private void SetupHighlighter()
        {
            Highlighter = gameObject.AddComponent<Highlighter>();
            Highlighter.SetupSettings(_configuration.GetOverridenSettings(_player.State.Procedure), _configuration.HighlightOffset);
        }

        private void OnGrabbed(IMixedRealityPointer pointer)
        {
            IsGrabbed = true;
            GrabbableUpdated?.Invoke(true, pointer);
        }

        private void OnReleased(bool forced)
        {
            IsGrabbed = false;
            GrabbableUpdated?.Invoke(false, null);
        }

        /// <summary>Whether a hand holds the object now (also while the interaction has not reported the grab yet).</summary>
        public bool CheckIfHeld() => IsGrabbed || (_interaction != null && _interaction.Interacting);

        /// <summary>A tool step removed the highlight while the tool was in use: it comes back.</summary>
        public void ResetAfterUseTool()
        {
            if (Highlighter == null)
                SetupHighlighter();
        }

        /// <summary>Lets go and takes everything it added off the object.</summary>
        public void ForceDestroy()
        {
            if (IsGrabbed)
                OnReleased(true);
            if (_interaction != null)
            {
                _interaction.ClearSubscriptions();
                Destroy(_interaction);
            }
            if (Highlighter != null)
                Destroy(Highlighter);
            if (_addedRigidbody && _rigidbody != null)
                Destroy(_rigidbody);
            Destroy(this);
        }
    }
}
