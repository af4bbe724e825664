/*
 * Hosts a general panel view model in an undocked dialog window. The pane factory builds the
 * panel's control, and the window title follows the title in the panel's header.
 */
using System;
using Avalonia.Controls;
using ReactiveUI;
using Pelberia.Editor.Services;
using Pelberia.Editor.View.Utilities;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Brokers;
using System.Reactive.Disposables;
using Pelberia.Editor.ViewModel.Panels;

namespace Pelberia.Editor.ViewModel.Dialogs
{
    public class CommonUndockedPanelDialogViewModel : UndockedPanelDialogViewModel<PanelBaseViewModel>
    {
        public CommonUndockedPanelDialogViewModel(string paneId,
            PanelBaseViewModel viewModel,
            InfrastructureBroker infrastructureBroker,
            AppBroker appBroker,
            IPaneService paneService,
            IPaneFactory paneFactory)
            : base(paneId, viewModel, infrastructureBroker, appBroker, paneService)
        {
            PaneControl = paneFactory.CreatePane(viewModel);

            // Registering the subscription with Disposables ends the title feed together with the
            // dialog's other subscriptions.
            viewModel.Header.WhenAnyValue(x => x.Title)
                .Subscribe(t => Title = t)
                .DisposeWith(Disposables);
        }

        public Control PaneControl { get; set; }
    }
}
