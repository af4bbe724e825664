/*
 * Checks that the left column's panels filter their lists, driving the headless window as a user
 * would. Search focuses a panel's SearchBar text box, types the text and presses Enter. Shows
 * pumps the UI dispatcher for a while and then looks for a visible TextBlock with the given title.
 * SignedIn builds the editor, dismisses the first message box and waits for the Practice reel row;
 * its caller owns the editor and disposes it with using. The Timelines tests also set the type
 * combo box's index and check which timelines stay listed.
 */
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.VisualTree;
using Pelberia.Editor.View.Controls;
using Pelberia.Editor.ViewModel;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Panels;

using static Pelberia.Tests.EditorApp.MainWindowAfterSignInTests;

namespace Pelberia.Tests.EditorApp;

// The left column's panels filter their lists by what is typed in their search box (Enter) and, in Timelines, by the type list.
public class LeftColumnSearchTests
{
    [AvaloniaFact]
    public void Typing_in_the_custom_edits_search_box_filters_the_list()
    {
        using var editor = SignedIn();

        // Single needs exactly one CustomerEditsPanel in the window.
        var panel = editor.Window.GetVisualDescendants().OfType<Pelberia.Editor.View.Panels.CustomerEditsPanel>().Single();

        // drill matches no word of Practice reel, so the row goes; prac starts the word Practice,
        // so the row comes back.
        Search(editor, panel, "drill");
        Assert.False(Shows(panel, "Practice reel"));
        Search(editor, panel, "prac");

        Assert.True(Shows(panel, "Practice reel"));
        Assert.Empty(editor.Errors);
    }

    [AvaloniaFact]
    public void The_timelines_type_list_offers_its_types_and_synergy_leaves_out_the_custom_edit()
    {
        using var editor = SignedIn();
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        viewModel.TopLeftBottomPanelGroup.SelectedPanel = viewModel.SourceEditsPanel;
        var panel = RunUntil(() => editor.Window.GetVisualDescendants().OfType<Pelberia.Editor.View.Panels.SourceEditsPanel>().FirstOrDefault(p => p.IsEffectivelyVisible))!;
        Assert.True(Shows(panel, "Practice reel"));
        var types = panel.GetVisualDescendants().OfType<ComboBox>().Single();

        // The order is Synergy at 0, Team at 1 and All at 2, so SelectedIndex 0 below is Synergy,
        // and index 1 in the next test is Team.
        Assert.Equal(["Synergy", "Team", "All"], types.Items.Cast<TimelineTypeOption>().Select(o => o.Name));
        // A TextBlock reading All shows the type that is in place before any pick.
        Assert.NotNull(panel.GetVisualDescendants().OfType<TextBlock>().FirstOrDefault(t => t.Text == "All"));
        types.SelectedIndex = 0;

        Assert.False(Shows(panel, "Practice reel"));
        Assert.Empty(editor.Errors);
    }

    // Team lists the team's timelines (a team source edit of a game not live), as the servers' Harbor City vs Bayside.
    [AvaloniaFact]
    public void The_timelines_type_list_team_shows_the_teams_timeline()
    {
        using var editor = new SignedInEditor(signIn: false);
        // The grant and the kept team source edit are set before sign-in completes, so the first
        // load after sign-in has them.
        editor.Server.Grant("teamsource_read");
        editor.Server.Keep(new global::LanvaLix.Editor.CustomerEdit
        {
            Id = "timeline1", Title = "Harbor City vs Bayside", EditType = global::LanvaLix.Editor.EditType.TeamSourceEdit, Created = DateTime.UtcNow, Updated = DateTime.UtcNow,
            Sport = new global::LanvaLix.DocumentRef { Id = "basketball" }, User = new global::LanvaLix.Security.UserRef { Id = "user" }, Segments = [], Bookmarks = []
        });
        // The last dialog is cast straight to the login dialog; the cast throws if another dialog
        // came last.
        var login = (IdentityServerLoginDialogViewModel)editor.Dialogs.GetAllDialogs().Last();
        login.OnBrowserNavigated(new Uri(login.RedirectUri + "?code=signed-in"));
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        viewModel.TopLeftBottomPanelGroup.SelectedPanel = viewModel.SourceEditsPanel;
        var panel = RunUntil(() => editor.Window.GetVisualDescendants().OfType<Pelberia.Editor.View.Panels.SourceEditsPanel>().FirstOrDefault(p => p.IsEffectivelyVisible))!;
        Assert.True(Shows(panel, "Harbor City vs Bayside"));

        panel.GetVisualDescendants().OfType<ComboBox>().Single().SelectedIndex = 1;

        Assert.True(Shows(panel, "Harbor City vs Bayside"));
        Assert.Empty(editor.Errors);
    }

    [AvaloniaFact]
    public void Typing_in_the_deleted_edits_search_box_filters_the_list()
    {
        using var editor = SignedIn();
        editor.MenuItem("View", "Deleted Edits").Command!.Execute(null);
        var grid = RunUntil(() => editor.Text("Old drill"))!.FindAncestorOfType<DataGrid>()!;
        Assert.True(Shows(grid, "Old drill"));

        // The search bar is picked by the type of its DataContext, which ties it to the Deleted
        // Edits pane.
        Search(editor, editor.Window.GetVisualDescendants().OfType<SearchBar>().Single(b => b.DataContext is DeletedEditsPaneViewModel), "reel");

        Assert.False(Shows(grid, "Old drill"));
        Assert.Empty(editor.Errors);
    }

    private static void Search(SignedInEditor editor, Control panel, string text)
    {
        // A panel that is itself a SearchBar is used directly; otherwise the first SearchBar under
        // it is taken.
        var box = (panel as SearchBar ?? panel.GetVisualDescendants().OfType<SearchBar>().First()).GetVisualDescendants().OfType<TextBox>().First();
        // The box is cleared first, so each search replaces the last text rather than adding to
        // it.
        box.Text = string.Empty;
        box.Focus();
        editor.Window.KeyTextInput(text);
        // Enter runs the search, and RunJobs then lets the queued UI work run.
        editor.Window.KeyPress(Key.Enter, RawInputModifiers.None, PhysicalKey.Enter, null);
        Avalonia.Threading.Dispatcher.UIThread.RunJobs();
    }

    // Whether the panel shows a row of that title, once its list has settled.
    private static bool Shows(Control panel, string title)
    {
        // Twenty rounds of RunJobs with 10 ms sleeps give the list about 200 ms to settle before
        // the check.
        for (var i = 0; i < 20; i++)
        {
            Avalonia.Threading.Dispatcher.UIThread.RunJobs();
            Thread.Sleep(10);
        }
        return panel.GetVisualDescendants().OfType<TextBlock>().Any(t => t.Text == title && t.IsEffectivelyVisible);
    }

    private static SignedInEditor SignedIn()
    {
        var editor = new SignedInEditor();
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        RunUntil(() => editor.Text("Practice reel"));
        return editor;
    }
}
