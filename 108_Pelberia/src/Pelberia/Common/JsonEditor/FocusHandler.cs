/*
 * Holds one pending focus request for the JSON editor, identified either by an address of strings
 * or directly by a tracker with its scroll height. The request is a set of flags, and the Should
 * properties read them.
 */
using System.Collections.Generic;

namespace Pelberia.Common.JsonEditor
{
    public class FocusHandler
    {
        /// <summary>
        /// Flags combine: Expand and PermExpand both make ShouldExpand and ShouldExpandParent true,
        /// while ParentExpand only sets ShouldExpandParent.
        /// </summary>
        [System.Flags]
        public enum FocusState
        {
            None = 0,
            Highlight = 1<<0,
            SignalChange = 1<<1,
            Scroll = 1<<2,
            Expand = 1<<3,
            PermExpand = 1<<4,
            ParentExpand = 1<<5,
            Focus = 1<<6,

        }
        
        private FocusState _focusState = FocusState.None;

    
        /// <summary>
        /// Masking with the complement of None keeps every bit, so this is true whenever any flag
        /// is set.
        /// </summary>
        public bool ShouldFocus => (_focusState & ~FocusState.None) != 0;
        public bool ShouldScroll => (_focusState & FocusState.Scroll) != 0;
        public bool ShouldHighlight => (_focusState & FocusState.Highlight) != 0;

        public bool ShouldSignalChange => (_focusState & FocusState.SignalChange) != 0;

        public bool ShouldExpandParent =>
            (_focusState & (FocusState.Expand | FocusState.PermExpand | FocusState.ParentExpand)) != 0;
        public bool ShouldExpand => (_focusState & (FocusState.Expand | FocusState.PermExpand)) != 0;
        public bool ShouldExpandPerm => (_focusState & FocusState.PermExpand) != 0;

        public List<string> ElementAddress => _elementAddress;

        private List<string> _elementAddress = null;
        
        private TypeInstanceTracker _elementTracker;

        private JsonWindow _elementWindow = null;

        private float _heightUpToTracker = 0;

        public float ScrollHeight => _heightUpToTracker;

        public bool HasTracker => _elementTracker != null;
        
        public TypeInstanceTracker ElementTracker => _elementTracker;

        public JsonWindow ElementWindow => _elementWindow;

        public FocusState State => _focusState;

        /// <summary>
        /// Address-based request: any earlier tracker is dropped and the scroll height reset to
        /// zero.
        /// </summary>
        public void FocusElement(List<string> trackerAddress, JsonWindow trackerWindow, FocusState focusState = FocusState.Highlight|FocusState.Scroll)
        {
            _elementAddress = trackerAddress;
            _elementTracker = null;
            _elementWindow = trackerWindow;
            _heightUpToTracker = 0;
            _focusState = focusState;
        }
        
        public void FocusElement(TypeInstanceTracker tracker, float heightUpToTracker, FocusState focusState = FocusState.Highlight|FocusState.Scroll)
        {
            _elementAddress = null;
            _elementTracker = tracker;
            _elementWindow = tracker.Window;
            _heightUpToTracker = heightUpToTracker;
            _focusState = focusState;
        }

        /// <summary>
        /// Clears only the flags; the address, tracker and window stay as they were.
        /// </summary>
        public void ClearFocus()
        {
            _focusState = FocusState.None;
        }
    }
}
