/*
 * View model for a modal dialog that asks for a name. It checks the name with a caller-supplied
 * function and lets a command pick a panel placement. The constructor sets up a ReactiveUI
 * validation rule, so that every new Name value is passed through the function. A null or empty
 * message marks the name valid, and any other message marks it invalid and becomes the error text.
 * The rule and the command are tied to the base class's Disposables, so both end when the base
 * class disposes that container.
 */
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using ReactiveUI.Validation.Extensions;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs;
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.ViewModel.Dialogs;

public partial class EnterNameDialogViewModel : DialogValidationViewModel
{
    [Reactive]
    public partial string Name { get; set; }

    public string Description { get; }

    [Reactive]
    public partial bool IsOpenToVisible { get; set; }

    [Reactive]
    public partial PanelPlacement SelectedPlacement { get; set; }

    public ReactiveCommand<PanelPlacement, Unit> SetSelectedPlacementCommand { get; }


    /// <summary>
    /// Null, empty and whitespace-only input all give "Required", because a null string stays null
    /// through s?.Trim(). For example, "  " trims to "" and is rejected, while "Bob" returns null
    /// and is accepted.
    /// </summary>
    public static string? StringNotEmptyValidation(string s) =>
        string.IsNullOrEmpty(s?.Trim()) ? "Required" : null;

    public EnterNameDialogViewModel(
        string title, 
        string defaultName,
        string description,  
        Func<string, string?>? getValidationError,  
        InfrastructureBroker infrastructureBroker, 
        AppBroker appBroker)
        : base(infrastructureBroker, appBroker)
    {
        // A null validator is replaced by one that accepts every name, so the validation rule can
        // always call it.
        getValidationError ??= (_ => null);
        Title = title;
        Name = defaultName;
        Description = description;
        IsModal = true;

        // For example, if getValidationError returns "Required" for "", clearing Name produces
        // ValidationState(false, "Required").
        this.ValidationRule(
                vm => vm.Name,
                this.WhenAnyValue(o => o.Name)
                    .Select(name => getValidationError(name))
                    .Select(errorMessage => string.IsNullOrEmpty(errorMessage)
                        ? ReactiveUI.Validation.States.ValidationState.Valid
                        : new ReactiveUI.Validation.States.ValidationState(false, errorMessage)))
            .DisposeWith(Disposables);

        SetSelectedPlacementCommand = ReactiveCommand
            .Create<PanelPlacement>(DoSetSelectedPlacement)
            .DisposeWith(Disposables);
    }

    private void DoSetSelectedPlacement(PanelPlacement panelPlacement)
    {
        // When the requested placement is already selected, the method returns without setting the
        // property again.
        if (SelectedPlacement == panelPlacement)
            return;

        SelectedPlacement = panelPlacement;
    }
}
