using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Threading;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using Pelberia.Controls;

namespace Pelberia.Tests.BaseballViews;

// The game chooser's Team list (047's SearchDropDown in the app's theme): typing part of a team's name into the open list
// narrows it to the teams that hold it (the theme gave no PART_Search box, so typing did nothing).
public class SearchDropDownTests
{
    [AvaloniaFact]
    public void Typing_in_the_open_team_list_narrows_it()
    {
        Team T(string name) => new(new EntityId(name, 1), name + " College", name, name[..3]);
        var teams = new SearchDropDown { Width = 220, Watermark = "Team", ItemsSource = new[] { T("Northfield"), T("Riverton"), T("Granite Bay") } };
        var window = new Window { Width = 400, Height = 300 };
        window.Styles.Add(new Avalonia.Themes.Fluent.FluentTheme());
        window.Styles.Add(new StyleInclude(new Uri("avares://Pelberia/")) { Source = new Uri("avares://Pelberia/087_PelberiaBaseballApp/src/Styles/DefaultTheme.axaml") });
        window.Content = teams;
        window.Show();
        Dispatcher.UIThread.RunJobs();

        teams.IsDropDownOpen = true;
        Dispatcher.UIThread.RunJobs();
        window.KeyTextInput("riv");
        Dispatcher.UIThread.RunJobs();

        Assert.Equal(["Riverton College"], teams.Items.Cast<Team>().Select(t => t.FullName));
        window.Close();
    }
}
