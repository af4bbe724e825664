/*
 * Loads the games filter view from its markup, finds the games grid by name, and removes the grid
 * column whose header equals the progress text. It also offers a converter that turns a nullable
 * win flag into win text, loss text or empty text.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters;

public sealed partial class GamesFilterView : NavigationViewBase<GamesDataFilterViewModel> {
	/// <summary>
	/// Set in InitializeComponent from the loaded markup; it is null before that call.
	/// </summary>
	private Pelberia.Controls.DataGrid dgGames;

	private void InitializeComponent() {
		AvaloniaXamlLoader.Load(this);
		dgGames = this.FindControl<Pelberia.Controls.DataGrid>("dgGames");
	}

	/// <summary>W or L from the chosen player's side; blank where no result applies.</summary>
	public static IValueConverter IsWinText { get; } = new FuncValueConverter<bool?, string>(w => w is null ? string.Empty : w == true ? global::Pelberia.Baseball.Resources.Core.DataPanel.BoxScoreWin : global::Pelberia.Baseball.Resources.Core.DataPanel.BoxScoreLose);

	public GamesFilterView() {
		InitializeComponent();

		// This must follow InitializeComponent, which assigns dgGames; when no header matches,
		// index is -1 and the columns are left unchanged.
		var index = dgGames.Columns.IndexOf(f => (string)f.Header == Master.Progress);
		if(index != -1) {
			dgGames.Columns.RemoveAt(index);
		}
	}
}
