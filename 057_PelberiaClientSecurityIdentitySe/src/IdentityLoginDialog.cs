/*
 * Forwards every ILoginDialog member to a wrapped inner dialog, so callers work with one type
 * while the concrete window is picked at construction. The public constructor builds the Avalonia
 * login window. The internal constructor accepts any ILoginDialog, which lets a subclass supply a
 * different window. Properties that only forward a setter stay write-only here.
 */
namespace Pelberia.Client.Security.IdentityServer.View
{
    public class IdentityLoginDialog : ILoginDialog
    {
        private readonly ILoginDialog _inner;
        
        /// <summary>
        /// Lets a subclass supply its own window. realDialog is not checked, so a null argument
        /// only fails when a member is first used.
        /// </summary>
        internal IdentityLoginDialog(ILoginDialog realDialog)
        {
            _inner = realDialog;
        }
        
        public IdentityLoginDialog()
        {
            _inner = new IdentityLoginDialogAvWin();
        }
        
        public Action<Uri> NavigatedTo
        {
            get => _inner.NavigatedTo;
            set => _inner.NavigatedTo = value;
        }
        
        public bool IsInteractionEnabled
        {
            get => _inner.IsInteractionEnabled;
            set => _inner.IsInteractionEnabled = value;
        }

        public string Title
        {
            get => _inner.Title;
            set => _inner.Title = value;
        }

        public bool IsLoading
        {
            set => _inner.IsLoading = value;
        }

        public bool HasError
        {
            set => _inner.HasError = value;
        }

        public string ErrorMessage
        {
            set => _inner.ErrorMessage = value;
        }

        public Action Retry
        {
            set => _inner.Retry = value;
        }

        public bool IsLoginInProgress
        {
            get => _inner.IsLoginInProgress;
            set => _inner.IsLoginInProgress = value;
        }

        /// <summary>
        /// Handlers are attached directly to the inner dialog's event, so the inner dialog is the
        /// one that raises them.
        /// </summary>
        public event EventHandler Closed
        {
            add => _inner.Closed += value;
            remove => _inner.Closed -= value;
        }

        public void Close()
        {
            _inner.Close();
        }

        public void Navigate(string url)
        {
            _inner.Navigate(url);
        }

        public void ShowDialog()
        {
            _inner.ShowDialog();
        }
    }
}
