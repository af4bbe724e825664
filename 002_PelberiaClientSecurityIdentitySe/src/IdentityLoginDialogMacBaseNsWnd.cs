/*
 * Implements the login dialog contract directly on an AppKit window, presented as a sheet on the
 * application's main window. ShowDialog sets a titled, closable style, begins the sheet and keeps
 * the disposable that ends it. When the window is about to close, the sheet is ended and Closed is
 * raised. Navigate does nothing here so that subclasses can supply a web view.
 */
using System;
using Pelberia.Client.Security;
using System.Reactive.Disposables;
using AppKit;
using CoreGraphics;

namespace Pelberia.Security.IdentityServer.Mac
{
    public class IdentityLoginDialogMacBaseNsWnd : NSWindow, ILoginDialog
    {
        private IDisposable? _onClose;
        /// <summary>
        /// Points to this same window so that subclasses can set its content view.
        /// </summary>
        protected NSWindow _nsWnd;

        public Action<Uri> NavigatedTo { get; set; }

        public Action<Uri> NavigatingTo { get; set; }

        public event EventHandler Closed;

        /// <summary>
        /// Enabled interaction is the inverse of AppKit ignoring mouse events.
        /// </summary>
        public bool IsInteractionEnabled
        {
            get => !IgnoresMouseEvents;
            set => IgnoresMouseEvents = !value;
        }

        public bool IsLoading { get; set; }
        public bool HasError { get; set; }
        public string ErrorMessage { get; set; }
        public Action Retry { get; set; }
        public bool IsLoginInProgress { get; set; }

        public IdentityLoginDialogMacBaseNsWnd()
        {
            _nsWnd = this;
            this.SetContentSize(new CGSize(600,630));
            this.WillClose += (s, e) =>
                {
                    _onClose?.Dispose();
                    _onClose = null;
                    Closed?.Invoke(this, EventArgs.Empty);
                };   
        }

        public virtual void Navigate(string url)
        {
        }

        public void ShowDialog()
        {
            StyleMask = NSWindowStyle.Titled | NSWindowStyle.Closable;
            _onClose = this.ShowAsSheet();
        }

        void ILoginDialog.Close()
        {
            Close();
        }
    }
}
