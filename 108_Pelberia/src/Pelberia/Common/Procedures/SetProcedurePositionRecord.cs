/*
 * Undoable placement change. It sets a boolean placement mode through the base record and moves
 * both the procedure viewer's root transform and the player's elements parent. The old world
 * position, rotation and elements local position are read at construction; the new ones are passed
 * in. Do and Undo apply one set or the other, invoke the optional change callback, and then let
 * the base set or restore the mode.
 */
using System;
using Pelberia.Common.JsonEditor;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class SetProcedurePositionRecord : SetActionRecord
    {
        private Vector3 _oldPosition;
        private Vector3 _newPosition;
        private Quaternion _oldRotation;
        private Quaternion _newRotation;
        private Vector3 _oldElementsPosition;
        private Vector3 _newElementsPosition;
        private ProcedureViewer _viewer;
        private ProcedurePlayer _player;
        private Action _changeTriggered;

        public SetProcedurePositionRecord(TypeInstanceTracker placementModeTracker, bool newMode, Vector3 newPosition, Quaternion newRotation, Vector3 newElementsPosition, Action changeTriggered) : base(placementModeTracker, newMode)
        {
            // Setup runs only if the base constructor left the record valid; the record is marked
            // invalid during setup and valid again at the end.
            if (_valid)
            {
                _valid = false;

                var manager = Synergy.StateManager.SynergyStateManager.GetSingleton<ProcedureManagerState>();
                _viewer = manager.CurrentProcedureViewer;
                _player = _viewer.GetProcedurePlayer();
                var parentTransform = _viewer.GetViewerRootTransform();
                // Old values come from the transforms at construction time, so Undo returns to
                // that state even if the viewer moved before Do ran.
                _oldPosition = parentTransform.position;
                _oldRotation = parentTransform.rotation;
                _oldElementsPosition = _player.ElementsParent.transform.localPosition;

                _newPosition = newPosition;
                _newRotation = newRotation;
                _newElementsPosition = newElementsPosition;
                
                _valid = true;
                _changeTriggered = changeTriggered;
            }
        }

        public override void Do()
        {
            var parentTransform = _viewer.GetViewerRootTransform();
            parentTransform.position = _newPosition;
            parentTransform.rotation = _newRotation;
            // The elements parent is moved in local space, relative to the viewer root set just
            // above.
            _player.ElementsParent.transform.localPosition = _newElementsPosition;
            _changeTriggered?.Invoke();
            base.Do();
        }

        public override void Undo()
        {
            var parentTransform = _viewer.GetViewerRootTransform();
            parentTransform.position = _oldPosition;
            parentTransform.rotation = _oldRotation;
            _player.ElementsParent.transform.localPosition = _oldElementsPosition;
            _changeTriggered?.Invoke();
            base.Undo();
        }
    }
}
