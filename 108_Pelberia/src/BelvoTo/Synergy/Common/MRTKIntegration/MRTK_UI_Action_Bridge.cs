/*
 * Turns bounds-control handle grabs into on-screen hints on a content edit menu. Awake subscribes
 * to the menu's setup-done event. When that event fires, SetupReady finds the
 * BoundsControlOverride on the menu's viewer root, hooks its grab and release events, and
 * unsubscribes itself so the lookup runs once. A grab maps the cursor action and axis onto the
 * menu's notification enums and shows the hint; a release hides it. OnDestroy removes the
 * subscriptions made here.
 */
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine;
using BelvoTo.ContentSystem.UI;

namespace BelvoTo.Synergy.Common.MRTKIntegration
{
    public class MRTK_UI_Action_Bridge : MonoBehaviour
    {
		[SerializeField]
        private ContentEditMenu _editMenu;

        private BoundsControlOverride _boundsControlOverride;

        private void Awake()
        {
            // The viewer root is read only after the menu reports that setup is done, inside
            // SetupReady.
            _editMenu.OnSetupDone += SetupReady;
        }

        private void OnDestroy()
        {
	        _editMenu.OnSetupDone -= SetupReady;
	        // The override stays null if setup never finished, and then there are no handle events
	        // to unhook.
	        if (_boundsControlOverride != null)
	        {
		        _boundsControlOverride.OnHandleGrabbed -= BoundsControlOverride_OnHandleGrabbed;
		        _boundsControlOverride.OnHandleReleased -= BoundsControlOverride_OnHandleReleased;
	        }
        }

        private void SetupReady()
        {
	        // The component has to be on the viewer root for the subscriptions below to succeed.
	        _boundsControlOverride = _editMenu.ViewerRoot.gameObject.GetComponent<BoundsControlOverride>();
	        _boundsControlOverride.OnHandleGrabbed += BoundsControlOverride_OnHandleGrabbed;
	        _boundsControlOverride.OnHandleReleased += BoundsControlOverride_OnHandleReleased;
	        
	        // Unsubscribing here means a repeated setup signal does not add duplicate grab and
	        // release handlers.
	        _editMenu.OnSetupDone -= SetupReady;
        }

        private void BoundsControlOverride_OnHandleGrabbed(CursorContextInfo cursorContextInfo)
        {
	        ContentEditMenu.BoundingBoxNotificationType notificationType;
	        switch (cursorContextInfo.CurrentCursorAction)
	        {
		        case CursorContextInfo.CursorAction.Rotate:
			        notificationType = ContentEditMenu.BoundingBoxNotificationType.Rotate;
			        break;
		        case CursorContextInfo.CursorAction.Scale:
			        notificationType = ContentEditMenu.BoundingBoxNotificationType.Scale;
			        break;
		        case CursorContextInfo.CursorAction.Move:
			        notificationType = ContentEditMenu.BoundingBoxNotificationType.Move;
			        break;
				// Any other cursor action returns early, so no hint is shown and the menu stays as
				// it was.
				default:
					return;
	        }

	        ContentEditMenu.BoundingBoxNotificationAxis notificationAxis;
	        switch (cursorContextInfo.CurrentCursorAxis)
	        {
		        case CursorContextInfo.CursorAxis.X:
			        notificationAxis = ContentEditMenu.BoundingBoxNotificationAxis.X;
			        break;
		        case CursorContextInfo.CursorAxis.Y:
			        notificationAxis = ContentEditMenu.BoundingBoxNotificationAxis.Y;
			        break;
		        case CursorContextInfo.CursorAxis.Z:
			        notificationAxis = ContentEditMenu.BoundingBoxNotificationAxis.Z;
			        break;
		        // Unlike the action, an unrecognised axis still shows the hint, just with axis
		        // None. For example, a Move grab with no axis shows a plain Move notification.
		        default:
			        notificationAxis = ContentEditMenu.BoundingBoxNotificationAxis.None;
			        break;
	        }

	        _editMenu.ShowBoundingBoxNotification(notificationType, notificationAxis);
        }

        private void BoundsControlOverride_OnHandleReleased()
        {
	        _editMenu.HideBoundingBoxNotification();
        }
    }
}
