/*
 * Code-behind for a NavigationViewBase typed with EditorParamsViewModel; its constructor only
 * loads the XAML layout.
 */
using Avalonia.Markup.Xaml;
using Pelberia.Views;
using TelvaRia.Core.ViewModels.Video;

namespace TelvaRia.App.Views.Video;

public class EditorParamsView : NavigationViewBase<EditorParamsViewModel>
{
    public EditorParamsView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
