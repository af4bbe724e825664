/*
 * Edits one target reference inside a content configuration window: its title, whether it is
 * locked, and its removal. The title shown is the last path segment of the reference's Target. A
 * submitted title is cleaned, made unique among the target transform's siblings, and written back
 * as a new Target through an undoable rename record, optionally after a warning popup. References
 * flagged as temporary placeholders are locked, and AllowEdit inserts an editable copy into the
 * sibling TargetReferences list. Which title field, delete and remove controls are usable depends
 * on whether the reference is locked and whether its normalized target comes from a model.
 */
using Common.CVI;
using Pelberia.Common.JsonEditor;
using Pelberia.Common.Setup;
using Pelberia.Common.Undo;
using Synergy.Modules.PopupSystem;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.UnityUtil;
using BelvoTo.Utilities;

namespace Pelberia.Common.Procedures
{
    public class DisplayFoldableTargetReference : DisplayFoldable
    {
        /// <summary>
        /// This group is dimmed to half alpha and made non-interactive while the reference is a
        /// placeholder.
        /// </summary>
        [SerializeField] private CanvasGroup _lockableChildGroup;
        /// <summary>
        /// Shown only while the reference is locked; clicking it inserts an editable copy.
        /// </summary>
        [SerializeField] private Button _allowEditButton;

        /// <summary>
        /// Holds only the last Target segment, and is editable only for non-model references.
        /// </summary>
        [SerializeField] private TMP_InputField _editTitleField;
        [SerializeField] GameObject _renameAliasWarningPopupPrefab;
        [SerializeField] protected Button _removeEditButton;

        protected override void SetupCallbacks()
        {
            base.SetupCallbacks();

            if (_allowEditButton != null)
                _allowEditButton.onClick.AddListener(AllowEdit);
            if (_removeEditButton)
                _removeEditButton.onClick.AddListener(OnDeleteClicked);


            if (_editTitleField != null)
                _editTitleField.onSubmit.AddListener(OnTitleChangeSubmitted);
        }

        /// <summary>
        /// The parameter is unused; the text is read back from the field itself.
        /// </summary>
        private void OnTitleChangeSubmitted(string dummy)
        {
            // Slashes are stripped so a title cannot add path segments, e.g. " Valve/A " becomes
            // "ValveA".
            string newTitle = _editTitleField.text.Trim().Replace("/", "");
            _editTitleField.SetTextWithoutNotify(newTitle);

            TargetReference tRef = _tracker.Value as TargetReference;
            string previousTarget = tRef.Target;
            string newTarget = UpdateTarget(tRef, newTitle);

            // A changed Target goes through the warning path, which then either restores the field
            // or renames.
            if (newTarget != previousTarget)
            {
                ShowRenameAliasWarning(tRef, newTarget);
                return;
            }

            // When nothing changes, for example on an empty title, the field is reset to the
            // unchanged last segment.
            _editTitleField.SetTextWithoutNotify(FormatTitleFromTarget(tRef));
        }

        private void ShowRenameAliasWarning(TargetReference targetRef, string newTarget)
        {
            // With the warning turned off, the rename happens at once.
            if (!RenameAliasWarningPopup.ShouldShowWarningPopup)
            {
                RenameTargetReference(newTarget);
                return;
            }

            RequestPopupSettings popupSettings = new RequestPopupSettings
            {
                Header = "Renaming a Reference"
            };
            popupSettings.Message = "Renaming this reference will break its connections in all procedure steps. You’ll need to update these manually to fix any issues.\n\nAre you sure you want to proceed?";
            popupSettings.MessageType = PopupManager.MessageType.Warning;
            popupSettings.ColorTheme = SynergyPopup.ColorTheme.Background;
            popupSettings.BlockingBackgroundSettings = new BlockingBackgroundSettings
            {
                DisplayBlockingBackground = true
            };
            // Neither button carries its own callback. The cleanup and confirmation actions below
            // are handed to the custom popup instead.
            popupSettings.Buttons = new List<PopupButton>
                {
                    new("Cancel", null, StylableButton.ColorTheme.Secondary),
                    new("Rename Reference", null, StylableButton.ColorTheme.YellowPrimary),
                };

            // Cleanup rebuilds the field from targetRef, whose Target still holds the old value at
            // this point.
            Action cleanupAction = () => { _editTitleField.SetTextWithoutNotify(FormatTitleFromTarget(targetRef)); };
            Action confirmationAction = () => { RenameTargetReference(newTarget); };

            MonoSingleton<PopupManager>.Instance.CallCustomPopup(_renameAliasWarningPopupPrefab.transform, new List<Action>() { cleanupAction, confirmationAction }, popupSettings);
        }

        private void RenameTargetReference(string newTarget)
        {
            // The rename goes through the manager's undo stack on the Target child tracker, and
            // the procedure editor is then told of the instance change.
            RenameTargetReferenceRecord record = new RenameTargetReferenceRecord(_tracker.FindChildNamed("Target"), newTarget);
            _windowFrame.Window.Manager.Undo.RecordAndPerformAction(record);
            CommonSetupScript.StaticReference.ProcedureEditor.InstanceChange();
        }

        /// <summary>
        /// Returns the target path with its last segment replaced by a name that is unique among
        /// its siblings, ignoring case. For example, "Pump" next to "pump" and "Pump1" becomes
        /// "Pump2". After 1000 tries it returns the old target. A null target or an empty title
        /// returns the old target.
        /// </summary>
        private string UpdateTarget(TargetReference tRef, string newTitle)
        {
            string oldTarget = tRef?.Target;
            if (oldTarget == null || string.IsNullOrEmpty(newTitle)) return oldTarget;
            // Only the last segment is replaced, so "Plant/Line/Pump" stays under "Plant/Line".
            string[] segments = oldTarget.Split('/');
            // Relies on the hierarchy lookup returning a HierarchyTransformTarget whose transform
            // has a parent.
            Transform targetTransform = (HierarchyTransformTarget.FindTransformInHierarchyWindow(_tracker.Window.Manager, tRef).Value as HierarchyTransformTarget).TargetTransform;

            // Ensure we don't match with ourselves
            HashSet<string> existingNames = new HashSet<string>();
            foreach (Transform t in targetTransform.parent)
            {
                // Sibling names are lowered so the check below ignores case.
                if (t != targetTransform) existingNames.Add(t.name.ToLower());
            }

            // Suffix counter: the first try has no suffix, then the suffixes 1, 2, 3 and so on are
            // tried.
            int lineNumber = 0;
            string numberSuffix = "";
            bool UpdatedUniqueName = false;
            for (int i = 0; i < 1000; i++)
            {
                // Example: with siblings "valve" and "valve1", the title "Valve" tries "Valve",
                // then "Valve1", and settles on "Valve2".
                string candidateName = newTitle + numberSuffix;
                if (existingNames.Contains(candidateName.ToLower()) == false)
                {
                    newTitle = candidateName;
                    UpdatedUniqueName = true;
                    break;
                }
                else
                {
                    lineNumber += 1;
                    numberSuffix = lineNumber.ToString();
                }
            }

            if (UpdatedUniqueName)
            {
                segments[segments.Length - 1] = newTitle;
                return string.Join('/', segments);
            }
            else
            {
                return tRef.Target;
            }
        }

        protected override void OnDestroy()
        {
            if (_allowEditButton != null)
                _allowEditButton.onClick.RemoveListener(AllowEdit);

            base.OnDestroy();
        }

        protected override void SetTracker(TypeInstanceTracker tracker)
        {
            base.SetTracker(tracker);

            bool interactable = DecideInteractable();
            if (_lockableChildGroup != null)
            {
                _lockableChildGroup.interactable = interactable;
                // Alpha follows the interactable flag: 1 when editable, 0.5 when locked.
                _lockableChildGroup.alpha = _lockableChildGroup.interactable ? 1f : 0.5f;
            }

            TargetReference tRef = tracker.Value as TargetReference;
            // Non-model is false whenever the reference is locked or null.
            bool nonModel = DetermineIsNonModel(interactable, tRef);

            if (_editTitleField != null)
            {
                _editTitleField.interactable = nonModel;
                _editTitleField.SetTextWithoutNotify(FormatTitleFromTarget(tRef));
            }

            // Add button
            if (_allowEditButton != null)
                _allowEditButton.gameObject.SetActive(!interactable);

            // Remove button
            if (_deleteButton != null)
                _deleteButton.gameObject.SetActive(interactable && nonModel);

            // Model-derived references get the remove button instead of delete, and both stay
            // hidden while the reference is locked.
            if (_removeEditButton != null)
                _removeEditButton.gameObject.SetActive(interactable && !nonModel);
        }

        private bool DetermineIsNonModel(bool interactable, TargetReference tRef)
        {
            if (!interactable || tRef == null) return false; // includes the case for "empty" target operation-status references 

            // Remove model prefix and transform path prefix
            string normalizedTarget = ProcedureContentObjectUtility.NormalizeTargetValue(tRef.Target);

            // Assumes the tracker's window is a ProcedureContentConfigurationWindow.
            ProcedureContentConfigurationWindow window = _tracker.Window as ProcedureContentConfigurationWindow;
            if (window.IsFromModel(normalizedTarget)) return false;

            return true;
        }

        /// <summary>
        /// Example: "A/B/C" gives "C", a Target without a slash is returned whole, and a null
        /// reference or Target gives an empty string.
        /// </summary>
        private string FormatTitleFromTarget(TargetReference tRef)
        {
            string oldTarget = tRef?.Target;
            if (oldTarget == null) return "";
            string[] segments = oldTarget.Split('/');
            return segments[segments.Length - 1];
        }
        private void AllowEdit()
        {
            TargetReference targetCopy = _tracker.Value as TargetReference;
            // A JSON round trip with TypeNameHandling.Auto makes a separate copy, so the inserted
            // reference does not share the placeholder's instance.
            targetCopy = JsonHelper.FromJson<TargetReference>(JsonHelper.ToJson(targetCopy, typeNameHandling: Newtonsoft.Json.TypeNameHandling.Auto));
            // Clearing the flag makes the copy count as interactable in DecideInteractable.
            targetCopy.IsTempPlaceHolder = null;

            // The copy is inserted into the TargetReferences list found two levels up, through the
            // window's undo stack.
            InsertActionRecord rec = new InsertActionRecord(_tracker.Parent.Parent.FindChildNamed("TargetReferences"), typeof(TargetReference), targetCopy, true);
            _tracker.Window.UndoStack.RecordAndPerformAction(rec);
        }

        protected override void OnDeleteClicked()
        {

            HierarchyTransformTarget hierarchyTarget = HierarchyTransformTarget.FindTransformInHierarchyWindow(_tracker.Window.Manager, _tracker.Value as TargetReference).Value as HierarchyTransformTarget;
            ActionRecord rec = null;

            // A reference backed by a temporary hierarchy target is deleted with a record that
            // also carries the temporary tracker address; other references use a plain delete.
            if (hierarchyTarget.TempTargetReferenceObject != null)
            {
                Debug.Log("Delete target ref with underlying temptarget");
                rec = new DeleteTargetReferenceRecord(_tracker, hierarchyTarget.TempTrackerAddress);
            }
            else
            {
                Debug.Log("Delete target ref without underlying temptarget");
                rec = new DeleteActionRecord(_tracker);
            }

            _tracker.Window.UndoStack.RecordAndPerformAction(rec);
        }

        protected virtual bool DecideInteractable()
        {
            TargetReference targetReference = _tracker.Value as TargetReference;
            // Any value of IsTempPlaceHolder, true or false, locks the reference. Only a missing
            // value or a null reference counts as interactable.
            return targetReference == null || (!targetReference.IsTempPlaceHolder.HasValue);

        }
    }
}
