/*
 * A no-op undo record: Do and Undo change nothing, and it only remembers the window and element
 * address of the tracker it was built from.
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.Common.JsonEditor;

namespace Pelberia.Common.Undo
{
    public class DummyRecord : ActionRecord
    {
        private List<string> _parentAddress;
        private JsonWindow _window;
        private string _localId;

        public DummyRecord(TypeInstanceTracker tracker)
        {
            // With no tracker, the record stays invalid and its address is null.
            if (tracker == null)
            {
                return;
            }
            
            _window = tracker.Window;
            // A tracker without a parent gives an address made of just its own LocalId, for
            // example ["3"].
            _parentAddress = tracker.Parent?.GetUndoIdChain() ?? new List<string>();
            _localId = tracker.LocalId;
            _valid = true;
        }

        protected override JsonWindow GetElementWindow()
        {
            return _window;
        }

        protected override List<string> GetElementAddress()
        {
            return _parentAddress?.Append(_localId).ToList();
        }

        public override void Do()
        {
            // Do nothing
        }
        public override void Undo()
        {
            // Do nothing
        }
    }
}
