/*
 * Drives the signed-in editor headlessly to open the Practice reel edit by double clicking its
 * row. It then runs the commands of the edit's pane for sharing, export and the reports, and
 * checks the dialog view models each one pushes onto the editor's dialogs. Every test builds its
 * own SignedInEditor, disposed by using, and calls OpenPracticeReel before it touches a pane
 * command. RunUntil, imported from MainWindowAfterSignInTests, is handed lambdas that return null
 * until their condition holds. Each test ends by asserting that the editor recorded no errors.
 */
using Avalonia;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.VisualTree;
using Pelberia.Editor.ViewModel;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.ViewModel.Dialogs.Reporting;
using Pelberia.Editor.ViewModel.Panels;

using static Pelberia.Tests.EditorApp.MainWindowAfterSignInTests;

namespace Pelberia.Tests.EditorApp;

// An open edit's reports and share link, through the commands its pane's menu binds (a context menu).
public class EditReportsTests
{
    /// <summary>
    /// Returns the bottom-left group's selected pane only once it is initialized, so callers can
    /// run its commands straight away.
    /// </summary>
    private static DynamicPaneViewModel OpenPracticeReel(SignedInEditor editor)
    {
        // The message box shown after sign-in is closed first; the row below is searched for only
        // after that.
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        var row = RunUntil(() => editor.Text("Practice reel"))!;
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        // The mouse events are raised on the window, so the row's centre is translated into window
        // coordinates.
        var point = row.TranslatePoint(new Point(row.Bounds.Width / 2, row.Bounds.Height / 2), editor.Window)!.Value;
        editor.Window.MouseMove(point);
        // Two down/up pairs at the same point, with no dispatcher run between them, make the
        // double click that opens the edit.
        for (var click = 0; click < 2; click++)
        {
            editor.Window.MouseDown(point, MouseButton.Left);
            editor.Window.MouseUp(point, MouseButton.Left);
        }
        return RunUntil(() => viewModel.BottomLeftPanelGroup.SelectedPanel is DynamicPaneViewModel { IsInitialized: true } p ? p : null)!;
    }

    [AvaloniaFact]
    public void Create_link_of_an_open_edit_reaches_its_playlist_which_refuses_to_share_an_empty_edit()
    {
        using var editor = new SignedInEditor();
        var pane = OpenPracticeReel(editor);
        // The send command is executed only after CanExecute turns true.
        RunUntil(() => pane.SendEditViaEmailCommand.CanExecute(null) ? pane : null);

        pane.SendEditViaEmailCommand.Execute(null);

        // For an edit without clips, the command answers with a message box.
        var refusal = RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!;
        Assert.Equal("Edit (Practice reel) is empty and cannot be sent.", refusal.Message);
        Assert.Empty(editor.Errors);
    }

    [AvaloniaFact]
    public void Export_of_an_open_edit_opens_the_export_dialog_for_the_edit()
    {
        using var editor = new SignedInEditor();
        var pane = OpenPracticeReel(editor);

        pane.ExportEditCommand.Execute(null);

        var export = RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<ExportEditDialogViewModel>().FirstOrDefault())!;
        // The export dialog's folder is named after the edit's title.
        Assert.Equal("Practice reel", export.EditFolder);
        Assert.Empty(editor.Errors);
    }

    [AvaloniaFact]
    public void Print_user_tags_of_an_open_edit_opens_the_report_preview_with_its_pages()
    {
        using var editor = new SignedInEditor();
        var pane = OpenPracticeReel(editor);

        pane.PrintUserTagsCommand.Execute(null);

        var preview = RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<ReportPreviewDialogViewModel>().FirstOrDefault())!;
        Assert.Equal("User Tags", preview.Preview.Description);
        Assert.NotNull(RunUntil(() => preview.Preview.StreamContainers.FirstOrDefault()));
        Assert.Empty(editor.Errors);
    }

    // A basketball edit whose clip holds box score tags and its team's tag (as the servers' Practice reel): its box score
    // is the team's table (the Team and Total rows), not a page with the title alone.
    [AvaloniaFact]
    public void Print_box_score_of_an_open_edit_reports_its_teams_table()
    {
        // Sign-in is held back so the sport, league, edit and playlist can be kept on the server
        // before the program loads them.
        using var editor = new SignedInEditor(signIn: false);
        var basketball = new global::LanvaLix.DocumentRef { Id = "570aaedc46c5d11de0f8c0bc" };
        editor.Server.Keep(new global::LanvaLix.Sport.Sport { Id = basketball.Id, Name = "Basketball" });
        editor.Server.Keep(new global::LanvaLix.Sport.League { Id = "league", Iid = 12, Name = "League", Sport = basketball });
        editor.Server.Keep(new global::LanvaLix.Editor.CustomerEdit { Id = "edit1", Title = "Practice reel", EditType = global::LanvaLix.Editor.EditType.Custom,
            Created = DateTime.UtcNow, Updated = DateTime.UtcNow, Sport = basketball, Segments = [], Bookmarks = [] });
        editor.Server.Keep(new global::LanvaLix.Editor.EditorPlaylist { Items = new global::LanvaLix.PagedResponse<global::LanvaLix.Editor.EditorClip>([new global::LanvaLix.Editor.EditorClip
        {
            CustomerClip = new global::LanvaLix.Editor.CustomerClip { Id = "clip1", Title = "Corner three", Edit = new global::LanvaLix.DocumentRef { Id = "edit1" } },
            Tags = [new global::LanvaLix.Tagging.EventTag { Text = "Harbor City", TagHierarchyId = "5e456a2b663c6b5fc446a625", NodeId = "5e456a24cdfb44a81c4b2c60" },
                new global::LanvaLix.Tagging.EventTag { Text = "3 Pts Attempt", TagHierarchyId = "5e456a29663c6b5fc446a61f", NodeId = "5e456a24cdfb44a81c4b2c40" },
                new global::LanvaLix.Tagging.EventTag { Text = "3 Pts Made", TagHierarchyId = "5e456a29663c6b5fc446a61f", NodeId = "5e456a24cdfb44a81c4b2c42" }]
        }], 1) });
        // The login dialog is the last dialog. Navigating to its redirect URI with a code
        // completes sign-in.
        var login = (IdentityServerLoginDialogViewModel)editor.Dialogs.GetAllDialogs().Last();
        login.OnBrowserNavigated(new Uri(login.RedirectUri + "?code=signed-in"));
        var pane = OpenPracticeReel(editor);
        RunUntil(() => pane.PrintBoxScoreCommand.CanExecute(null) ? pane : null);

        pane.PrintBoxScoreCommand.Execute(null);

        var preview = RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<ReportPreviewDialogViewModel>().FirstOrDefault())!;
        // The composer holds one EditStats entry, and its Item2 holds exactly one table.
        var table = Assert.Single(Assert.IsType<Pelberia.Client.Reporting.Generating.BoxScoreComposer>(preview.Preview.ReportComposer).EditStats.Single().Item2);
        // Along the second index, positions 1 up to the last hold the headers, expected to be Team
        // then Total, as shown in the first-index-0 cells.
        Assert.Equal(["Team", "Total"], Enumerable.Range(1, table.Cells.GetLength(1) - 1).Select(r => table.Cells[0, r].Content));
        // The cell at first index 1 and second index 2, Total's position, holds 3.
        Assert.Equal("3", table.Cells[1, 2].Content);
        Assert.Empty(editor.Errors);
    }

    // The preview's OK (its window's button row) accepts the report, which then goes on to the PDF's save dialog.
    [AvaloniaFact]
    public void The_report_previews_ok_button_accepts_the_report()
    {
        using var editor = new SignedInEditor();
        var pane = OpenPracticeReel(editor);
        pane.PrintUserTagsCommand.Execute(null);
        var preview = RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<ReportPreviewDialogViewModel>().FirstOrDefault())!;
        RunUntil(() => preview.Preview.StreamContainers.FirstOrDefault());

        // The current navigation item's Dialog is the preview's window control, which is searched
        // for its OK button.
        var window = (Avalonia.Controls.Control)editor.Dialogs.GetCurrentNavigationItem().Dialog;
        var ok = RunUntil(() => window.GetVisualDescendants().OfType<Avalonia.Controls.Button>().FirstOrDefault(b => (string?)b.Content == "OK"))!;
        ok.Command!.Execute(null);

        // Accepted turns true through the OK button's own command.
        Assert.NotNull(RunUntil(() => preview.Accepted ? preview : null));
        Assert.Empty(editor.Errors);
    }
}
