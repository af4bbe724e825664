using Avalonia.Controls;
using Translations = Pelberia.Baseball.Resources.Core.Master;

namespace Pelberia.Baseball.App.Game;

public partial class ChooseGameControl : UserControl
{
    internal global::Pelberia.Controls.DataGrid dataGridGames;

    private void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
        }
        var nameScope = global::Avalonia.Controls.NameScopeExtensions.FindNameScope(this);
        dataGridGames = nameScope?.Find<global::Pelberia.Controls.DataGrid>("dataGridGames");
    }

    public ChooseGameControl()
    {
        InitializeComponent();
        // The column is matched by its translated header text, so this depends on the current
        // Progress translation.
        int progressColumnIndex = dataGridGames.Columns.IndexOf(f => (string)f.Header == Translations.Progress);
        // -1 means no column matched; RemoveAt(-1) would throw.
        if (progressColumnIndex != -1)
        {
            dataGridGames.Columns.RemoveAt(progressColumnIndex);
        }
        TempHacks.InitMaxHeightDefaultHack(this); //TEMP: These need to be set for a window at creation, so we can't wait for the view model to be created.
    }
}
