using Avalonia.Markup.Xaml;
using Avalonia.Controls;

// ReSharper disable once CheckNamespace

namespace Pelberia.Editor.View.Controls;

public partial class MainMenu : UserControl
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public MainMenu()
    {
        InitializeComponent();
        
        // Workaround for a bug in how Avalonia resolves control templates and other in-xaml references
        // https://github.com/AvaloniaUI/Avalonia/issues/4637
        if (Design.IsDesignMode) return;
        
        // The view model is resolved only at runtime, after the design-mode return, so the
        // previewer never touches the resolver.
        var vm = DependencyResolver.Get<ViewModel.AppMenuViewModel>();
        DataContext = vm;
    }
}
