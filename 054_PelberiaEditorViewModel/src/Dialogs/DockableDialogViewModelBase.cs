/*
 * Shows a dockable view model in its own window. A caller-supplied callback records the docked
 * state: Undock sets it to false before navigating to this window, and closing sets it back to
 * true unless DockOnClosing has been cleared.
 */
using System;
using ReactiveUI;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Interfaces;

namespace Pelberia.Editor.ViewModel.Dialogs
{
    public class DockableDialogViewModelBase<T> : WindowViewModel where T : class
    {
        private readonly Action<T, bool> _setDocked;

        /// <summary>
        /// Defaults to true, so closing the window re-docks the content unless a caller turns this
        /// off.
        /// </summary>
        public bool DockOnClosing
        {
            get => _dockOnClosing;
            set => this.RaiseAndSetIfChanged(ref _dockOnClosing, value);
        } bool _dockOnClosing = true;

        public DockableDialogViewModelBase(T dockableViewModel, Action<T, bool> setDocked, InfrastructureBroker infrastructureBroker, AppBroker appBroker)
            : base(infrastructureBroker, appBroker)
        {
            _setDocked = setDocked;
            DockableViewModel = dockableViewModel;
        }

        public void Undock(DialogViewModel parentDialog = null)
        {
            // The docked state is cleared before navigation, so the docked host can release the
            // content before the window shows it.
            _setDocked(DockableViewModel, false);
            DialogService.NavigateTo(this, false, parentDialog: parentDialog);
        }

        private T _dockableViewModel;
        public T DockableViewModel
        {
            get => _dockableViewModel;
            set => this.RaiseAndSetIfChanged(ref _dockableViewModel, value);
        }

        public override void GoBack(bool? dialogResult = null)
        {
            // Re-docking happens before base.GoBack closes the window.
            if (DockOnClosing)
                _setDocked(DockableViewModel, true);
            base.GoBack(dialogResult);
        }
    }
}
