/*
 * Specializes JsonWindow for a single fixed frame: every frame lookup returns the serialized
 * _windowFrame, whatever id is asked for. Initialize runs the base setup, then the frame's setup,
 * then wires layout requests, window events and the undo stack once, guarded by _hasSubscribed.
 * Deinitialize undoes this in reverse: it unsubscribes, tears down the frame, and only then the
 * base. The undo and redo buttons are tied to the undo stack: clicks call UserUndo and UserRedo,
 * and each layout update enables them from CanUndo and CanRedo.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

namespace Pelberia.Common.JsonEditor
{
    public class JsonEditWindow : JsonWindow
    {
        [SerializeField]
        protected JsonWindowFrame _windowFrame;
        
        [SerializeField]
        protected Button _undoButton;
        [SerializeField]
        protected Button _redoButton;

        protected override void OnDestroy()
        {
            // The base teardown runs first; the frame's pools are destroyed after it.
            base.OnDestroy();
            
            _windowFrame.DestroyPools();
            
            Debug.Log("Completed destroy of " + this.GetInstanceID());
        }
        
        protected override JsonWindowFrame GetActiveFrame()
        {
            return _windowFrame;
        }

        /// <summary>
        /// The id is ignored because this window only ever has one frame.
        /// </summary>
        public override JsonWindowFrame ActivateFrameByName(string frameId)
        {
            return _windowFrame;
        }

        protected override async Task Initialize(Type dataType, object dataObject, string dataId)
        {
            await base.Initialize(dataType, dataObject, dataId);

            // Runs after the awaited base Initialize, so the frame is set up only once the base
            // setup has finished.
            ActiveFrame.Initialize(this, dataType, dataObject, dataId);
            
            _focusHandler = new FocusHandler();
            
            // The flag keeps a second Initialize without a Deinitialize between them from adding
            // handlers twice, which would double every layout request and button click.
            if (_hasSubscribed == false)
            {
                ActiveFrame.OnRequestLayout += RequestLayout;
                SubscribeWindow();
                SubscribeToUndoStack();
                
                _hasSubscribed = true;
            }
        }
        
        protected override void Deinitialize()
        {
            Debug.Log("JsonEditWindow.Deinitialize");
            if (_hasSubscribed)
            {
                UnsubscribeWindow();
                UnsubscribeFromUndoStack();
                ActiveFrame.OnRequestLayout -= RequestLayout;

                _hasSubscribed = false;
            }
            // Runs whether or not handlers were attached, so the frame is always torn down before
            // the base.
            ActiveFrame.Deinitialize();
            
            base.Deinitialize();
        }

        protected override void UpdateWindowLayout()
        {
            base.UpdateWindowLayout();

            if (_undoButton != null && _undoStack != null)
                _undoButton.interactable = _undoStack.CanUndo;
            
            if (_redoButton != null && _undoStack != null)
                _redoButton.interactable = _undoStack.CanRedo;
        }

        protected override void SubscribeWindow()
        {
            base.SubscribeWindow();
            
            // With no undo stack the buttons are left unwired, though the base subscription has
            // already run.
            if (_undoStack == null)
                return;
            
            if (_undoButton != null)
                _undoButton.onClick.AddListener(_undoStack.UserUndo);
            if (_redoButton != null)
                _redoButton.onClick.AddListener(_undoStack.UserRedo);
        }
        
        protected override void UnsubscribeWindow()
        {
            // Without an undo stack no button listeners were added, so only the base
            // unsubscription is needed.
            if (_undoStack == null)
            {
                base.UnsubscribeWindow();
                return;
            }
            
            // Removal matches the delegates added in SubscribeWindow by target and method, so it
            // clears them as long as _undoStack is the same instance.
            if (_undoButton != null)
                _undoButton.onClick.RemoveListener(_undoStack.UserUndo);
            if (_redoButton != null)
                _redoButton.onClick.RemoveListener(_undoStack.UserRedo);

            base.UnsubscribeWindow();
        }

        protected override void OnRefreshDisplay(List<string> obj)
        {
            ActiveFrame.OnRefreshDisplay(obj);
        }
    }
}
