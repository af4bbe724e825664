using Avalonia;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Pelberia.Client.Communication.Interfaces;
using Pelberia.Client;
using Pelberia.Data;
using Pelberia.Editor;
using Pelberia.Editor.Infrastructure.Bralavan;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Services;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Panels;

using static Pelberia.Tests.EditorApp.MainWindowAfterSignInTests;
using static Pelberia.Tests.VideoExpress.LoginViewModelTests;

namespace Pelberia.Tests.EditorApp;

// An edit opened as a user opens it, in the signed-in main window.
public class EditOpeningTests
{
    [AvaloniaFact]
    public void Double_clicking_a_custom_edit_opens_it_in_an_edit_pane()
    {
        using var editor = new SignedInEditor();
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        var row = RunUntil(() => editor.Text("Practice reel"))!;
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;

        var point = row.TranslatePoint(new Point(row.Bounds.Width / 2, row.Bounds.Height / 2), editor.Window)!.Value;
        editor.Window.MouseMove(point);
        for (var click = 0; click < 2; click++)
        {
            editor.Window.MouseDown(point, MouseButton.Left);
            editor.Window.MouseUp(point, MouseButton.Left);
        }

        var pane = RunUntil(() => viewModel.BottomLeftPanelGroup.SelectedPanel as DynamicPaneViewModel);
        Assert.Equal("edit1", pane?.EditId);
        Assert.NotNull(RunUntil(() => pane!.IsInitialized ? pane : null));
        Assert.Empty(editor.Errors);
    }

    [AvaloniaFact]
    public void An_open_edit_link_opens_its_team_site_playlist_in_an_edit_pane()
    {
        using var editor = new SignedInEditor();
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        RunUntil(() => editor.Text("Practice reel"));
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        // The program's link handler, with the scheme its App.config names.
        var container = DependencyResolver.Container;
        var settings = Fake<IAppConfigurationService>(out _, (m, _) => m.Name == "get_CustomUriScheme" ? "pelberiaeditor" : null);
        var links = new UriHandler(container.GetService<IEventManager>(), container.GetService<ICommServiceDataDeserializer>(),
            container.GetService<ActivePanelManager>(), settings, container.GetService<IUserContext>(), container.GetService<IFileSystemHelper>());

        Assert.True(links.Handle("pelberiaeditor:OpenEdit?playlistId=playlist1"));

        var pane = RunUntil(() => viewModel.BottomLeftPanelGroup.SelectedPanel as DynamicPaneViewModel);
        Assert.NotNull(RunUntil(() => pane!.IsInitialized ? pane : null));
        Assert.Equal("Web Edit", pane!.Header.Title);
        Assert.Empty(editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>());
        Assert.Empty(editor.Errors);
    }
}
