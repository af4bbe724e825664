/*
 * Holds what a hotkey-assignment warning dialog shows: the target action, the key, and whether
 * that key is already used as an alternative. All three are fixed at construction.
 */
using ReactiveUI.SourceGenerators;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Client.Skia.Services;

namespace Pelberia.Editor.ViewModel.Dialogs;

public partial class AssignHotkeyWarningDialogViewModel : DialogViewModel
{
    public AssignHotkeyWarningDialogViewModel(InfrastructureBroker infrastructureBroker,
        AppBroker appBroker,
        AppAction actionKey,
        HotKey key,
        bool isAlreadyUsedAsAlternative) : base(infrastructureBroker, appBroker)
    {
        Action = actionKey;
        Key = key;
        // The dialog does not check key usage itself. The caller decides whether the key is
        // already an alternative and passes the result in.
        IsAlreadyUsedAsAlternative = isAlreadyUsedAsAlternative;
    }

    public AppAction Action { get; }
    public HotKey? Key { get; }
    public bool IsAlreadyUsedAsAlternative { get; }

    /// <summary>
    /// Every instance has this same title, whatever action or key it shows.
    /// </summary>
    public override string Title => "Warning";
}
