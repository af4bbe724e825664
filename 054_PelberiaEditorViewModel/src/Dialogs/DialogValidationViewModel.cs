/*
 * Connects a ValidationContextManager to the WPF-style INotifyDataErrorInfo contract. The manager
 * reports through two callbacks: one sets HasErrors and the other raises ErrorsChanged. Each
 * change of HasErrors refreshes the dialog's commands on the UI thread, and CanAccept refuses
 * while errors exist.
 */
using System;
using System.Collections;
using System.ComponentModel;
using ReactiveUI;
using ReactiveUI.Validation.Contexts;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Utilities;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.Dialogs
{
    public class DialogValidationViewModel : DialogViewModel, INotifyDataErrorInfo, ReactiveUI.Validation.Abstractions.IValidatableViewModel
    {
        readonly ValidationContextManager _validationContextManager;

        private bool _hasErrors;
        public bool HasErrors
        {
            get => _hasErrors;
            private set => this.RaiseAndSetIfChanged(ref _hasErrors, value);
        }

        protected DialogValidationViewModel(InfrastructureBroker infrastructureBroker, AppBroker appBroker) : base(infrastructureBroker, appBroker)
        {
            // WhenAnyValue also emits the current value on subscribe, so commands are refreshed
            // once at construction and again on every later change.
            this.WhenAnyValue(o => o.HasErrors).ObserveOnUI().Subscribe(_ => RefreshCommands()).DisposeWith(Disposables);
            // The manager is disposed with the view model, which ends its callbacks into HasErrors
            // and ErrorsChanged.
            _validationContextManager = new ValidationContextManager(hasErrors => HasErrors = hasErrors, RaiseErrorsChanged)
                .DisposeWith(Disposables);
        }

        #region INotifyDataErrorInfo

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public virtual IEnumerable GetErrors(string propertyName)
        {
            return _validationContextManager.GetErrors(propertyName);
        }

        #endregion

        #region IValidatableViewModel

        public IValidationContext ValidationContext => _validationContextManager.ValidationContext;

        #endregion

        /// <summary>
        /// Under INotifyDataErrorInfo an empty property name means errors that apply to the whole
        /// object rather than to one property.
        /// </summary>
        private void RaiseErrorsChanged(string propertyName = "")
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }

        protected override bool CanAccept()
        {
            return !HasErrors;
        }
    }
}
