/*
 * Resolves routable view models either by a generic type argument or by a runtime Type.
 */
using ReactiveUI;

namespace TelvaRia.Core.ViewModels;

public interface IRoutableViewModelsFactory
{

    TViewModel GetViewModel<TViewModel>()
    where TViewModel : IRoutableViewModel;

    IRoutableViewModel GetViewModel(System.Type viewModelType);
}
