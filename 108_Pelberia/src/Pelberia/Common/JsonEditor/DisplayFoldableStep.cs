/*
 * Foldable for Step values with an icon that sums up the step's operations, plus buttons to
 * test-play from this step or to insert a step before or after it. Setup sets the icon only when
 * the value is a Step. The button handlers end any search first and then work through the parent
 * tracker. Play-from-step finds the step and its group by index and passes them to the
 * ProcedureEditor, while the add buttons record an insert into the parent list on the undo stack.
 */
using System.Linq;
using Pelberia.Common.Procedures;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Pelberia.Common.JsonEditor
{
    public class DisplayFoldableStep : DisplayFoldable
    {
        [SerializeField]
        private TMP_Text _iconSuperscript;

        [SerializeField]
        private Button _playFromStepButton;

        [SerializeField]
        private Button _addElementBeforeButton;

        [SerializeField]
        private Button _addElementAfterButton;

        [SerializeField]
        private Sprite _defaultIcon;

        public override void Setup(JsonWindowFrame frame, TypeInstanceTracker tracker, string label, bool nullable, DisplayBase parent,
            bool isNewSetup)
        {
            base.Setup(frame, tracker, label, nullable, parent, isNewSetup);

            if (tracker.Value is not Step step)
            {
                return;
            }

            SetIconFromStepOperations(step);
        }

        protected override void SetupCallbacks()
        {
            base.SetupCallbacks();

            _playFromStepButton.onClick.AddListener(OnPlayFromStepClicked);
            _addElementBeforeButton.onClick.AddListener(OnAddStepBeforeClicked);
            _addElementAfterButton.onClick.AddListener(OnAddStepAfterClicked);
        }

        private void SetIconFromStepOperations(Step step)
        {
            var operations = step.Operations;

            // Use the sprite of the first operation with an icon
            var firstIconSprite = operations
                .Select(operation => DisplayTypeInfo.GetCachedInfoForType(operation.GetType()).IconSprite)
                .FirstOrDefault(sprite => sprite != null);

            bool hasIconSprite = firstIconSprite != null;

            if (hasIconSprite && operations.Count > 1)
            {
                _iconSuperscript.gameObject.SetActive(true);
                // For example, three operations with an icon found show "+2"; the count includes
                // operations that have no icon.
                _iconSuperscript.text = $"+{operations.Count - 1}";
            }
            else
            {
                _iconSuperscript.gameObject.SetActive(false);
            }

            // With no icon at all, the default sprite is shown in light gray instead of dark gray.
            _icon.sprite = hasIconSprite ? firstIconSprite : _defaultIcon;
            _icon.color = hasIconSprite ? _stylesheet.DarkGrayColor : _stylesheet.LightGrayColor;
            _icon.gameObject.SetActive(true);
        }

        private void OnPlayFromStepClicked()
        {
            _tracker.Window.Manager.EndSearch(false);
            // operations list node
            TypeInstanceTracker trackerParent = _tracker.Parent;
            // stepIndex is this step's position in the list that holds it.
            int stepIndex = trackerParent.GetIndexOf(_tracker.Value);
            // steps list node
            TypeInstanceTracker operationsListParent = trackerParent.Parent;
            // goal node will have parent "entities" or "workflows" which are list wrappers
            int groupIndex = operationsListParent.Parent.GetIndexOf(operationsListParent.Value);
            // groupIndex is the position of that list's owner within its own parent, so every
            // tracker in this chain must have a parent; StateTarget takes the group index first,
            // then the step index.
            _tracker.Window.Manager.GetComponent<ProcedureEditor>().SaveAndTestPlay(new StateTarget(groupIndex, stepIndex));
        }

        private void OnAddStepBeforeClicked()
        {
            _tracker.Window.Manager.EndSearch(false);
            AddStep(false);
        }

        private void OnAddStepAfterClicked()
        {
            _tracker.Window.Manager.EndSearch(false);
            AddStep(true);
        }

        private void AddStep(bool after)
        {
            if (_tracker.Value != null)
            {
                TypeInstanceTracker trackerParent = _tracker.Parent;
                int index = trackerParent.GetIndexOf(_tracker.Value);
                // Before inserts at the step's own index, which pushes it down; after inserts at
                // index + 1, so a step at index 2 gives position 2 or 3.
                InsertActionRecord action = new InsertActionRecord(trackerParent, trackerParent.TypeInfo.ChildType, index + (after ? 1 : 0));
                if (action.Valid)
                {
                    _tracker.Window.UndoStack.RecordAndPerformAction(action);
                }
            }
        }
    }
}
