/*
 * Backs a user control whose layout loads from markup, and exposes two static converters mapping a
 * nullable practice session type to a bool, with null giving true.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Pelberia.Baseball.Model.Practice;

namespace Pelberia.Baseball.App.Game.QuickSelect;

public partial class ViewByPlayerControl : UserControl
{
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }

    public static IValueConverter FielderRunnerVisibilityConverter { get; } = new FuncValueConverter<PracticeSessionType?, bool>(prType =>
    {
        if (prType.HasValue)
        {
            switch (prType.Value)
            {
                // Fielding and Baserunning share this false; any other value ends at true.
                case PracticeSessionType.Fielding:
                case PracticeSessionType.Baserunning:
                    return false;
            }
        }
        return true;
    });

    public static IValueConverter CatcherVisibilityConverter { get; } = new FuncValueConverter<PracticeSessionType?, bool>(prType =>
    {
        // Only Baserunning gives false, so Fielding yields true here, unlike the converter above.
        if (prType.HasValue && prType.Value == PracticeSessionType.Baserunning)
        {
            return false;
        }

        return true;
    });

    public ViewByPlayerControl()
    {
        // Loads the markup layout so the control has content.
        this.InitializeComponent();
    }
}
