#nullable disable

using System;

namespace Pelberia.Security.IdentityServer
{
    /// <summary>
    /// NavigatingTo runs before each navigation and NavigatedTo after it completes.
    /// LoginModalBrowserHelper disables interaction in the first and re-enables it in the second.
    /// </summary>
    public interface ILoginModalBrowserDialog
    {
        public void ShowDialog();

        public void Close();

        /// <summary>
        /// Event fires when modal is closed.
        /// </summary>
        public event EventHandler Closed;

        public void Navigate(string url);
        public Action<Uri> NavigatedTo { get; set; }
        public Action<Uri> NavigatingTo { get; set; }

        /// <summary>
        /// Used to toggle interaction with WebBrowser control. Disabled
        /// for any requests that land on the identity server.
        /// </summary>
        public bool IsInteractionEnabled { get; set; }

        void SetCookie(string url, string path, string key, string data, bool httpOnly = false);
    }
}
