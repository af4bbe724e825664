/*
 * Undoable edit that switches one visual guidance entry between an old and a new text. The entry
 * is found by locale and guidance id in the current procedure's language data. The constructor
 * captures the window, the locale, the language code, and the tracker's parent address plus local
 * id. Do and Undo both pass through SetGuidance, with the new or the old text. Each change raises
 * the static OnPostChangeGuidancePerformed event and then asks the undo stack to refresh the
 * display for that element.
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.Common.JsonEditor;
using Pelberia.Common.Undo;

namespace Pelberia.Common.Procedures
{
    public class ChangeGuidanceRecord : ActionRecord
    {
        /// <summary>
        /// Receives the element address, the locale, the language code read from the language data,
        /// the guidance id and the text just applied: the new text on Do and the old text on Undo.
        /// </summary>
        public delegate void ChangeGuidancePerformedHandler(List<string> parentAddress, string localId, string locale, string languageCode, string guidanceId, string newVisualGuidance);

        public static event ChangeGuidancePerformedHandler OnPostChangeGuidancePerformed;

        private List<string> _parentAddress;
        private JsonWindow _window;
        private string _locale;
        private string _localId;
        private string _guidanceId;
        private string _languageCode;
        private string _oldVisualGuidance;
        private string _newVisualGuidance;

        // - constructor

        public ChangeGuidanceRecord(TypeInstanceTracker tracker, string locale, string id, string oldVisualGuidance, string newVisualGuidance)
        {
            // Without a parent there is no address for the element, so the constructor stops
            // before _valid is set to true.
            if (tracker.Parent == null)
            {
                UnityEngine.Debug.LogError("No parent to perform this action on");
                return;
            }

            UnityEngine.Debug.Log("Build ChangeGuidanceRecord " + locale + " localId " + tracker.LocalId + " id " + id + " old " + oldVisualGuidance + " new " + newVisualGuidance);
            _locale = locale;
            _guidanceId = id;
            _oldVisualGuidance = oldVisualGuidance;
            _newVisualGuidance = newVisualGuidance;

            // we have to save off hierarchy level stuff because we're going to update the old text box we had open with 
            // the new procedure after we exit
            _window = tracker.Window;
            var manager = _window.Manager.GetComponent<ProcedureEditor>();
            var procedure = manager.ManagerState.CurrentProcedureViewer.State;
            var languageData = procedure.GetLanguageDataFromLocale(locale);
            // An unknown locale also stops construction before _valid is set; _window is already
            // stored by now, but the address fields stay null.
            if (languageData == null)
            {
                return;
            }
            _languageCode = languageData.Locale;

            // now get the parent and child id for our callback
            _parentAddress = tracker.Parent.GetUndoIdChain();
            _localId = tracker.LocalId;
            SetSelection(tracker);

            _valid = true;
        }

        public override void Do()
        {
            SetGuidance(_newVisualGuidance);
        }


        public override void Undo()
        {
            SetGuidance(_oldVisualGuidance);
        }

        protected override JsonWindow GetElementWindow()
        {
            return _window;
        }

        protected override List<string> GetElementAddress()
        {
            // Copies the parent chain before appending, so the stored list is never changed; e.g.
            // parent ["steps", "3"] and local id "text" give ["steps", "3", "text"].
            return new List<string>(_parentAddress).Append(_localId).ToList();
        }
        
        /// <summary>
        /// The procedure and its language data are looked up again from the saved locale on every
        /// call rather than kept from construction, so the change goes to whatever procedure the
        /// viewer currently holds.
        /// </summary>
        private void SetGuidance(string visualGuidance)
        {
            // reset value
            var manager = _window.Manager.GetComponent<ProcedureEditor>();
            var procedure = manager.ManagerState.CurrentProcedureViewer.State;
            var languageData = procedure.GetLanguageDataFromLocale(_locale);
            languageData.ChangeVisualGuidance(_guidanceId, visualGuidance);
            OnPostChangeGuidancePerformed?.Invoke(_parentAddress, _localId, _locale, _languageCode, _guidanceId, visualGuidance);

            // now refresh the display
            _undoStack.RefreshDisplay(_parentAddress, _localId);
        }
    }
}
