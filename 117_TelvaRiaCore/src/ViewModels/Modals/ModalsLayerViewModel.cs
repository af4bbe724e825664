/*
 * Shows modal view models on a dedicated router. For each request from the modals service it
 * navigates to the view model, waits for it to close, then navigates back.
 */
using System.Reactive.Linq;
using ReactiveUI;
using TelvaRia.Core.Extensions;
using TelvaRia.Core.Services.Modals;
using TelvaRia.Model.Extensions;
using Pelberia.Common;
using DynamicData;

namespace TelvaRia.Core.ViewModels.Modals;

public class ModalsLayerViewModel : ViewModelBase
{
    public RoutingState ModalRouter { get; } = new();

    public ModalsLayerViewModel(IAppModalsServiceInternal modalsServiceInternal)
    {
        // Both subscriptions are tied to this view model's lifetime through DisposeWith.
        modalsServiceInternal.ShowModalView.SafeSubscribeAsync(OnShowModalView).DisposeWith(this);
        ModalRouter.NavigationChanged.SafeSubscribe(OnNavigationChanged).DisposeWith(this);
    }

    private async Task OnShowModalView(IModalViewModelBase viewModel)
    {
        await ModalRouter.Navigate.Execute(viewModel);
        await viewModel.WaitOnCloseAsync();
        await ModalRouter.NavigateBack.Execute();
    }

    private void OnNavigationChanged(IChangeSet<IRoutableViewModel> changes)
    {
        // Only removals are handled, so a modal still on the stack is never disposed here. Each
        // removed item is disposed if its own settings allow it.
        changes
            .Where(change => change.Reason == ListChangeReason.Remove)
            .Select(change => change.Item.Current)
            .ToList()
            .DisposeIfAllowed();
    }
}
