/*
 * Acts as the OidcClient browser by showing a modal dialog. InvokeAsync creates a dialog from the
 * factory, applies a stored cookie if one is set, navigates to the start URL and returns a task
 * that the navigation and close handlers complete later. OnNavigating restarts the flow when the
 * bare login page appears, and completes the task with the full URL once navigation reaches
 * EndUrl, then closes the dialog. A timeout or a closed dialog completes the task as a user
 * cancel. The shared completion source is nulled after its first result, so later events change
 * nothing.
 */
using IdentityModel.OidcClient.Browser;
using Serilog;
using System;
using System.Collections.Specialized;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

#nullable disable

namespace Pelberia.Security.IdentityServer
{
    public class LoginModalBrowserHelper : IBrowser
    {
        /// <summary>
        /// The result still pending; it is nulled after completion so that later TrySetResult and
        /// Failure calls do nothing.
        /// </summary>
        TaskCompletionSource<BrowserResult> _browserResult = null;
        BrowserOptions _options = null;
        ILoginModalBrowserDialog _current = null;
        Func<ILoginModalBrowserDialog> _factory = null;
        IDisposable _disposable = null;
        /// <summary>
        /// Applied to each dialog opened while it is set; it is cleared when a dialog closes.
        /// </summary>
        HTTPCookie _httpCookie = null;

        public LoginModalBrowserHelper(Func<ILoginModalBrowserDialog> factory)
        {
            _factory = factory;
        }

        public Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken = default)
        {
            _current = _factory();
            _options = options;

            // The cookie is applied only when both its URL and its key are present.
            if (_httpCookie != null && !_httpCookie.IsEmpty())
            {
                _current.SetCookie(url: _httpCookie.Url,
                    path: _httpCookie.Path,
                    key: _httpCookie.Key,
                    data: _httpCookie.Data,
                    httpOnly: _httpCookie.HttpOnly);
            }

            _current.NavigatingTo = OnNavigating;
            _current.NavigatedTo = OnNavigated;
            _current.Navigate(options.StartUrl);
            // The completion source is also kept in the field so that the navigation and close
            // handlers can complete it.
            var browserResult = _browserResult = new TaskCompletionSource<BrowserResult>();
            var disposables = new CompositeDisposable(1);
            _disposable = disposables;
            // Only timeouts of ten seconds or more get a timer; for example, a 5-second timeout
            // adds none, and the task then waits for EndUrl or for the dialog to close.
            if (options.Timeout >= TimeSpan.FromSeconds(10))
            {
                disposables.Add(Observable.Timer(options.Timeout)
                    .ObserveOnUI()
                    .Subscribe(_ =>
                    {
                        // Failure runs before Close, so the later Closed handler finds no pending
                        // result and the error stays "Timeout".
                        Failure("Timeout");
                        _current.Close();
                    }));
            }

            // The first Closed event disposes the subscriptions, including the timeout timer, and
            // reports "Closed" only if no result was set earlier.
            disposables.Add(Observable.FromEventPattern(_current, nameof(_current.Closed)).Take(1).Subscribe(_ =>
            {
                _httpCookie = null;
                _disposable?.Dispose();
                _disposable = null;
                Failure("Closed");
                _browserResult = null;
            }));

            // The dialog is shown on the UI thread; an exception from ShowDialog is only logged
            // and not set on the task.
            global::Pelberia.Common.ViewModelBase.InvokeOnUI(() =>
            {
                try
                {
                    _current.ShowDialog();
                }
                catch (Exception ex)
                {
                    Log.Logger.Error(ex, "[LoginModalBrowserHelper.ShowDialog] failed!");
                }
            });
            return browserResult.Task;
        }

        /// <summary>
        /// Re-enables interaction after each completed navigation, pairing with the disable in
        /// OnNavigating.
        /// </summary>
        void OnNavigated(Uri url)
        {
            try
            {
                _current.IsInteractionEnabled = true;
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "[OnNavigated] to {url} failed!", url);
            }
        }

        void OnNavigating(Uri url)
        {
            try
            {
                // Navigation events before the first InvokeAsync are ignored.
                if (_options == null)
                {
                    return;
                }

                // A housekeeping login page without OIDC parameters sends the browser back to the
                // start URL.
                if (IsLoginHomeUrl(url))
                {
                    global::Pelberia.Common.ViewModelBase.InvokeOnUI(() =>
                    {
                        _current.Navigate(_options.StartUrl);
                    });
                }

                _current.IsInteractionEnabled = false;

                // If not set up then ignore
                if (!String.IsNullOrEmpty(_options.EndUrl) && url.ToString().ToLower().StartsWith(_options.EndUrl.ToLower()))
                {
                    String hasError = null;
                    NameValueCollection query = HttpUtility.ParseQueryString(url.Query);
                    if (query != null || query.Count > 0)
                    {
                        // An error parameter turns the result into UserCancel carrying that error;
                        // without one the result is Success.
                        hasError = query["error"];
                    }
                    _browserResult?.TrySetResult(new BrowserResult
                    {
                        Error = hasError,
                        Response = url.ToString(),
                        ResultType = String.IsNullOrEmpty(hasError) ? BrowserResultType.Success : BrowserResultType.UserCancel
                    });
                    // Clearing the field makes the Closed handler triggered by Close below a
                    // no-op.
                    _browserResult = null;
                    _current.Close();
                }
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "[OnNavigating] to {url} failed!", url);
            }
        }

        /// <summary>
        /// Returns true for the path /account/login in any case whose query lacks client_id; for
        /// example, "/Account/Login?ReturnUrl=%2F" is true, but a query containing client_id is
        /// false.
        /// </summary>
        bool IsLoginHomeUrl(Uri uri)
        {
            if (uri.LocalPath.ToLower() == "/account/login")
            {
                // Open Id connect queries pass through each time, but house keeping requests do not have these queries
                if (!(uri.Query?.Contains("client_id") ?? false))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Stores the cookie for the next InvokeAsync.
        /// </summary>
        internal void SetCookie(HTTPCookie httpCookie)
        {
            _httpCookie = httpCookie;
        }

        /// <summary>
        /// Completes the pending task as UserCancel with the given error and an empty response; it
        /// does nothing when no task is pending.
        /// </summary>
        private void Failure(string errorResult) {
            _browserResult?.TrySetResult(new BrowserResult
            {
                Error = errorResult,
                Response = "",
                ResultType = BrowserResultType.UserCancel
            });
            _browserResult = null;
        }
    }

    /// <summary>
    /// Cookie data that InvokeAsync passes to the dialog before the first navigation.
    /// </summary>
    internal class HTTPCookie
    {
        public string Url { get; set; } // must match current url on browser helper, e.g. "http://localhost:44305"
        public string Path { get; set; } // optional, default "/"
        public string Key { get; set; }
        public string Data { get; set; } // Cookie Data
        public bool HttpOnly { get; set; }

        public HTTPCookie(string url, string path, string key, string data, bool httpOnly = false)
        {
            Url = url;
            Path = path;
            Key = key;
            Data = data;
            HttpOnly = httpOnly;
        }

        /// <summary>
        /// A cookie without a URL or key counts as empty and is skipped; the path and data may be
        /// blank.
        /// </summary>
        public bool IsEmpty()
        {
            return string.IsNullOrEmpty(Url) || string.IsNullOrEmpty(Key);
        }
    }
}
