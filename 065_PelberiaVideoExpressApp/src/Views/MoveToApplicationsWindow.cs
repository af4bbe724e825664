using Avalonia.Controls;
using Avalonia.Layout;
using Pelberia.VideoExpress.Core.Resources;

namespace Pelberia.VideoExpress.App.Views
{
    /// <summary>
    /// Shown on macOS instead of the main window when the app does not run from /Applications:
    /// asks the user to move it there, and quits.
    /// </summary>
    public class MoveToApplicationsWindow : Window
    {
        public MoveToApplicationsWindow()
        {
            Title = Master.ApplicationName;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            var quit = new Button { Content = "Quit", HorizontalAlignment = HorizontalAlignment.Center };
            quit.Click += (_, _) => Close();

            Content = new StackPanel
            {
                Margin = new Avalonia.Thickness(20),
                Spacing = 15,
                Children =
                {
                    new TextBlock { Text = $"Please move {Master.ApplicationName} to the Applications folder and start it from there." },
                    quit,
                },
            };
        }
    }
}
