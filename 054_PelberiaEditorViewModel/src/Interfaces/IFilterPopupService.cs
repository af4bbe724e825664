/*
 * Attaches a property filter view model to a host visual, and is disposable.
 */
using Pelberia.Controls.ViewModels;

namespace Pelberia.Editor.ViewModel.Interfaces
{
    public interface IFilterPopupService : IDisposable
    {
        void Setup(PropertyFilterViewModel viewModel, object hostVisual);
    }
}
