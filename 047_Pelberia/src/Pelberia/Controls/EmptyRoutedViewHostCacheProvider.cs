using System.Linq;
using ReactiveUI;

namespace Pelberia.Controls
{
    /// <summary>
    /// An implementation of IRoutedViewHostCacheProvider: The purpose of an instance with this class is not to cache
    /// views and ViewModels. When this is in use, a new View is created each time a new View/VM is routed to it.
    /// </summary>
    public class EmptyRoutedViewHostCacheProvider : RoutedViewHostCacheProviderBase
    {
        /// <inheritdoc />
        public override IViewFor CurrentView
        {
            // The list holds at most the one view added last, so its first item is the current
            // view.
            get => _views.FirstOrDefault();

            set
            {
                // Setting a non-null view is ignored; the current view only changes through
                // AddView.
                if (value is null && !_views.IsEmpty)
                {
                    _views.Clear();
                }
            }
        }

        /// <inheritdoc />
        public override void AddView(IRoutableViewModel viewModel, IViewFor view)
        {
            // Clearing first keeps at most one view in the list.
            _views.Clear();
            base.AddView(viewModel, view);
            // CurrentView is derived from the list, so its change has to be raised by hand.
            this.RaisePropertyChanged(nameof(CurrentView));
        }
    }
}
