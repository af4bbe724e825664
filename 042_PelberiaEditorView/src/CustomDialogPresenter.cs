/*
 * Base for dialogs that a subclass shows itself, asynchronously, behind the IDialogWindow members
 * used for dialog windows. Activate and ShowDialog both start ShowDialogAsync without awaiting it
 * and log any exception, and Close only raises Closed. SetDataContext does nothing, and CanMove,
 * CanClose and IsEnabled are plain stored values.
 */
using System;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using Avalonia.Platform.Storage;
using Serilog;
using Pelberia.Editor.View.Services;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Interfaces;

namespace Pelberia.Editor.View
{
    /// <summary>
    /// Responsible for presenting custom user controls where the main view model itself is responsible for showing the dialog view.
    /// </summary>
    abstract class CustomDialogPresenter<TViewModel> : IDialogWindow where TViewModel : DialogViewModel
    {
        protected TViewModel ViewModel { get; private set; }

        public CustomDialogPresenter(TViewModel viewModel)
        {
            this.ViewModel = viewModel;
        }

        public CompositeDisposable Disposables { get; } = new();

        public void Activate()
        {
            this.ShowDialog();
        }

        public void SetDataContext(object dataContext)
        {
            
        }

        public void Close(bool initiatedByUser)
        {
            this.Closed?.Invoke();
        }
        
        public event Action Closed;

        public bool CanMove { get; set; }
        public bool CanClose { get; set; }
        public bool IsEnabled { get; set; }

        protected virtual IStorageProvider GetStorageProvider()
        {
            // Finds the window that owns the view model's parent and reads its storage provider;
            // subclasses can override this lookup.
            return DialogHelper.GetParentWindow(ViewModel.Parent).StorageProvider!;
        }
        
        protected abstract Task ShowDialogAsync();

        public void ShowDialog()
        {
            ShowDialogAsync().Forget(ex => Log.Error(ex, "Error showing system dialog"));
        }
    }
}
