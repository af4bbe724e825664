/*
 * Undoable bulk import of voice guidance text. Do writes each imported entry into the language
 * data for its locale and saves the text it replaces. Undo writes the saved texts back. Entries
 * whose locale has no language data are skipped in both directions. After either pass, the live
 * player's panel and the window manager are refreshed once.
 */
using System.Collections.Generic;
using Pelberia.Common.JsonEditor;
using Pelberia.Common.Undo;
using Pelberia.Common.VoiceGuidance;

namespace Pelberia.Common.Procedures
{
    public class ImportVoiceRecord : ActionRecord
    {
        private readonly ProcedureEditor _editor;
        private readonly List<VoiceGuidanceImportExport.VoiceEntry> _newVoices;
        private List<VoiceGuidanceImportExport.VoiceEntry> _previousVoices = new List<VoiceGuidanceImportExport.VoiceEntry>();

        public ImportVoiceRecord(List<VoiceGuidanceImportExport.VoiceEntry> changes, ProcedureEditor editor)
        {
            _editor = editor;
            // Copying the list keeps later changes to the caller's list out of this record.
            _newVoices = new List<VoiceGuidanceImportExport.VoiceEntry>(changes);
            _valid = true;
        }
        
        public override void Do()
        {
            // Rebuilt on every Do, so a redo captures the text as it is at that moment and Undo
            // restores only the entries that were actually changed.
            _previousVoices = new List<VoiceGuidanceImportExport.VoiceEntry>();
            foreach (var entry in _newVoices)
            {
                var proc = _editor.ManagerState.CurrentProcedureViewer.State;
                var languageData = proc.GetLanguageDataFromLocale(entry.Locale);
                if (languageData != null)
                {
                    // Voice ids carry a prefix that is stripped before the language data is read
                    // or written, both here and in Undo.
                    _previousVoices.Add(new VoiceGuidanceImportExport.VoiceEntry()
                    {
                        VoiceId = entry.VoiceId,
                        Locale = entry.Locale,
                        Text = languageData.GetXMLTextForKey(ProcedureIDSet.RemovePrefix(entry.VoiceId))
                    });
                    languageData.ChangeVisualGuidance(ProcedureIDSet.RemovePrefix(entry.VoiceId), entry.Text);
                }
            }
            _editor.CurrentLivePlayer.State.CallbackHandler.RefreshPanel();
            _editor.WindowManager.ForceRefresh(); 
        }

        public override void Undo()
        {
            foreach (var entry in _previousVoices)
            {
                var proc = _editor.ManagerState.CurrentProcedureViewer.State;
                var languageData = proc.GetLanguageDataFromLocale(entry.Locale);
                if (languageData != null)
                {
                    languageData.ChangeXMLGuidance(ProcedureIDSet.RemovePrefix(entry.VoiceId), entry.Text, true);
                }
            }
            _editor.CurrentLivePlayer.State.CallbackHandler.RefreshPanel();
            _editor.WindowManager.ForceRefresh(); 
        }

        protected override JsonWindow GetElementWindow()
        {
            return asl;
        }

        protected override List<string> GetElementAddress()
        {
            // An empty address, since the import spans many entries rather than one element.
            return new List<string>();
        }
    }
}
