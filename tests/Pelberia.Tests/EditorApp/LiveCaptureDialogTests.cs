/*
 * Tests for two media dialog view models: the live capture dialog and the import dialog. Each test
 * builds a container with a reactive MVVM manager, wraps it in infrastructure and app brokers, and
 * passes those with Fake doubles for the services. It awaits InitializeAsync, then changes
 * properties and checks validation, defaults or file order. The capture tests build their own
 * source lists through Source; the import tests share ImportDialog.
 */
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.Mvvm.Reactive;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.Model.Services.Interfaces;
using Pelberia.Editor.Services;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.ViewModel.Dialogs.Media;
using Pelberia.Vid.Sdk.Model.Encode;
using Pelberia.SourceManager.VMS.Services;

using static Pelberia.Tests.VideoExpress.LoginViewModelTests;

namespace Pelberia.Tests.EditorApp;

public class LiveCaptureDialogTests
{
    // A network stream source takes a URL of its own scheme; a capture device takes none, and
    // capture only needs no edit name.
    [Fact]
    public async Task A_stream_source_is_accepted_only_with_a_url_of_its_scheme()
    {
        // A new container for each test, so no registration carries from one test into the next.
        var container = new SplatDependencyInjectionContainer();
        container.RegisterSingleton<IMvvmManager, ReactiveMvvmManager>();
        // The lambda ignores which member is called and answers with a tuple: the video sources (a
        // camera and the RTMP stream), then the audio sources, where only the none source is
        // offered.
        var sources = Fake<IIngestionSourcesFactory>(out _, (m, _) => Task.FromResult<(IEnumerable<IngestionSource>, IEnumerable<IngestionSource>)>(
            (new IngestionSource[] { Source("Camera", "cam0"), Source("Connect to RTMP Stream", DeviceNameConstants.RemoteRtmpStream) }, new IngestionSource[] { new NoneAudioIngestionSource() })));
        // The scope double answers true to any member that returns bool and null to everything
        // else.
        var dialog = new CreateLiveCaptureEditDialogViewModel(null, new InfrastructureBroker(container), new AppBroker(container),
            null, Fake<IScopeAccessProvider>(out _, (m, _) => m.ReturnType == typeof(bool) ? true : null), sources);
        await dialog.InitializeAsync();

        dialog.VideoName = "Practice";
        dialog.EditName = "Practice";
        // The source is found by the display text that was given to Source, not by its device
        // name.
        dialog.SelectedIngestionSource = dialog.IngestionSources.Single(s => s.Name == "Connect to RTMP Stream");
        Assert.True(dialog.IsRtmp);
        Assert.False(dialog.IsAudioEnabled);
        // Choosing RTMP turns audio off, and with no publish URL yet the dialog reports errors.
        Assert.True(dialog.HasErrors);

        // An rtsp URL is still rejected, because only the rtmp scheme fits this source.
        dialog.PublishUrl = "rtsp://camera/live";
        Assert.True(dialog.HasErrors);
        dialog.PublishUrl = "rtmp://server/live/key";
        Assert.False(dialog.HasErrors);

        // With the URL now valid, clearing the edit name brings the errors back.
        dialog.EditName = "";
        Assert.True(dialog.HasErrors);
        // Capture only needs no edit name, so the empty name is allowed again.
        dialog.SelectedEditOption = Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Model.CaptureAction.CaptureOnly;
        Assert.False(dialog.HasErrors);
    }

    // Opened with no values stored, the Event Type shows the first one offered, Practice, not a blank.
    [Fact]
    public async Task The_event_type_starts_at_the_first_offered()
    {
        var container = new SplatDependencyInjectionContainer();
        container.RegisterSingleton<IMvvmManager, ReactiveMvvmManager>();
        var sources = Fake<IIngestionSourcesFactory>(out _, (m, _) => Task.FromResult<(IEnumerable<IngestionSource>, IEnumerable<IngestionSource>)>(
            (new IngestionSource[] { Source("Camera", "cam0") }, new IngestionSource[] { new NoneAudioIngestionSource() })));
        var dialog = new CreateLiveCaptureEditDialogViewModel(null, new InfrastructureBroker(container), new AppBroker(container),
            null, Fake<IScopeAccessProvider>(out _, (m, _) => m.ReturnType == typeof(bool) ? true : null), sources);
        await dialog.InitializeAsync();

        Assert.Equal(Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Model.GameType.Practice, dialog.SelectedEventType);
        // The default must be one of the offered values, not a value outside the list.
        Assert.Contains(dialog.SelectedEventType, dialog.EventTypes);
    }

    // The Import Video dialog opened with no values stored shows the first event type offered, Practice, not a blank.
    [Fact]
    public async Task The_import_dialogs_event_type_starts_at_the_first_offered()
    {
        var dialog = ImportDialog();
        await dialog.InitializeAsync(null);

        Assert.Equal(Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Model.GameType.Practice, dialog.SelectedEventType);
    }

    // Removing the file that named the edit moves the name to the new first file, also when the
    // removed file's name has a dot in it.
    [Fact]
    public async Task Removing_the_import_file_that_named_the_edit_names_it_after_the_next_file()
    {
        var dialog = ImportDialog();
        var folder = Path.Combine(Path.GetTempPath(), "import-names");
        // Both paths sit under the temp folder, and the test never creates them.
        await dialog.InitializeAsync([Path.Combine(folder, "Game 03.14.mp4"), Path.Combine(folder, "Scrimmage.mp4")]);
        // Only the last extension is dropped, so "Game 03.14.mp4" gives "Game 03.14" and the inner
        // dot stays.
        Assert.Equal("Game 03.14", dialog.EditName);

        // Removing the first row makes "Scrimmage.mp4" the first file.
        await dialog.RemoveSelectedFileViewItem(dialog.Files[0]);

        Assert.Equal("Scrimmage", dialog.EditName);
    }

    // A file row dragged over the column header (no row under the pointer) goes to the end of the list; one
    // dropped after no row goes there too, not to the start.
    [Theory]
    [InlineData(Pelberia.Client.Controls.Avalonia.DragDrop.DropPosition.Inside)]
    [InlineData(Pelberia.Client.Controls.Avalonia.DragDrop.DropPosition.After)]
    public async Task An_import_file_dropped_on_no_row_moves_to_the_end(Pelberia.Client.Controls.Avalonia.DragDrop.DropPosition position)
    {
        var dialog = ImportDialog();
        var folder = Path.Combine(Path.GetTempPath(), "import-drops");
        await dialog.InitializeAsync([Path.Combine(folder, "A.mp4"), Path.Combine(folder, "B.mp4"), Path.Combine(folder, "C.mp4")]);

        // The cast reaches AcceptDrop through the drag-drop target interface; the dragged
        // selection holds only file A.
        await ((Pelberia.Client.Controls.Avalonia.DragDrop.IDragDropTarget<Pelberia.Editor.Model.Events.ItemsSelectionData<FileViewModel>>)dialog).AcceptDrop(
            new Pelberia.Client.Controls.Avalonia.DragDrop.DropData(position, false),
            new Pelberia.Editor.Model.Events.ItemsSelectionData<FileViewModel>([dialog.Files[0]], Pelberia.Editor.Model.PanelDescriptor.None));

        // Starting from A, B, C and moving A to the end gives B, C, A in either drop position.
        Assert.Equal(["B", "C", "A"], dialog.Files.Select(f => f.NameWithoutExtension));
    }

    /// <summary>
    /// The doubles here have no answer functions, and the first and fourth arguments are null, as
    /// in the capture tests.
    /// </summary>
    private static CreateImportEditDialogViewModel ImportDialog()
    {
        var container = new SplatDependencyInjectionContainer();
        container.RegisterSingleton<IMvvmManager, ReactiveMvvmManager>();
        return new CreateImportEditDialogViewModel(null, new InfrastructureBroker(container), new AppBroker(container), null,
            Fake<IScopeAccessProvider>(out _), Fake<Pelberia.Client.Media.Core.Utilities.IMediaFileAnalyzer>(out _),
            Fake<Pelberia.Editor.Infrastructure.Interfaces.IDateTimeService>(out _), Fake<Pelberia.Client.IFileSystemHelper>(out _),
            Fake<Pelberia.Editor.ViewModel.Interfaces.ILastUsedPathsService>(out _));
    }

    /// <summary>
    /// Source wraps a device, with its display text and its device name, in a Vid SDK ingestion
    /// source; the RTMP entry uses the RemoteRtmpStream constant as its name.
    /// </summary>
    private static IngestionSource Source(string display, string name) =>
        new VidSdkDeviceIngestionSource(new Device { NameDisplay = display, Name = name });
}
