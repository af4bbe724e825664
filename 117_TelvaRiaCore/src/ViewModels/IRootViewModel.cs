/*
 * Routable view model whose navigation hooks receive the next or the previous root view model.
 */
using ReactiveUI;

namespace TelvaRia.Core.ViewModels;

public interface IRootViewModel : IRoutableViewModel
{
    #region Node Navigation
    void OnNavigateTo(IRootViewModel nextViewModel);
    void OnNavigateFrom(IRootViewModel previousViewModel);
    #endregion
}
