/*
 * Hosts several JsonWindowFrame tabs in one window, each tied to a WindowSetupMode and a FrameID.
 * The active frame is not stored; it is whichever frame's WindowMode matches the editor's current
 * window setup mode. Activating a frame by name therefore works by switching the editor's window
 * mode. Initialize sets up every frame and attaches RequestLayout to each one once, guarded by
 * _hasSubscribed. Deinitialize detaches these handlers before deinitializing all frames and then
 * the base. Refresh, mode-change and teardown calls are passed on to every frame. All lookups scan
 * the list in order and return the first match, or null when nothing matches.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using Pelberia.Common.Procedures;
using UnityEngine;

namespace Pelberia.Common.JsonEditor
{
    public class JsonTabWindow : JsonWindow
    {
        [SerializeField]
        protected List<JsonWindowFrame> _frames = new List<JsonWindowFrame>();

        /// <summary>
        /// An empty frame list is only logged here; lookups then return null and the loops do
        /// nothing.
        /// </summary>
        protected virtual void Awake()
        {
            if (_frames.Count == 0)
            {
                Debug.LogWarning("JsonTabWindow: No frames have been set.", this);
                return;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            
            foreach(var frame in _frames)
                frame.DestroyPools();
            
            Debug.Log("JsonTabWindow: Completed destroy of " + this.GetInstanceID());
        }

        /// <summary>
        /// Example: with frames "A" (mode M1) and "B" (mode M2), asking for "B" switches the editor
        /// to M2 and returns B. An unknown id returns null and leaves the mode unchanged.
        /// </summary>
        public override JsonWindowFrame ActivateFrameByName(string frameId)
        {
            foreach (var frame in _frames)
            {
                if (frame.FrameID == frameId)
                {
                    Editor.SetWindowMode(frame.WindowMode);
                    return frame;
                }
            }

            return null;
        }
        
        public JsonWindowFrame GetFrameFromMode(WindowSetupMode setupMode)
        {
            foreach (var frame in _frames)
            {
                if (frame.WindowMode == setupMode)
                    return frame;
            }

            return null;
        }

        /// <summary>
        /// Every frame gets typeof(string) and null data and id; the window's arguments are not
        /// passed on here, and subclasses can override this.
        /// </summary>
        protected virtual void SetupFrames(Type dataType, object dataObject, string dataId)
        {
            foreach (var frame in _frames)
            {
                frame.Initialize(this, typeof(string), null, null);
            }
        }

        protected override async Task Initialize(Type dataType, object dataObject, string dataId)
        {
            await base.Initialize(dataType, dataObject, dataId);
            
            SetupFrames(dataType, dataObject, dataId);

            _focusHandler = new FocusHandler();

            if (_hasSubscribed == false)
            {
                foreach (var frame in _frames)
                {
                    frame.OnRequestLayout += RequestLayout;
                }
                
                SubscribeWindow();
                SubscribeToUndoStack();
                _hasSubscribed = true;
            }
        }
        
        protected override void Deinitialize()
        {
            Debug.Log("DeInitialize tab " + WindowID);

            if (_hasSubscribed)
            {
                UnsubscribeWindow();
                UnsubscribeFromUndoStack();
                foreach (var frame in _frames)
                {
                    frame.OnRequestLayout -= RequestLayout;
                }

                _hasSubscribed = false;
            }
            
            foreach (var frame in _frames)
            {
                frame.Deinitialize();
            }
            
            base.Deinitialize();
        }

        public override void ForceRefresh()
        {
            foreach (var frame in _frames)
            {
                // Null-conditional calls skip frames that have no tracker.
                frame.Tracker?.InvalidateValue();
                frame.Tracker?.InvalidateDisplay();
                // Runs inside the loop, so a structure-level layout is requested once for each
                // frame.
                RequestLayout(LayoutLevel.Structure);
            }
        }

        protected override JsonWindowFrame GetActiveFrame()
        {
            // The active frame is derived on each call from the editor's current mode.
            var activeMode = Editor.CurrentWindowSetup.Mode;
            
            foreach (var frame in _frames)
            {
                if (frame.WindowMode == activeMode)
                    return frame;
            }

            return null;
        }

        /// <summary>
        /// Inactive frames refresh first and the active frame last, and it is refreshed exactly
        /// once because it is excluded from the loop.
        /// </summary>
        protected override void OnRefreshDisplay(List<string> obj)
        {
            foreach (var frame in _frames)
            {
                if (frame != null && frame != ActiveFrame)
                {
                    frame.OnRefreshDisplay(obj);
                }
            }
            
            if (ActiveFrame != null)
                ActiveFrame.OnRefreshDisplay(obj);
        }

        public override JsonWindowFrame GetFrameFromId(string frameId)
        {
            foreach (var frame in _frames)
            {
                if (frame.FrameID == frameId)
                    return frame;
            }
            
            return null;
        }

        protected override void RefreshOnWindowModeChange()
        {
            base.RefreshOnWindowModeChange();
            
            // Every frame gets the mode change, not just the newly active one.
            foreach (var frame in _frames)
                frame.RefreshOnWindowModeChange(); 
        }
    }
}
