/*
 * Drives the native macOS window behind an Avalonia window: it switches and watches full-screen
 * state, sets full-screen collection behavior, focuses content on activation, closes the window
 * and releases mouse capture. The NSWindow wrapper is made from the platform handle on first use
 * and cached. Full-screen changes reach callers through a subject fed by notification-center
 * observers, which are registered on the first read of FullScreenChanged and removed when the
 * window closes. SetFullScreen(bool) toggles and then awaits the next reported state, and a flag
 * makes overlapping requests wait on that same report.
 */
using global::Avalonia;
using global::Avalonia.Input;
using AppKit;
using Foundation;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using System.Threading.Tasks;

namespace Pelberia.Baseball.VideoPlayer.Avalonia
{
    public class MacWindowHelper
    {
        /// <summary>
        /// Tested against the style mask only until a notification has recorded the real state.
        /// </summary>
        private const long FullScreenWindowMask = 16384L;

        private readonly global::Avalonia.Controls.Window _window;
        private NSWindow _nsWindow;
        private NSWindow NSWnd
        {
            get
            {
                // Built once and reused; the notification handlers compare against the field, so
                // they ignore notifications that arrive before this getter first runs.
                return _nsWindow ?? (_nsWindow = new NSWindow(_window.TryGetPlatformHandle().Handle));
            }
        }

        /// <summary>
        /// Null until a full-screen notification for this window arrives, after which it takes
        /// precedence over the style-mask test.
        /// </summary>
        private bool? _isFullScreen;
        private ISubject<bool> _fullScreenChanged;
        /// <summary>
        /// True from the start of a toggle until its notification has been awaited.
        /// </summary>
        private bool _activeFSChange = false;
        private NSObject _enterFullScreenObserver;
        private NSObject _exitFullScreenObserver;

        public MacWindowHelper(global::Avalonia.Controls.Window window)
        {
            _window = window;
        }

        public IObservable<bool> FullScreenChanged
        {
            get
            {
                if (_fullScreenChanged == null)
                {
                    _fullScreenChanged = new Subject<bool>();
                    // A null object subscribes to these notifications from every window, so the
                    // handlers must filter by sender.
                    _enterFullScreenObserver = NSNotificationCenter.DefaultCenter.AddObserver(NSWindow.DidEnterFullScreenNotification, SetFullScreen, null);
                    _exitFullScreenObserver = NSNotificationCenter.DefaultCenter.AddObserver(NSWindow.DidExitFullScreenNotification, UnsetFullScreen, null);
                    // Removal is tied to Closed, so it only happens for helpers whose
                    // FullScreenChanged was read.
                    _window.Closed += (s, e) =>
                    {
                        NSNotificationCenter.DefaultCenter.RemoveObserver(_enterFullScreenObserver);
                        NSNotificationCenter.DefaultCenter.RemoveObserver(_exitFullScreenObserver);
                    };
                }
                return _fullScreenChanged;
            }
        }

        private void SetFullScreen(NSNotification notification)
        {
            // Reference comparison with the cached wrapper drops notifications from other windows.
            if (notification.Object != _nsWindow) return;
        
            _isFullScreen = true;
            // OnNext is posted to the UI thread, so subscribers and awaiting callers resume there.
            global::Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() => _fullScreenChanged.OnNext(true));
        }

        private void UnsetFullScreen(NSNotification notification)
        {
            if (notification.Object != _nsWindow) return;

            _isFullScreen = false;
            global::Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() => _fullScreenChanged.OnNext(false));
        }

        public async Task<bool> SetFullScreen(bool fullScreen)
        {
            // Example: with no recorded state and the mask bit set, isFullScreen is true, so a
            // request for true returns true without toggling.
            var isFullScreen = _isFullScreen.HasValue ? _isFullScreen.Value : ((long)NSWnd.StyleMask & FullScreenWindowMask) != 0;

            if (isFullScreen != fullScreen && !_activeFSChange)
            {
                _activeFSChange = true;

                // Reading FullScreenChanged here also registers the observers on the first call.
                var fullScreenEnter = FullScreenChanged.FirstAsync();

                NSWnd.ToggleFullScreen(NSWnd);

                // The returned value is whatever the notification reports, which need not equal
                // the requested state.
                var isFullScreenAfterToggle = await fullScreenEnter;

                _activeFSChange = false;

                return isFullScreenAfterToggle;
            }
            else if (_activeFSChange)
            {
                // A second caller during a pending toggle waits for the next report instead of
                // toggling again.
                return await FullScreenChanged.FirstAsync();
            }
            else
            {
                // Already in the requested state, so nothing is toggled.
                return fullScreen;
            }
        }

        public void FocusAfterShown()
        {
            // Every call adds another handler, and each activation runs all of them.
            _window.Activated += (s, e) =>
            {
                global::Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() => {
                    // The content view becomes first responder, and key focus then moves to the
                    // next key view after it.
                    NSWnd.MakeFirstResponder(NSWnd.ContentView);
                    NSWnd.SelectKeyViewFollowingView(NSWnd.ContentView);
                });
            };
        }

        public void CloseWindowMac()
        {
            NSWnd?.Close();
        }

        public static void ReleaseMouseCapture(global::Avalonia.Controls.Window window)
        {
            // GetPointer returns null when any reflection step fails, and ReleasePointer then does
            // nothing.
            var pointer = GetPointer(window);
            ReleasePointer(pointer);
        }

        public void SetCollectionBehaviorToAuxiliary()
        {
            if (NSWnd != null)
            {
                // Auxiliary lets the window show over another app's full-screen space instead of
                // taking its own.
                NSWnd.CollectionBehavior = NSWindowCollectionBehavior.FullScreenAuxiliary;
            }
        }

        public void SetCollectionBehaviorToPrimary()
        {
            if (NSWnd != null)
            {
                NSWnd.CollectionBehavior = NSWindowCollectionBehavior.FullScreenPrimary;
            }
        }

        private static global::Avalonia.Input.Pointer GetPointer(global::Avalonia.Controls.Window window)
        {
            var tlImpl = LoadType("Avalonia.Native", "Avalonia.Native.TopLevelImpl");
            var mouseDeviceInternal = tlImpl?.GetProperty("MouseDevice")?.GetValue(window.PlatformImpl);

            if (mouseDeviceInternal is MouseDevice mouseDevice)
            {
                // The pointer sits in a private field of MouseDevice, so it is read by reflection.
                var pointerInternal = typeof(MouseDevice).GetField("_pointer", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(mouseDevice);
                if (pointerInternal is global::Avalonia.Input.Pointer pointer)
                {
                    return pointer;
                }
            }

            return null;
        }

        private static void ReleasePointer(global::Avalonia.Input.Pointer pointer)
        {
            // Capture is cleared only when something holds it.
            if (pointer?.Captured != null) pointer.Capture(null);
        }

        /// <summary>
        /// Assembly.Load runs only when no assembly already loaded in the domain defines the type.
        /// </summary>
        private static System.Type LoadType(string assembly, string fullTypeName)
        {
            // search existing assemblies
            var asmTypes =
                from item in AppDomain.CurrentDomain.GetAssemblies()
                let type = item.GetType(fullTypeName, false)
                where type != null
                select type;

            // load assembly if not found
            return asmTypes.FirstOrDefault() ?? Assembly.Load(assembly)?.GetType(fullTypeName);
        }
    }
}
