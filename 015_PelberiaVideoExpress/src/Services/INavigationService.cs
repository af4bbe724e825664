/*
 * Routing contract for view models: navigate forward to a view model type, optionally passing one
 * parameter, go back one step, or go back to a given type.
 */
using ReactiveUI;
using Pelberia.VideoExpress.Core.ViewModels;
using System.Threading.Tasks;

namespace Pelberia.VideoExpress.Services
{
    public interface INavigationService
    {
        Task<TViewModel> NavigateTo<TViewModel>() where TViewModel : IRoutableViewModel;
        /// <summary>
        /// The target type must implement the one-parameter interface, which gives the parameter a
        /// typed property to land in.
        /// </summary>
        Task<TViewModel> NavigateTo<TViewModel, TParameter>(TParameter parameter) where TViewModel : IRoutableViewModelWithParameter<TParameter>;
        Task NavigateBack();
        Task NavigateBackTo<TViewModel>() where TViewModel : IRoutableViewModel;
    }
}
