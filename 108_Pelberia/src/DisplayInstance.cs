/*
 * A foldable editor display for a ContentInstance. It shows how many dependencies reference the
 * instance, asks for confirmation before deleting it, and follows the window manager's undo
 * system. When a change to an Alias field is done or undone, it calls the procedure editor's
 * InstanceChange. Undo handlers are added in SetupCallbacks, removed in OnDestroy, and ignore
 * records from other windows.
 */
using System.Collections.Generic;
using System.Linq;
using Common.CVI;
using Pelberia.Common.JsonEditor;
using Pelberia.Common.Procedures;
using Pelberia.Common.Setup;
using Pelberia.Common.Undo;
using Synergy.Modules.PopupSystem;
using TMPro;
using UnityEngine;
using BelvoTo.Utilities;
public class DisplayInstance : DisplayFoldable
{
    [SerializeField] private TMP_Text _refCountText;
    [SerializeField] private GameObject _renameAliasWarningPopupPrefab;
    protected override void SetupCallbacks()
    {
        base.SetupCallbacks();
        // Paired with the removals in OnDestroy.
        _windowFrame.Window.Manager.Undo.OnPostDoAction += OnActionPerformed;
        _windowFrame.Window.Manager.Undo.OnPostUndoAction += OnUndoActionPerformed;
    }
    protected override void OnDestroy()
    {
        // Guards against the window, manager or undo system already being gone at destroy time.
        if(_windowFrame.Window?.Manager?.Undo != null)
        {
            _windowFrame.Window.Manager.Undo.OnPostDoAction -= OnActionPerformed;
            _windowFrame.Window.Manager.Undo.OnPostUndoAction -= OnUndoActionPerformed;
        }
        base.OnDestroy();
    }

    protected override void OnDeleteClicked()
    {
        // Deletion only happens through base.OnDeleteClicked when Delete is pressed; Cancel
        // carries no action.
        var message = new RequestPopupSettings
        {
            Header = "Delete instance",
            Message = "Are you sure you wish to delete this instance from the procedure?",
            MessageType = PopupManager.MessageType.Important,
            ColorTheme = SynergyPopup.ColorTheme.Warning,
            BlockingBackgroundSettings = new BlockingBackgroundSettings
            {
                DisplayBlockingBackground = true
            },
            Buttons = new List<PopupButton>
            {
                new PopupButton("Cancel", null, StylableButton.ColorTheme.Faint),
                new PopupButton("Delete",()=>
                {base.OnDeleteClicked();},StylableButton.ColorTheme.Faint)
            }
        };
        var popup = MonoSingleton<PopupManager>.Instance.CallRequestPopup(message);
    }

    public override void QuickUpdate()
    {
        base.QuickUpdate();
        // The tracker is expected to hold a ContentInstance here.
        ContentInstance contentInstance = _tracker.Value as ContentInstance;
        //dependency ref count
        UpdateRefCount(_refCountText, contentInstance.UID, ProcedureDependencies.DepClass.Instance);
    }

    private void OnActionPerformed(ActionRecord record)
    {

        // Each record carries its window, and records from any other window are ignored.
        if (record.Window != _windowFrame.Window)
        {
            return;
        }

        if (record is SetActionRecord setActionRecord)
        {
            var instanceName = GetChangedInstanceIfAlias(setActionRecord, out var instance);
            // Only emptiness is checked, so renaming an alias to an empty string triggers no
            // InstanceChange.
            if (string.IsNullOrEmpty(instanceName))
                return;
            CommonSetupScript.StaticReference.ProcedureEditor.InstanceChange();
        }
    }

    private void OnUndoActionPerformed(ActionRecord record, bool shouldFocus)
    {
        if (record.Window != _windowFrame.Window)
        {
            return;
        }

        if (record is SetActionRecord setActionRecord)
        {
            // Same test as for a performed action, so undoing an alias edit refreshes as well.
            var instanceName = GetChangedInstanceIfAlias(setActionRecord, out var instance);
            if (string.IsNullOrEmpty(instanceName))
                return;
            
            CommonSetupScript.StaticReference.ProcedureEditor.InstanceChange();
            
        }
    }

    private string GetChangedInstanceIfAlias(SetActionRecord setActionRecord, out ContentInstance instance)
    {
        var elementAddress = setActionRecord.ElementAddress;
        instance = null;
        if (elementAddress == null)
            return null;
        
        // Only edits whose last address segment is "Alias" count.
        if (elementAddress.Last() != "Alias")
            return null;
        // The instance comes from this display's tracker, not from the record.
        instance = _tracker.Value as ContentInstance;
        return instance?.Alias;
    }


}
