/*
 * Lets the user pick a hotkey bound to no action, rejecting a choice that clashes with another key
 * or fails the supplied validator. Only a clean choice reaches the base dialog's accept.
 */
using System.Collections.Generic;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Interfaces;

namespace Pelberia.Editor.ViewModel.Dialogs;

/// <summary>
/// Assigns a hotkey with no action bound (None). Nothing is saved here; the caller reads the
/// chosen key after Accept.
/// </summary>
public class AssignNonActionHotkeyDialogViewModel : AssignHotKeyDialogViewModel
{
    private readonly IDataValidator<HotKey> _hotkeyValidator;

    public AssignNonActionHotkeyDialogViewModel(HotKey existingHotkey, InfrastructureBroker infrastructureBroker, AppBroker appBroker, List<AppAction> actionKeyList, IDataValidator<HotKey> hotkeyValidator)
        : base(infrastructureBroker, appBroker, ActionKeys.None, actionKeyList, false)
    {
        Action = new AppAction(ActionKeys.None, existingHotkey, null);
        // NewKey starts as the existing hotkey, so the dialog opens showing it.
        NewKey = existingHotkey;
        _hotkeyValidator = hotkeyValidator;
    }

    protected override void Save()
    {
    }

    public override void Accept()
    {
        if (NewKey.HasValue)
        {
            // Checks run only when the chosen key differs from Key. An unset NewKey skips them and
            // goes straight to base.Accept.
            if (Key != NewKey.GetValueOrDefault(HotKey.None))
            {
                // Each of the three failures shows the same in-use message, including a validator
                // rejection whose message is discarded. Returning before base.Accept keeps the
                // dialog open.
                if (IsNewKeyAlreadyUsedAsKey || IsNewKeyAlreadyUsedAsAlternative || !_hotkeyValidator.Validate(NewKey.Value, out _))
                {
                    ShowHotKeyAlreadyUsedDialog(NewKey.Value);
                    return;
                }
            }
        }

        base.Accept();
    }
    private void ShowHotKeyAlreadyUsedDialog(HotKey hotKey)
    {
        DialogService.MessageBox("Hotkey in use", $"{hotKey} is already used. Please select a different hotkey.");
    }
}
