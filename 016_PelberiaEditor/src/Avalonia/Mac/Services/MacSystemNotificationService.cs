/*
 * Posts local macOS notifications through UNUserNotificationCenter and routes clicks on them back
 * into the application. Show asks for alert and sound permission on its first call, registers a
 * category per activity name, and schedules a request that fires after one second; Hide withdraws
 * it by group id. Values needed on click are stored in the notification's UserInfo.
 * NotificationDelegate, installed as the center's delegate in the constructor, reads them back to
 * bring the main window forward or run a handler from the Actions map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using Serilog;
using Pelberia.Editor.Infrastructure.Interfaces;
using UserNotifications;
using Avalonia;

namespace Pelberia.Editor.Avalonia.Mac.Services
{
    public class MacSystemNotificationService : SystemNotificationServiceBase
    {
        private bool _isPermissionRequested;
        private readonly Dictionary<string, UNNotificationCategory> _categories = new();

        public MacSystemNotificationService()
        {
            UNUserNotificationCenter.Current.Delegate = new NotificationDelegate(Actions);
        }

        public override void Show(string title, string message, string buttonName, string activityName, string? activityId, string? groupId = null, bool bringToForeground = true, bool isSilent = false)
        {
            // Permission is requested only once per instance, and the notification is scheduled
            // without waiting for the answer.
            if (!_isPermissionRequested)
            {
                RequestNotificationPermission();
                _isPermissionRequested = true;
            }

            // An activity named Export, for example, uses the category Export_CATEGORY.
            var categoryIdentifier = $"{activityName}_CATEGORY";
            var actions = new List<UNNotificationAction>();
            // With no button name the category has no actions and the notification offers no extra
            // button.
            if (buttonName != null)
            {
                var yesAction = UNNotificationAction.FromIdentifier("OPEN_ACTION", buttonName, UNNotificationActionOptions.Foreground);
                actions.Add(yesAction);
            }

            // The category set is replaced on every call, so every category shown so far is
            // registered with the system again.
            var toastCategory = UNNotificationCategory.FromIdentifier(categoryIdentifier, actions.ToArray(), [], UNNotificationCategoryOptions.None);
            _categories[categoryIdentifier] = toastCategory;
            UNUserNotificationCenter.Current.SetNotificationCategories(new NSSet<UNNotificationCategory>(_categories.Values.ToArray()));

            var arguments = new NSMutableDictionary();

            var toastContent = new UNMutableNotificationContent
            {
                Title = title,
                Body = message,
                CategoryIdentifier = categoryIdentifier,
                UserInfo = arguments,
                Sound = isSilent ? null : UNNotificationSound.Default
            };

            // UserInfo keeps a copy, so the dictionary is assigned again once filled; these keys
            // are read back in DidReceiveNotificationResponse.
            if (activityId != null)
            {
                arguments["id"] = new NSString(activityId);
            }

            if (bringToForeground)
            {
                arguments["foreground"] = new NSString("1");
            }

            toastContent.UserInfo = arguments;

            var trigger = UNTimeIntervalNotificationTrigger.CreateTrigger(1, false); // Trigger after 1 second
            // A reused groupId gives the request the same identifier as earlier ones, so the
            // system replaces the earlier notification and Hide can remove it. Without a groupId
            // each notification gets a fresh GUID and cannot later be hidden through this class.
            var request = UNNotificationRequest.FromIdentifier(groupId ?? Guid.NewGuid().ToString(), toastContent, trigger);

            // Scheduling failures are only logged; Show itself never reports them.
            UNUserNotificationCenter.Current.AddNotificationRequest(request, error =>
            {
                if (error != null)
                {
                    Log.Warning("Failed to schedule notification for activity {ActivityName} with id {ActivityId}. Error: {Error}", activityName, activityId, error);
                }
            });
        }

        /// <summary>
        /// Removes both the pending request and any already delivered notification with this
        /// identifier.
        /// </summary>
        public override void Hide(string groupId)
        {
            UNUserNotificationCenter.Current.RemovePendingNotificationRequests([groupId]);
            UNUserNotificationCenter.Current.RemoveDeliveredNotifications([groupId]);
        }

        private static void RequestNotificationPermission()
        {
            UNUserNotificationCenter.Current.RequestAuthorization(UNAuthorizationOptions.Alert | UNAuthorizationOptions.Sound, (approved, error) =>
            {
                Log.Information("Notification permission request result: {Approved}, error: {Error}", approved ? "approved" : "denied", error);
            });
        }

        internal class NotificationDelegate : UNUserNotificationCenterDelegate
        {
            private Dictionary<string, Action<string>> _actions;

            public NotificationDelegate(Dictionary<string, Action<string>> actions)
            {
                _actions = actions;
            }

            /// <summary>
            /// Runs when the user clicks the notification or one of its actions. A foreground value
            /// of 1 activates the main window. An action key, if present, selects a handler that
            /// receives the stored id, or an empty string when none was stored. The completion
            /// handler is called at the end to tell the system that handling is done.
            /// </summary>
            public override void DidReceiveNotificationResponse(UNUserNotificationCenter center, UNNotificationResponse response, Action completionHandler)
            {
                var arguments = response.Notification.Request.Content.UserInfo;
                
                Log.Information("Toast activated with arguments: {Arguments}", arguments);

                if (arguments.TryGetValue(new NSString("foreground"), out var foreground) && foreground.ToString() == "1")
                {
                    Application.Current.TryActivateMainWindow();
                }

                if (arguments.ContainsKey(new NSString("action")))
                {
                    var action = arguments["action"].ToString();
                    var id = arguments.TryGetValue(new NSString("id"), out var value) ? value.ToString() : string.Empty;

                    if (_actions.TryGetValue(action, out var actionHandler))
                    {
                        actionHandler.Invoke(id);
                    }
                }

                completionHandler();
            }
        }
    }
}
