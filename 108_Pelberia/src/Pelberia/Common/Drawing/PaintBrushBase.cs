/*
 * Paint brush tool that keeps a drawing color and a 3D flag and applies them to the pen tip object
 * it is handed on spawn. Awake waits for the ToolInteractionState singleton. On spawn the brush
 * takes the DrawingPenTip, configures its implementor and synchronizer, and registers itself as
 * the grabbed pen tool. On despawn it clears that registration only if it still holds it. Color
 * changes go through the DrawingColor setter, which forwards them to the tip's synchronizer
 * whenever a tip exists.
 */
using UnityEngine;
using BelvoTo.DrawingSynchronization;
using BelvoTo.ContentSystem;
using Synergy.SynergyAppState;
using Synergy.StateManager;

namespace Pelberia.Common.Drawing
{
    public class PaintBrushBase : DrawingToolBase
    {
        [SerializeField, Tooltip("Spawn point where Markers will visually appear.")]
        protected DrawingPenTip penTip;

        /// <summary>
        /// Opaque black by default; this value is pushed to each tip when it spawns.
        /// </summary>
        Color _drawingColor = new Color(0.0f, 0.0f, 0.0f, 1);
        public Color DrawingColor
        {
            get => _drawingColor;
            // Forwards the color with a second argument of false; SetColor below adds a further
            // call with true.
            set
            {
                _drawingColor = value;
                if (penTip != null)
                {
                    penTip.GetComponent<DrawingSynchronizer>().SetColor(DrawingColor, false);
                }
            }
        }

        /// <summary>
        /// Copied to the tip's SynergyDrawingImplementor only in OnToolSpawned, so changing it
        /// later does not affect a tip that already exists.
        /// </summary>
        public bool Allow3D = true;

        protected ToolInteractionState _toolState;
        protected override void Awake()
        {
            base.Awake();
            // _toolState stays null until the singleton exists; OnToolDespawned checks for that
            // null.
            SynergyStateManager.WaitForSingleton<ToolInteractionState>(
                this,
                () =>
                {
                    _toolState = SynergyStateManager.GetSingleton<ToolInteractionState>();
                }
                );
        }
        [SerializeField] Transform _lerpBackToPosition;
        public Transform LerpBackToPosition { get => _lerpBackToPosition; set => _lerpBackToPosition = value; }

        protected override void OnToolSpawned(GameObject obj)
        {
            base.OnToolSpawned(obj);
            penTip = obj.GetComponent<DrawingPenTip>();
            penTip.GetComponent<SynergyDrawingImplementor>().Allow3D = Allow3D;
            penTip.GetComponent<DrawingSynchronizer>().SetColor(DrawingColor, false);
            // Registers this brush when a tip was found, otherwise writes back the current value
            // unchanged.
            _toolState.DrawingPenToolGrabbed.Set(penTip != null ? this : _toolState.DrawingPenToolGrabbed.Value, false);
        }

        public void DeletePen()
        {
            Destroy(gameObject);
        }
        protected override void OnDestroy()
        {
            if (PlatformState.IsQuitting)  // destruction can happen after SimpleUserStates were destroyed
            {
                return;
            }
            base.OnDestroy();
            // Drops subscriptions owned by this component, including the WaitForSingleton
            // registration from Awake.
            SynergyStateManager.ClearAllSubscriptions(this);
        }

        public void SetColor(Color col)
        {
            // The property already pushes the color with false; the block below sends it again
            // with true, after null-checking both the tip and its synchronizer.
            DrawingColor = col;
            if (penTip != null)
            {
                if (penTip.GetComponent<DrawingSynchronizer>() != null)
                {
                    penTip.GetComponent<DrawingSynchronizer>().SetColor(DrawingColor, true);
                }
            }
        }

        protected override void OnToolDespawned(GameObject laserObject)
        {
            base.OnToolDespawned(laserObject);
            // Clears the registration only when it still points at this brush, so a brush
            // registered later keeps its entry.
            if (_toolState != null && _toolState.DrawingPenToolGrabbed.Value == this)
            {
                _toolState.DrawingPenToolGrabbed.Set(null, false);
            }
        }

    }
}
