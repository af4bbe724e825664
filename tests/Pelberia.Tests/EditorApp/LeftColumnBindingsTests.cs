/*
 * Checks, through a signed-in headless editor, what the app menu and the left column's panels are
 * bound to. The tests open an edit and reopen it from File > Open Recents, and build an
 * AppMenuViewModel on a fresh container fed by a fake recents list. They also run the
 * BeginningEdit commands of the two edits grids, and toggle the tagging templates layout options,
 * search box and folders. The recents-container test swaps DependencyResolver.Container and a
 * temporary folder, and puts both back in finally; every other test owns one SignedInEditor, which
 * using disposes.
 */
using System.Reactive;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Avalonia.Xaml.Interactions.Core;
using Avalonia.Xaml.Interactivity;
using DynamicData;
using Pelberia.Editor;
using Pelberia.Editor.App.AppCode;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Themes.Avalonia.Controls;

using static Pelberia.Tests.EditorApp.MainWindowAfterSignInTests;
using static Pelberia.Tests.VideoExpress.LoginViewModelTests;

namespace Pelberia.Tests.EditorApp;

// What the left column's panels and the app menu bind: Open Recents, the edits grids' in-place rename, the tagging templates' split panes.
public class LeftColumnBindingsTests
{
    [AvaloniaFact]
    public void Open_recents_lists_an_opened_edit_and_reopens_it()
    {
        using var editor = new SignedInEditor();
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        RunUntil(() => editor.Text("Practice reel"));
        // The edit is picked in the view model and opened by command, not by mouse; opening it is
        // what the Open Recents menu is then expected to list.
        viewModel.CustomEditsPanel.SelectedItem = viewModel.CustomEditsPanel.ItemsProxy.Single(r => r.Title == "Practice reel");
        viewModel.CustomEditsPanel.OpenEditCommand.Execute(null);

        var recents = editor.MenuItem("File", "Open Recents");
        // The lambda yields null until the Open Recents submenu has at least one item.
        RunUntil(() => recents.ItemCount > 0 ? recents : null);
        Assert.True(recents.IsEffectivelyEnabled);
        ((MenuItem)recents.Parent!).Open();
        Dispatcher.UIThread.RunJobs();
        recents.Open();
        var item = RunUntil(() => recents.ContainerFromIndex(0) as MenuItem)!;
        Assert.Equal("Practice reel", item.Header);
        string? focused = null;
        // The subscription records the id of the edit that a focus request is raised for;
        // disposing it at the end of the test removes the handler.
        using var focus = DependencyResolver.Get<Pelberia.Editor.Infrastructure.Events.IEventManager>().GetEvent<Pelberia.Editor.Model.Events.EditFocusRequestEvent>().Subscribe(e => focused = e.EditRef.Edit.Data.Id);
        item.Command!.Execute(item.CommandParameter);
        // The edit is open already: it comes to the front.
        Assert.Equal("edit1", RunUntil(() => focused));
        Assert.Empty(editor.Errors);
    }

    // Edits listed in Open Recents before the menu is made reopen as those listed after it.
    [AvaloniaFact]
    public void Open_recents_items_listed_before_the_menu_is_made_reopen_too()
    {
        // Initialize is followed by reading a new Container, so the one in place now is kept here
        // and restored in finally for the other tests.
        var previous = DependencyResolver.Container;
        var folder = Directory.CreateTempSubdirectory().FullName;
        try
        {
            // Fake gives an IApplication whose members answer through the lambda:
            // GetExceptionHandler yields an observer that ignores each exception, and any other
            // member yields null.
            var application = Fake<IApplication>(out _, (m, _) => m.Name == nameof(IApplication.GetExceptionHandler) ? Observer.Create<Exception>(_ => { }) : null);
            // Every string the storage locator returns is the temporary folder, so whatever is
            // written under it is removed by the Delete in finally.
            AppBootstrapper.Initialize(application, Fake<IStorageLocator>(out _, (m, _) => m.ReturnType == typeof(string) ? folder : null));
            var container = DependencyResolver.Container;
            container.RegisterSingleton(() => Fake<IAppConfigurationService>(out _, (m, _) => m.ReturnType == typeof(string) ? "https://localhost/" : null));
            // The item is in the source list before the menu view model is resolved, which is the
            // case this test covers.
            var recents = new SourceList<RecentlyOpenItem>();
            recents.Add(new RecentlyOpenItem("Practice reel", "edit1", RecentlyOpenItemType.CustomEdit, PanelPlacement.TopRight, null));
            container.RegisterSingleton(() => Fake<IRecentlyOpenItemsService>(out _, (m, _) => m.Name == nameof(IRecentlyOpenItemsService.Connect) ? recents.Connect() : null));

            var menu = container.GetService<AppMenuViewModel>();

            var item = RunUntil(() => menu.RecentlyOpenItems.FirstOrDefault())!;
            // The item listed before the menu was made has to carry the same reopen command object
            // as the items added later.
            Assert.Same(menu.ReopenRecentlyOpenItemCommand, item.Command);
        }
        finally
        {
            DependencyResolver.Container = previous;
            Directory.Delete(folder, true);
        }
    }

    [AvaloniaFact]
    public void The_timelines_and_custom_edits_grids_rename_in_place_an_edit_the_user_may_change()
    {
        using var editor = new SignedInEditor();
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        var customGrid = RunUntil(() => editor.Text("Practice reel"))!.FindAncestorOfType<DataGrid>()!;
        viewModel.TopLeftBottomPanelGroup.SelectedPanel = viewModel.SourceEditsPanel;
        var timelinesGrid = RunUntil(() => editor.Window.GetVisualDescendants().OfType<DataGrid>().FirstOrDefault(g => g.Name == "SourceEditsGridView" && g.IsEffectivelyVisible))!;

        // Both selections are cleared first so that the BeginningEdit commands see no picked row.
        viewModel.CustomEditsPanel.SelectedItem = null;
        viewModel.SourceEditsPanel.SelectedItem = null;
        Dispatcher.UIThread.RunJobs();
        foreach (var (grid, command) in new[] { (customGrid, viewModel.CustomEditsPanel.RowBeginEditCommand), (timelinesGrid, viewModel.SourceEditsPanel.RowBeginEditCommand) })
        {
            // Single fails if the grid has more than one BeginningEdit trigger, or if that trigger
            // has more than one command action, so the binding is checked exactly.
            var action = Interaction.GetBehaviors(grid).OfType<EventTriggerBehavior>().Single(b => b.EventName == "BeginningEdit").Actions.OfType<InvokeCommandAction>().Single();
            Assert.Same(command, action.Command);
            var begin = new System.ComponentModel.CancelEventArgs();
            // The command gets the CancelEventArgs a beginning edit would carry, and sets Cancel
            // to stop the edit.
            command.Execute(begin);
            // Nothing picked, nothing to rename.
            Assert.True(begin.Cancel);
        }
        // With a timelines row picked, the same command leaves Cancel false, so the rename goes
        // ahead.
        viewModel.SourceEditsPanel.SelectedItem = RunUntil(() => viewModel.SourceEditsPanel.ItemsProxy.FirstOrDefault(r => r.Title == "Practice reel"));
        Dispatcher.UIThread.RunJobs();
        var own = new System.ComponentModel.CancelEventArgs();
        viewModel.SourceEditsPanel.RowBeginEditCommand.Execute(own);
        Assert.False(own.Cancel);
        Assert.Empty(editor.Errors);
    }

    [AvaloniaFact]
    public void The_tagging_templates_folders_and_preview_panes_follow_the_layout_options()
    {
        using var editor = new SignedInEditor();
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        viewModel.TopLeftBottomPanelGroup.SelectedPanel = viewModel.TaggingTemplatesPanel;
        RunUntil(() => editor.Text("Half court offense"));
        // Panes are keyed by Name; ToDictionary throws if two visible named panes share a name.
        var panes = editor.Window.GetVisualDescendants().OfType<SplitPaneContent>().Where(p => p.IsEffectivelyVisible && p.Name != null).ToDictionary(p => p.Name!);
        var layout = viewModel.TaggingTemplatesPanel.LayoutOptions;

        layout.IsTaggingTemplatesPreviewExpanded = false;
        Dispatcher.UIThread.RunJobs();
        // Turning the preview option off empties the preview pane, while the folders pane's length
        // still equals the stored width.
        Assert.True(panes["SplitGridAndPreviewLaterContent"].IsEmpty);
        Assert.Equal(layout.TaggingTemplatesFoldersPaneWidth, panes["SplitFoldersAndContentFormerContent"].Length);
        // The binding also runs back the other way: emptying the folders pane in the view clears
        // the folders flag in the layout options.
        panes["SplitFoldersAndContentFormerContent"].IsEmpty = true;
        Assert.False(layout.IsTaggingTemplatesFoldersExpanded);
        // The search box keeps the templates with a word starting with its text.
        var search = editor.Window.GetVisualDescendants().OfType<Pelberia.Editor.View.Controls.SearchBar>().Single(b => b.IsEffectivelyVisible);
        // cou matches Half court offense through the word court; zone matches no template, so the
        // list ends up empty.
        search.SearchText = "cou";
        search.SearchCommand!.Execute(search.SearchText);
        Assert.Equal(["Half court offense"], viewModel.TaggingTemplatesPanel.ItemsProxy.Select(r => r.Title));
        search.SearchText = "zone";
        search.SearchCommand!.Execute(search.SearchText);
        Assert.Empty(viewModel.TaggingTemplatesPanel.ItemsProxy);
        // The add button's tip bubble is the app's, as the edits panels' are.
        Assert.Same(viewModel.CustomEditsPanel.InfoBubbleProvider, editor.Window.GetVisualDescendants().OfType<Pelberia.Editor.View.Controls.InfoBubbleContainer>()
            .Single(c => c.InfoBubbleKind == Pelberia.Editor.Model.Configuration.InfoBubbleKind.MaxTrialTaggingTemplateAddButton).InfoBubbleProvider);
        Assert.Empty(editor.Errors);
    }

    [AvaloniaFact]
    public void Tagging_templates_folders_pane_shows_the_template_folders()
    {
        using var editor = new SignedInEditor(signIn: false);
        // The folder is kept on the server before sign-in completes, so the load after sign-in can
        // bring it.
        editor.Server.Keep(new global::LanvaLix.Editor.EditorFolder { Id = "folder2", Title = "Offense", ContentType = global::LanvaLix.Editor.EditorFolderContentType.TaggingTemplate, Created = DateTime.UtcNow });
        var login = editor.Dialogs.GetAllDialogs().OfType<IdentityServerLoginDialogViewModel>().Last();
        // Sign-in is finished by handing the login dialog a navigation to its redirect URI with a
        // code.
        login.OnBrowserNavigated(new Uri(login.RedirectUri + "?code=signed-in"));
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        viewModel.TopLeftBottomPanelGroup.SelectedPanel = viewModel.TaggingTemplatesPanel;
        RunUntil(() => editor.Text("Half court offense"));
        var panel = viewModel.TaggingTemplatesPanel;
        var folders = editor.Window.GetVisualDescendants().OfType<Pelberia.Editor.View.Panels.FoldersPanel>().Single(f => f.IsEffectivelyVisible);
        // The visible FoldersPanel's DataContext must be the panel's TaggingTemplatesFolders
        // object itself, not a copy.
        Assert.Same(panel.TaggingTemplatesFolders, folders.DataContext);
        Assert.Equal("Offense", RunUntil(() => panel.TaggingTemplatesFolders.RootFolders.FirstOrDefault())!.Name);
        Assert.Empty(editor.Errors);
    }

    // The folders pane's side bar template (Expander.SideBarExpanderStyle) leaves the folder tree the pane's width at its default width.
    [AvaloniaFact]
    public void The_folder_tree_is_laid_out_across_the_folders_pane_at_its_default_width()
    {
        using var editor = new SignedInEditor();
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        RunUntil(() => editor.Text("Practice reel"));
        var folders = editor.Window.GetVisualDescendants().OfType<Pelberia.Editor.View.Panels.FoldersPanel>().Single(f => f.IsEffectivelyVisible);
        var tree = folders.GetVisualDescendants().OfType<TreeView>().Single();
        Assert.True(tree.IsEffectivelyVisible);
        // The tree must be at least half the pane's width and no wider than the pane; a pane 240
        // wide, for example, passes trees from 120 to 240 wide.
        Assert.InRange(tree.Bounds.Width, folders.Bounds.Width / 2, folders.Bounds.Width);
        Assert.Empty(editor.Errors);
    }

    // The left column's panels read one layout: a folders pane widened in Custom Edits is as wide in Timelines.
    [AvaloniaFact]
    public void The_left_columns_panels_share_the_folders_pane_width()
    {
        using var editor = new SignedInEditor();
        // Signed in first: the editor's end while the sign-in dialog still closes races its busy state.
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        var width = viewModel.CustomEditsPanel.LayoutOptions.EditFoldersPaneWidth;
        // with copies the width, changing only Value; a width of 200, for example, becomes 284.
        viewModel.CustomEditsPanel.LayoutOptions.EditFoldersPaneWidth = width with { Value = width.Value + 84 };
        // The width is read back through the other panel's LayoutOptions, so the change made in
        // Custom Edits must show in Timelines.
        Assert.Equal(width.Value + 84, viewModel.SourceEditsPanel.LayoutOptions.EditFoldersPaneWidth.Value);
        // The original width is put back so the shared layout is left as the test found it.
        viewModel.CustomEditsPanel.LayoutOptions.EditFoldersPaneWidth = width;
    }
}
