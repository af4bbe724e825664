using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs;

namespace Pelberia.Editor.ViewModel.ViewModel.Dialogs;

/// <summary>
/// Asks for the name of an edit (or of anything named like one, e.g. a saved filter); blank or
/// whitespace-only names are rejected. A null default name starts the box empty.
/// </summary>
public class EnterEditNameViewModel : EnterNameDialogViewModel
{
    public EnterEditNameViewModel(string title, string? defaultName, InfrastructureBroker infrastructureBroker, AppBroker appBroker)
        : base(
            title,
            defaultName ?? string.Empty,
            null,
            StringNotEmptyValidation,
            infrastructureBroker,
            appBroker)
    {
    }
}
