/*
 * Name dialog preset for tagging templates, which adds default text and requires a non-blank name.
 */
using ReactiveUI;
using ReactiveUI.Validation.Extensions;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs;
using System.Reactive.Linq;
using ReactiveUI.SourceGenerators;

namespace Pelberia.Editor.ViewModel.ViewModel.Dialogs;

public class EnterTemplateNameDialogViewModel : EnterNameDialogViewModel
{
    /// <summary>
    /// A null title or default name falls back to fixed text, no description is passed, and
    /// whitespace-only names are rejected.
    /// </summary>
    public EnterTemplateNameDialogViewModel(string? title, string? defaultName, InfrastructureBroker infrastructureBroker, AppBroker appBroker)
        : base(
            title ?? "New Tagging Template",
            defaultName ?? "New Template",
            null,
            StringNotEmptyValidation,
            infrastructureBroker,
            appBroker)
    {
 
    }
}
