/*
 * Builds the start menu's action buttons at run time. When the grid raises Initialized, the
 * handler resolves the user and preference services from Splat's locator. It then adds one button
 * per command that the user's credential allows for the preferred sport. Each button gets its own
 * equal-width grid column, in the order added.
 */
using System.Windows.Input;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;
using Serilog;
using Pelberia.VideoExpress.Core.Resources;
using Pelberia.VideoExpress.Core.ViewModels;
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.VideoExpress.Model;
using Splat;

namespace Pelberia.VideoExpress.App.Views
{
    public class StartMenuView : ReactiveUserControl<StartMenuViewModel>
    {
        public StartMenuView()
        {
            AvaloniaXamlLoader.Load(this);
        }

        /// <summary>
        /// Expects sender to be the Grid and DataContext to already be a StartMenuViewModel;
        /// otherwise vm or the grid is null when the commands are read.
        /// </summary>
        private void control_Initialized(object sender, System.EventArgs e)
        {
            var userService = Locator.Current.GetService<IUserService>();
            var userPreferencesService = Locator.Current.GetService<IUserPreferencesService>();

            var vm = this.DataContext as StartMenuViewModel;
            var actionConnteon = sender as Grid;
            if (userService.Credential.CanUpload(userPreferencesService.Sport))
                AddButton(actionConnteon, Master.StartUpload, vm.StartUploadCommand);
            if (userService.Credential.CanDownload(userPreferencesService.Sport))
                AddButton(actionConnteon, Master.StartDownload, vm.StartDownloadCommand);
            if (userService.Credential.FilmExchangePermission)
                AddButton(actionConnteon, Master.SendFilmExchangeInvite, vm.SendFilmExchangeInviteCommand);
            // Added unconditionally, so it is always the rightmost button. For both cricket
            // formats only the label changes, and it still runs ContinueToHomeScreenCommand.
            AddButton(actionConnteon,
                (userPreferencesService.Sport == Sport.CricketODI
                 || userPreferencesService.Sport == Sport.CricketTest)
                    ? Master.TransferStatus : Master.ContinueToHomeScreen, vm.ContinueToHomeScreenCommand);
        }

        private Button AddButton(Grid grid, string content, ICommand command)
        {
            // The new column's index equals the count before adding, so buttons land left to right
            // in call order. For example, with upload and download allowed they take columns 0 and
            // 1, and the last button takes column 2.
            var colId = grid.ColumnDefinitions.Count;
            // A "*" width splits the grid's width equally across all added columns.
            grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Parse("*")));
            var newButton = new Button
            {
                Content = content,
                Command = command,
                Classes = { "actionButton" }
            };
            Grid.SetColumn(newButton, colId);
            grid.Children.Add(newButton);

            return newButton;
        }
    }
}
