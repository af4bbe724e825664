/*
 * Adds a ReactiveUI interaction that takes file dialog arguments and yields a nullable string
 * result.
 */
using TelvaRia.App.Views.Shared;
using TelvaRia.Core.ViewModels.Printing;
using ReactiveUI;

namespace TelvaRia.App.Services.Dialogs;

public interface IAppFileDialogServiceInternal : IAppFileDialogService
{
    Interaction<FileDialogArgs, string?> OpenDialog { get; }
}
