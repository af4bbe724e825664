/*
 * Loads the control's XAML layout and, outside the designer, sets a new MediaSyncStatsViewModel
 * from DependencyResolver as its data context.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;
using Pelberia.Editor.View.ValueConverters;
using Pelberia.Editor.ViewModel.Tools;

namespace Pelberia.Editor.View.Controls;

public partial class MediaSyncStats : UserControl
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public MediaSyncStats()
    {
        InitializeComponent();

        // In the designer the resolver is skipped, so DataContext stays unset.
        if (Design.IsDesignMode)
        {
            return;
        }
        
        DataContext = DependencyResolver.CreateInstance<MediaSyncStatsViewModel>();
    }
}
