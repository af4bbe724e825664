/*
 * Base for windows that hold an undocked panel. It listens to the pane service and closes the
 * window when its panel is placed anywhere but Undocked. Close tells the two paths apart and runs
 * the panel's close command only when the window is closed directly, not when the panel docks
 * back.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Pelberia.Editor.Services;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Model.Configuration;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.ViewModel.Main;
using Pelberia.Editor.ViewModel.Panels;

namespace Pelberia.Editor.ViewModel.Dialogs
{
    public class UndockedPanelDialogViewModel<T> : WindowViewModel where T : PanelBaseViewModel
    {
        private bool _isDockingBack;

        private readonly IPaneService _paneService;
        public override bool IsCloseableByEscape => false;

        public string PaneId { get; }
        public T ViewModel { get; set; }

        public UndockedPanelDialogViewModel(string paneId,
            T viewModel,
            InfrastructureBroker infrastructureBroker,
            AppBroker appBroker,
            IPaneService paneService) : base(infrastructureBroker, appBroker)
        {
            PaneId = paneId ?? throw new ArgumentNullException(nameof(paneId));
            ViewModel = viewModel;
            _paneService = paneService;
            _paneService.PaneStateChanged += OnPaneStateChanged;
        }

        private void OnPaneStateChanged(PanelState ps)
        {
            // Events for other panels, or for this panel while still undocked, are ignored.
            if (PaneId == ps.PanelId && ps.PanelPlacement != PanelPlacement.Undocked)
            {
                // The flag must be set before Close so that Close skips the panel's close command,
                // because the panel is being docked again rather than closed.
                _isDockingBack = true;
                Close();
            }
        }

        public override Task Close()
        {
            // Unsubscribing first releases the service's reference to this window, and a later
            // state change can no longer call Close again.
            _paneService.PaneStateChanged -= OnPaneStateChanged;
            if (!_isDockingBack)
            {
                ViewModel.CloseCommand.Execute(null);
            }
            return base.Close();
        }
    }
}
