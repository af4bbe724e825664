/*
 * Renames a guidance id across every language bundle of the procedure open in the editor,
 * alongside the base set on the tracker. The constructor saves each bundle's key info for the old
 * id so that Undo can restore the per-language values. It also picks a temp path for file renames.
 * Do renames old to new and then applies the base set. Undo renames back, passing the saved key
 * info, and then undoes the base.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Pelberia.Common.JsonEditor;
using Synergy.StateManager;
using BelvoTo.UnityUtil;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// This action record is dependent on the data populated from a procedure that is open in an editor
    /// It will not have an effect without that procedure open
    /// </summary>
    public class RenameGuidanceActionRecord : SetActionRecord
    {
        private string _oldId;
        private string _newId;
        private ProcedurePlayer _player;
        private string _tempFile;

        /// <summary>
        /// Holds one entry per bundle, matched back by BundleName during Undo.
        /// </summary>
        private List<ProcedureLanguageData.KeyInfo> _rememberedValues = new List<ProcedureLanguageData.KeyInfo>();

        public RenameGuidanceActionRecord(TypeInstanceTracker tracker, string oldId, string newId) : base(tracker, newId)
        {
            ProcedureManagerState procMan = SynergyStateManager.GetSingleton<ProcedureManagerState>(false);
            // The player is captured once here, and Do and Undo both work against this stored
            // player.
            _player = procMan.CurrentProcedureViewer.GetProcedurePlayer();
            _oldId = oldId;
            _newId = newId;
            
            LocalizedLoader loader = _player.LocalizedLoader;
            string editorFolder = _player.Viewer.State.EditorProcedureFolder.Value;
            foreach (LocalizedBundle localizedBundle in loader.AllLanguageBundles)
            {
                ProcedureLanguageData langData = ProcedureLanguageData.GetLanguageState(editorFolder, localizedBundle.Name);
                ProcedureLanguageData.KeyInfo newInfo = langData.GetKeyInfo(localizedBundle.Name, _oldId);
                _rememberedValues.Add(newInfo);
            }

            _tempFile = ProcedureContentUtility.GetEmptyTempPath();
            _valid = true;
        }

        public override void Do()
        {
            RenameGuidanceId(_oldId, _newId);
            base.Do();
        }

        public override void Undo()
        {
            RenameGuidanceId(_newId, _oldId, _rememberedValues);
            base.Undo();
        }

        private void RenameGuidanceId(string oldId, string newId, List<ProcedureLanguageData.KeyInfo> newValues = null)
        {
            LocalizedLoader loader = _player.LocalizedLoader;
            string editorFolder = _player.Viewer.State.EditorProcedureFolder.Value;
            foreach (LocalizedBundle localizedBundle in loader.AllLanguageBundles)
            {
                ProcedureLanguageData langData = ProcedureLanguageData.GetLanguageState(editorFolder, localizedBundle.Name);
                ProcedureLanguageData.KeyInfo newInfo = 
                    newValues == null ? null : newValues.FirstOrDefault(ki => ki.BundleName == localizedBundle.Name);
                langData.RenameKeyAndMaybeChangeValue(oldId, newId, newInfo);
                
                // The voice file is renamed as well, staged through the shared temp path with the
                // bundle name appended so that each bundle uses its own path.
                localizedBundle.RenameFile(oldId, newId, "Voice", _tempFile + localizedBundle.Name, LocalizedBundle.ContentGroupId.Voice);

                // Refreshes the bundle after the rename so that lookups see the new key.
                localizedBundle.RefreshNormalDictionary();
            }
        }
    }
}
