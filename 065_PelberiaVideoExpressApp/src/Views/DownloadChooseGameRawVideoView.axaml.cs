/*
 * Loads the view's XAML, finds the jobs grid and sets the visibility of two of its columns from
 * the view model's multi-angle flag and the current user's admin flag. The column update runs on
 * activation and on every data context change, and does nothing until the data context is the
 * matching view model. Two static converters turn counts into display labels.
 */
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;
using ReactiveUI;
using Splat;
using Pelberia.VideoExpress.Core.ViewModels;
using Pelberia.VideoExpress.Model.Interfaces;
using System;

namespace Pelberia.VideoExpress.App.Views
{
	public sealed class DownloadChooseGameRawVideoView : ReactiveUserControl<DownloadChooseGameRawVideoViewModel>
	{
		private readonly DataGrid _dgJobs;

		public DownloadChooseGameRawVideoView()
		{
			AvaloniaXamlLoader.Load(this);
			// The named grid can only be found after the XAML load above.
			_dgJobs = this.Find<DataGrid>("dgJobs");
			this.WhenActivated(_ => UpdateDataGridColumns());
		}

		protected override void OnDataContextChanged(EventArgs e)
		{
			base.OnDataContextChanged(e);

			UpdateDataGridColumns();
		}

		private void UpdateDataGridColumns()
		{
			// Returning early skips updates while the data context is null or another type.
			if (!(DataContext is DownloadChooseGameRawVideoViewModel vm))
				return;

			var userService = Splat.Locator.Current.GetService<IUserService>();

			// Angle column is shown if option is enabled
			_dgJobs.Columns[6].IsVisible = vm.IsMultiAngle;

			// Uploaded-by column is visible if they are an admin and the option is enabled
			_dgJobs.Columns[7].IsVisible = vm.IsMultiAngle && userService.Credential.IsAdmin;
		}

        /// <summary>
        /// A count of 0 or less shows "DVD"; for example, 2 gives "MP4".
        /// </summary>
        public static IValueConverter FileTypeConverter { get; } = new FuncValueConverter<int, string>((totalMP4s) => totalMP4s > 0 ? "MP4" : "DVD");

        public static IValueConverter UsedForLoggingConverter { get; } =
            new FuncValueConverter<int, string>((encoderFiles) => encoderFiles > 0 ? "Yes" : "No");
    }
}
