/*
 * Dialog view model that captures a new hotkey for one editor action, as either its primary or its
 * alternative key, working on the results of DeepCopy on the passed action list. AssignNew filters
 * each pressed key and sets NewKey. Every NewKey change looks up another action already using that
 * key, then refreshes the conflict properties and commands. Accept writes the key through Save
 * and, on a conflict, asks whether to remove the other assignments, keep them, or cancel. Changed
 * actions are tracked in two lists read through ModifiedActions, and closing without accepting
 * restores them from the snapshots taken in the constructor.
 */
using System.Diagnostics.CodeAnalysis;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Client.Skia.Services;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Interfaces;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.Dialogs;

public partial class AssignHotKeyDialogViewModel : DialogViewModel
{
   /// <summary>
   /// Chooses whether Key, Save and RevertSavedKey work on AlternativeKey or Key; AcceptAsNewAction
   /// can change it after construction.
   /// </summary>
   private bool _isAssigningAlternativeKey;
   /// <summary>
   /// Set right before base.Accept so that Close skips Cancel and keeps the changes.
   /// </summary>
   private bool _isAccepting;

   /// <summary>
   /// Every key change made by this class is made on these entries, not on the objects passed to
   /// the constructor.
   /// </summary>
   private readonly List<AppAction> _actions;
   /// <summary>
   /// Snapshots used by Cancel and RevertSavedKey to restore keys; they are looked up by the same
   /// instances held in _actions.
   /// </summary>
   private readonly Dictionary<AppAction, HotKey> _initialHotKeys;
   private readonly Dictionary<AppAction, HotKey> _initialAlternativeHotKeys;

   /// <summary>
   /// Both conflict fields are recomputed on each NewKey change and reset by Clear.
   /// </summary>
   private AppAction? _actionAlreadyUsingNewKeyAsKey;
   private AppAction? _actionAlreadyUsingNewKeyAsAlternative;
   /// <summary>
   /// Actions whose primary key was changed; every add is guarded by Contains, so no action appears
   /// twice.
   /// </summary>
   private List<AppAction> ActionsWithModifiedKey { get; } = [];
   private List<AppAction> ActionsWithModifiedAlternativeKey { get; } = [];

   public AssignHotKeyDialogViewModel(
      InfrastructureBroker infrastructureBroker,
      AppBroker appBroker,
      ActionKeys actionId,
      List<AppAction> actionKeyList,
      bool isAssigningAlternate)
      : base(infrastructureBroker, appBroker)
   {
      _isAssigningAlternativeKey = isAssigningAlternate;
      _actions = actionKeyList.Select(a => a.DeepCopy()).ToList();
      // When no entry matches actionId, a new AppAction(ActionKeys.None) is used; it is not in
      // _actions, so its snapshots come from the TryAdd calls below.
      Action = _actions.FirstOrDefault(a => a.ActionKey == actionId) ?? new AppAction(ActionKeys.None);
      // Starting NewKey equal to Key keeps CanAccept false until a different key is pressed.
      NewKey = Key;

      // Clearing is offered while the current key or the pending NewKey is not None; it routes
      // through AssignNew so NewKey becomes None.
      ClearNewHotkeyCommand = infrastructureBroker.MvvmManager.CreateCommand(
         () => AssignNew(HotKey.None),
         () => Key != HotKey.None || (Key == HotKey.None && NewKey.GetValueOrDefault(HotKey.None) != HotKey.None));

      // ToDictionary throws if two entries compare equal as keys.
      _initialHotKeys = _actions.ToDictionary(a => a, a => a.Key);
      _initialAlternativeHotKeys = _actions.ToDictionary(a => a, a => a.AlternativeKey);
      _initialHotKeys.TryAdd(Action, Action.Key);
      _initialAlternativeHotKeys.TryAdd(Action, Action.AlternativeKey);

      this.WhenAnyValue(vm => vm.Action)
         .Subscribe(_ =>
         {
            this.RaisePropertyChanged(nameof(Key));
            InvalidateCommands();
         })
         .DisposeWith(Disposables);

      this.WhenAnyValue(vm => vm.NewKey)
         .Subscribe((HotKey? value) =>
         {
            // When assigning the primary key, Action is left out of the primary search because its
            // own key is being replaced, but kept in the alternative search. For example, pressing
            // Action's own alternative key as its new primary key counts as a conflict.
            var otherActions = _isAssigningAlternativeKey
               ? _actions
               : _actions.Except([Action]);

            var otherAlternateActions = _isAssigningAlternativeKey
               ? _actions.Except([Action])
               : _actions;

            // A null or None key never counts as a conflict.
            _actionAlreadyUsingNewKeyAsKey = value.GetValueOrDefault(HotKey.None) == HotKey.None
               ? null
               : otherActions.FirstOrDefault(x => x.Key == value);

            _actionAlreadyUsingNewKeyAsAlternative = value.GetValueOrDefault(HotKey.None) == HotKey.None
               ? null
               : otherAlternateActions.FirstOrDefault(x => x.AlternativeKey == value);

            this.RaisePropertyChanged([
               nameof(HasNewKey),
               nameof(IsNewKeyAlreadyUsed),
               nameof(NewKeyConflictTooltip)
            ]);

            InvalidateCommands();
         })
         .DisposeWith(Disposables);
   }

   public override string Title => "Press new hotkey";

   protected bool IsNewKeyAlreadyUsedAsAlternative => _actionAlreadyUsingNewKeyAsAlternative != null;
   protected bool IsNewKeyAlreadyUsedAsKey => _actionAlreadyUsingNewKeyAsKey != null;
   public bool IsNewKeyAlreadyUsed => IsNewKeyAlreadyUsedAsKey || IsNewKeyAlreadyUsedAsAlternative;
   /// <summary>
   /// False when NewKey is null, as after RevertSavedKey, or None, as after clearing.
   /// </summary>
   public bool HasNewKey => NewKey.HasValue && NewKey.Value != HotKey.None;

   public string NewKeyConflictTooltip
   {
      get
      {
         var duplicates = new List<string>();

         if (_actionAlreadyUsingNewKeyAsKey != null)
         {
            duplicates.Add(_actionAlreadyUsingNewKeyAsKey.Description);
         }

         if (_actionAlreadyUsingNewKeyAsAlternative != null)
         {
            duplicates.Add(_actionAlreadyUsingNewKeyAsAlternative.Description + " (alternate)");
         }

         // With one conflict of each kind the text ends with two lines: the description of the
         // action using the key, then the other action's description followed by " (alternate)".
         return duplicates.Count > 0
            ? "Fix duplicate hotkeys.\r\n" +
              "Already assigned to:\r\n" +
              $"{duplicates.ToJoinedString(Environment.NewLine)}"
            : string.Empty;
      }
   }

   internal bool AnyModifiedActions => ActionsWithModifiedKey.Any() || ActionsWithModifiedAlternativeKey.Any();

   /// <summary>
   /// Union keeps an action that changed both keys only once.
   /// </summary>
   internal List<AppAction> ModifiedActions =>
      ActionsWithModifiedKey
         .Union(ActionsWithModifiedAlternativeKey)
         .ToList();

   public IDelegateCommand ClearNewHotkeyCommand { get; }

   [Reactive]
   public partial AppAction Action { get; protected set; }

   [Reactive]
   public partial HotKey? NewKey { get; set; }

   private void InvalidateCommands()
   {
      this.InvalidateCommand(AcceptCommand);
      this.InvalidateCommand(CloseCommand);
      this.InvalidateCommand(ClearNewHotkeyCommand);
   }

   public HotKey Key =>
      _isAssigningAlternativeKey
         ? Action.AlternativeKey
         : Action.Key;

   /// <summary>
   /// Returns false for key combinations it rejects, leaving NewKey unchanged; returns true when
   /// the key was handled, even if it was ignored or refused through a dialog.
   /// </summary>
   public bool AssignNew(HotKey hotKey)
   {
      // These keys are used for navigation in the ui. Disable the ability to assign as hotkey since it conflicts with that behavior
      if (hotKey == Pelberia.Client.Skia.Services.Key.Escape || hotKey == Pelberia.Client.Skia.Services.Key.Enter)
      {
         // Escape and Enter are reported as handled but never stored.
         return true;
      }

      if (hotKey.IsNone)
      {
         NewKey = HotKey.None;
      }
      else if (hotKey == NewKey)
      {
         // Same key pressed.
         return true;
      }
      else if (HotKeyRestrictions.IsIncompleteCtrlShiftAltChord(hotKey.Modifiers, hotKey.Key))
      {
         // Rejected chords return false so the caller can treat the key press as unhandled.
         return false;
      }
      else if (hotKey.IsBypassed
               || hotKey.HaveNoKeyAndLessThanThreeValidModifiers
               || hotKey.IsNotSupported)
      {
         return false;
      }
      else if (hotKey.IsRestricted)
      {
         // Restricted keys show a message and leave NewKey unchanged.
         ShowHotKeyRestrictedDialog(hotKey);
         return true;
      }

      NewKey = hotKey;
      return true;
   }

   private async Task ShowKeyAlreadyInUseDialog()
   {
      var message = $"Hotkey: {NewKey} is already assigned to other actions.\n" +
                    $"Do you want to remove the other assignments?";
      var dialogResult = await DialogService.MessageBoxAsync(
         "Warning",
         message,
         ["Remove", "Keep", "Cancel"],
         parentDialog: this);

      // Dismissing the message box without a choice behaves like Cancel.
      if (!dialogResult.HasValue)
      {
         RevertSavedKey();
         return;
      }

      switch (dialogResult.Value)
      {
         // Clears the key from the other actions, then retargets the dialog to the conflicting
         // action and accepts.
         case 0:
            // Remove assignment(s) and reassign key
            if (IsNewKeyAlreadyUsedAsKey)
            {
               RemoveOtherAssignmentsOfKey();
               AcceptAsNewAction(_actionAlreadyUsingNewKeyAsKey!);
            }
            else if (IsNewKeyAlreadyUsedAsAlternative)
            {
               RemoveOtherAssignmentsOfKey();
               AcceptAsNewAction(_actionAlreadyUsingNewKeyAsAlternative!);
            }

            break;
         // Keeps both assignments, so the duplicate stays in place.
         case 1:
            // Accept the current assignment
            _isAccepting = true;
            base.Accept();
            break;
         default:
            // Revert any temporary changes
            RevertSavedKey();
            break;
      }
   }

   /// <summary>
   /// Save has already written NewKey into Action's slot, so only that one slot is skipped. For
   /// example, when assigning a primary key, Action.Key equal to the new key is kept, while an
   /// Action.AlternativeKey with the same value is set to None and recorded.
   /// </summary>
   private void RemoveOtherAssignmentsOfKey()
   {
      var key = NewKey.GetValueOrDefault();
      foreach (var actionKey in _actions)
      {
         if (actionKey.Key == key)
         {
            if (actionKey != Action || _isAssigningAlternativeKey)
            {
               actionKey.Key = HotKey.None;
               if (!ActionsWithModifiedKey.Contains(actionKey))
               {
                  ActionsWithModifiedKey.Add(actionKey);
               }
            }
         }

         if (actionKey.AlternativeKey == key)
         {
            if (actionKey != Action || !_isAssigningAlternativeKey)
            {
               actionKey.AlternativeKey = HotKey.None;
               if (!ActionsWithModifiedAlternativeKey.Contains(actionKey))
               {
                  ActionsWithModifiedAlternativeKey.Add(actionKey);
               }
            }
         }
      }
   }

   private void AcceptAsNewAction(AppAction targetAction)
   {
      // Uses the alternative slot unless the conflict was on a primary key, so that Key reads the
      // matching slot of targetAction and NewKey equals it.
      _isAssigningAlternativeKey = !IsNewKeyAlreadyUsedAsKey;
      Action = targetAction;
      NewKey = Key;
      _isAccepting = true;
      base.Accept();
   }

   /// <summary>
   /// Restores only the slot being assigned on Action; setting NewKey to null makes CanAccept
   /// false.
   /// </summary>
   private void RevertSavedKey()
   {
      if (_isAssigningAlternativeKey)
      {
         Action.AlternativeKey = _initialAlternativeHotKeys[Action];
      }
      else
      {
         Action.Key = _initialHotKeys[Action];
      }

      NewKey = null;
      this.RaisePropertyChanged(nameof(Key));
   }

   /// <summary>
   /// Restores each tracked action from the snapshots; Clear then empties the lists, so
   /// ModifiedActions becomes empty.
   /// </summary>
   private void Cancel()
   {
      foreach (var appAction in ActionsWithModifiedKey)
      {
         appAction.Key = _initialHotKeys[appAction];
      }

      foreach (var appAction in ActionsWithModifiedAlternativeKey)
      {
         appAction.AlternativeKey = _initialAlternativeHotKeys[appAction];
      }

      Clear();
   }

   private void Clear()
   {
      ActionsWithModifiedKey.Clear();
      ActionsWithModifiedAlternativeKey.Clear();
      _actionAlreadyUsingNewKeyAsKey = null;
      _actionAlreadyUsingNewKeyAsAlternative = null;
   }

   private void ShowHotKeyRestrictedDialog(HotKey hotKey)
   {
      DialogService.MessageBox("Hotkey reserved", $"{hotKey} is reserved. Please select a different hotkey.");
   }

   /// <summary>
   /// Writes only when the chosen slot differs from NewKey (null counts as None) and records the
   /// action once.
   /// </summary>
   protected virtual void Save()
   {
      var key = NewKey.GetValueOrDefault(HotKey.None);
      if (Action.Key != key && !_isAssigningAlternativeKey)
      {
         Action.Key = key;

         if (!ActionsWithModifiedKey.Contains(Action))
         {
            ActionsWithModifiedKey.Add(Action);
         }
      }
      else if (Action.AlternativeKey != key && _isAssigningAlternativeKey)
      {
         Action.AlternativeKey = key;
         if (!ActionsWithModifiedAlternativeKey.Contains(Action))
         {
            ActionsWithModifiedAlternativeKey.Add(Action);
         }
      }

      this.RaisePropertyChanged(nameof(Key));
   }

   /// <summary>
   /// Needs a pending key that differs from the one currently assigned.
   /// </summary>
   protected override bool CanAccept()
   {
      return NewKey.HasValue &&
             Key != NewKey.GetValueOrDefault(HotKey.None);
   }

   public override void Accept()
   {
      // When NewKey already equals the assigned key, nothing is saved and the dialog accepts
      // directly.
      if (Key != NewKey.GetValueOrDefault(HotKey.None))
      {
         Save();
         if (IsNewKeyAlreadyUsedAsKey || IsNewKeyAlreadyUsedAsAlternative)
         {
            // The message box runs without being awaited, so Accept returns before the user
            // answers and the chosen option finishes the dialog.
            ShowKeyAlreadyInUseDialog().Forget();
            return;
         }
      }

      _isAccepting = true;
      base.Accept();
   }

   public override async Task Close()
   {
      // Any close other than through an accept path rolls back every recorded change.
      if (!_isAccepting)
      {
         Cancel();
      }

      await base.Close();
   }
}
