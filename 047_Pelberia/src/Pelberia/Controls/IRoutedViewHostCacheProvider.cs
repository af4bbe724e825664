using ReactiveUI;

namespace Pelberia.Controls
{
    /// <summary>
    /// Keeps the views a routed view host has shown, so that navigating back to a view model
    /// reuses its view instead of building a new one.
    /// </summary>
    public interface IRoutedViewHostCacheProvider
    {
        IViewFor CurrentView { get; set; }

        IReadOnlyReactiveList<IViewFor> Views { get; }

        IViewFor GetView(IRoutableViewModel viewModel);

        void AddView(IRoutableViewModel viewModel, IViewFor view);

        void Clear();
    }
}
