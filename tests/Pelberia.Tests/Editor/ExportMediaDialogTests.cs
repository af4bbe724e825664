/*
 * Tests that the export progress dialog starts only one export at a time. The export service fake
 * returns a task that the test completes by hand, which keeps the first export running while a
 * second is asked for, for both a folder export and an edit file export.
 */
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.Mvvm.Reactive;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.Services.Content.Interfaces;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Interfaces;

using static Pelberia.Tests.VideoExpress.LoginViewModelTests;

namespace Pelberia.Tests.Editor;

public class ExportMediaDialogTests
{
    // An export asked of the progress dialog while its export still runs starts nothing: the running
    // one keeps its folder and ends with its own result.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public async Task An_export_asked_while_one_runs_starts_nothing(bool editFile)
    {
        // The brokers resolve the MVVM manager and the dispatcher from this container; the inline
        // dispatcher runs each action at once, on the calling thread.
        var container = new SplatDependencyInjectionContainer();
        container.RegisterSingleton<IMvvmManager, ReactiveMvvmManager>();
        container.RegisterSingleton<IDispatcher>(() => new HotKeyServiceTests.InlineDispatcher());
        // Until SetResult, every call to the service gets a task that is still running, so the
        // first export stays in progress.
        var running = new TaskCompletionSource<ExportResult>();
        var tokens = new List<CancellationToken>();
        // The fifth argument of each export call is its cancellation token, so the number of
        // tokens is the number of exports that were started.
        var service = Fake<IContentExportService>(out _, (_, a) => { tokens.Add((CancellationToken)a[4]); return running.Task; });
        var dialog = new ExportMediaDialogViewModel(new InfrastructureBroker(container), new AppBroker(container), Fake<IJobProgressManager>(out _), service, "Export");
        // Both kinds of option set the title to the folder name; the file kind puts edit.sstedit
        // inside that folder.
        ExportOptions Options(string folder) => editFile
            ? new ExportSynergyFileOptions { OutputPath = Path.Combine(folder, "edit.sstedit"), Title = folder }
            : new ExportFolderOptions { OutputPath = folder, Title = folder };

        var first = dialog.Export([], Options("first"));
        var second = dialog.Export([], Options("second"));

        Assert.Single(tokens);
        // Even with the file option, whose path is first/edit.sstedit, the dialog keeps "first" as
        // its folder.
        Assert.Equal("first", dialog.ExportFolder);
        running.SetResult(ExportResult.Success);
        // The second call, which started nothing, still completes, as the first one does.
        await Task.WhenAll(first, second);
        Assert.Equal(ExportResult.Success, dialog.Result);
    }
}
