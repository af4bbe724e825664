/*
 * Enum display for EventGroup.EditorSimulateSettings that asks the player to refresh its detailed
 * editor state whenever a do or undo in this display's window sets a value of that type. It
 * subscribes to the undo stack's post-do and post-undo events in SetupCallbacks and unsubscribes
 * in OnDestroy.
 */
using Pelberia.Common.Procedures;
using Pelberia.Common.Undo;

namespace Pelberia.Common.JsonEditor
{
    public class DisplayEventGroupSimulateSetting : DisplayEnum
    {
        protected override void SetupCallbacks()
        {
            base.SetupCallbacks();
            _windowFrame.Window.Manager.Undo.OnPostDoAction += OnActionPerformed;
            _windowFrame.Window.Manager.Undo.OnPostUndoAction += OnUndoActionPerformed;
        }

        protected override void OnDestroy()
        {
            // Window, Manager or Undo may already be gone at teardown, in which case unsubscribing
            // is skipped.
            if (_windowFrame.Window?.Manager?.Undo != null)
            {
                _windowFrame.Window.Manager.Undo.OnPostDoAction -= OnActionPerformed;
                _windowFrame.Window.Manager.Undo.OnPostUndoAction -= OnUndoActionPerformed;
            }

            base.OnDestroy();
        }

        private void OnActionPerformed(ActionRecord record)
        {
            UpdateScene(record);
        }

        private void OnUndoActionPerformed(ActionRecord record, bool shouldFocus)
        {
            UpdateScene(record);
        }

        private void UpdateScene(ActionRecord record)
        {
            // Actions from other windows raise the same undo events and are ignored here.
            if (record.Window != _windowFrame.Window)
            {
                return;
            }

            if (record is not SetActionRecord setAction)
            {
                return;
            }

            // is this the right type
            if (setAction.NewValueType != typeof(EventGroup.EditorSimulateSettings))
            {
                return;
            }

            _player.RefreshDetailedEditorState();
        }
    }
}
