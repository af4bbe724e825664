/*
 * Asks the system for camera and then microphone access before capture, awaiting each answer as a
 * task. On systems older than 10.14 no request is made and access is assumed. Each request gets a
 * MediaAuthCallback that the native PermissionManager invokes with a status. The callback
 * completes its task, shows the denied message through the dialog service if one was given, and
 * then removes itself from the running-callbacks dictionary, which holds it until then. The
 * microphone is only asked for once the camera has been authorized.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using NativeComponents;
using Serilog;
using Pelberia.Editor.ViewModel.Interfaces;

namespace Pelberia.Editor.Avalonia.Mac.Services
{
    public class CapturePermissionsManager : ICapturePermissionsManager
    {
        /// <summary>
        /// Keyed by each callback's Identifier; holds a reference to every callback until its
        /// Invoke has run or the request is dropped.
        /// </summary>
        private readonly IDictionary<Guid, AuthorizationCallback> _runningCallbacks;
        private readonly IDialogService _dialogService;
        private readonly PermissionManager _permissionManager;

        public CapturePermissionsManager(IDialogService dialogService)
        {
            _dialogService = dialogService;
            _permissionManager = new PermissionManager();
            _runningCallbacks = new Dictionary<Guid, AuthorizationCallback>();
        }

        public async Task<bool> TryRequestCapturePermission(ViewModel.Dialogs.DialogViewModel dialog, bool showMessageIfFailed = true)
        {
            if (!NativeComponentsManaged.IsOperatingSystemAtLeastVersion(10, 14))
            {
                return true;
            }

            // With showMessageIfFailed false the callbacks get no denied action, so a refusal only
            // logs and returns false.
            Action deniedAction = showMessageIfFailed ? () => ShowDeniedMessage(dialog) : null;
            var cameraCallback = new MediaAuthCallback("Camera", x => _runningCallbacks.Remove(x.Identifier), deniedAction);
            var microphoneCallback = new MediaAuthCallback("Microphone", x => _runningCallbacks.Remove(x.Identifier), deniedAction);

            _runningCallbacks.Add(cameraCallback.Identifier, cameraCallback);
            _runningCallbacks.Add(microphoneCallback.Identifier, microphoneCallback);

            _permissionManager.TryToAuthorizeForVideoAccess(cameraCallback);
            var cameraCompleted = await cameraCallback.Task;

            if (cameraCompleted)
            {
                _permissionManager.TryToAuthorizeForAudioAccess(microphoneCallback);
                var microphoneCompleted = await microphoneCallback.Task;
                return microphoneCompleted;
            }

            // A camera refusal ends the flow: the microphone callback was never handed to the
            // native side, so it is removed from the dictionary here.
            _runningCallbacks.Remove(microphoneCallback.Identifier);
            return false;
        }

        private class MediaAuthCallback : AuthorizationCallback
        {
            private readonly Action<MediaAuthCallback> _callback;
            private readonly string _name;
            private readonly Action _showDeniedMessage;

            /// <summary>
            /// Invoke must run at most once per callback, since a second SetResult on this source
            /// throws.
            /// </summary>
            private readonly TaskCompletionSource<bool> _taskCompletionSource = new TaskCompletionSource<bool>();

            public Task<bool> Task => _taskCompletionSource.Task;

            public Guid Identifier { get; } = Guid.NewGuid();

            public MediaAuthCallback(string name, Action<MediaAuthCallback> callback, Action showDeniedMessage)
            {
                _name = name ?? throw new ArgumentNullException(nameof(name));
                _callback = callback ?? throw new ArgumentNullException(nameof(callback));
                _showDeniedMessage = showDeniedMessage;
            }

            /// <summary>
            /// Only writes a line to the console when the callback is collected.
            /// </summary>
            ~MediaAuthCallback()
            { 
                Console.WriteLine("MediaAuthCallback " + _name + " finalized.");
            }

            /// <summary>
            /// Authorized yields true; Denied, Restricted and any other status yield false after
            /// the denied action, if any. The removal callback runs last, after the awaited task
            /// has been completed.
            /// </summary>
            public override void Invoke(AuthorizationStatus status)
            {
                switch (status)
                {
                    case AuthorizationStatus.Authorized:
                        Log.Information(_name + " request: Authorized");
                        _taskCompletionSource.SetResult(true);
                        break;
                    case AuthorizationStatus.Denied:
                        Log.Information(_name + " request: Denied");
                        _showDeniedMessage?.Invoke();
                        _taskCompletionSource.SetResult(false);
                        break;
                    case AuthorizationStatus.Restricted:
                        Log.Information(_name + " request: Restricted");
                        _showDeniedMessage?.Invoke();
                        _taskCompletionSource.SetResult(false);
                        break;
                    default:
                        Log.Information(_name + " request: Unknown");
                        _showDeniedMessage?.Invoke();
                        _taskCompletionSource.SetResult(false);
                        break;
                }

                _callback(this);
            }
        }

        /// <summary>
        /// Exceptions are logged and swallowed because this runs inside Invoke before SetResult; a
        /// throw here would leave the awaited task incomplete.
        /// </summary>
        private void ShowDeniedMessage(ViewModel.Dialogs.DialogViewModel parent)
        {
            try
            {
                _dialogService.MessageBox("Capture Failure", "To start capture, you must first allow the application to access the camera and the microphone. To change access permissions, go to Security & Privacy in your System Preferences.", null, parent, true);
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "ShowDeniedMessage failed");
            }
        }
    }
}
