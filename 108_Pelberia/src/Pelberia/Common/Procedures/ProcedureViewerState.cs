/*
 * Holds the published state of one open procedure viewer: the viewer, its short file name, its
 * backend file reference, its editor file location, and flags for loading from disk and ghosting.
 * The constructor fills the fields from the viewer and then calls Publish once. Language data is
 * resolved on demand by matching a locale against both the procedure's language settings and the
 * loader's language bundles.
 */
using Synergy.StateManager;
using BelvoTo.InternalBackend;
using UnityEngine;
using System.IO;
using Debug = UnityEngine.Debug;
using System.Linq;

namespace Pelberia.Common.Procedures
{

    public class ProcedureViewerState : StateHolder<ProcedureViewerState>
    {
        public StateField<ProcedureViewer> ProcedureViewer = new StateField<ProcedureViewer>();
        public StateField<string> ProcedureShortName = new StateField<string>("");
        public StateField<string> EditorProcedureFolder = new StateField<string>("");
        public StateField<string> EditorProcedureFilePath = new StateField<string>(null); // file name is {ProcedureShortName}.sxrp
        /// <summary>
        /// Null when the viewer's GetProcedure returns null.
        /// </summary>
        public string ProcedureID { get => ProcedureViewer.Value.GetProcedure()?.ID; }

        public StateField<BackendFileInfo> BackendReference = new StateField<BackendFileInfo>();
        /// <summary>
        /// Uses the player's active language; for example the active locale "de" selects the bundle
        /// named "de".
        /// </summary>
        public ProcedureLanguageData CurrentLanguageData
        {
            get
            {
                string locale = ProcedureViewer.Value.GetProcedurePlayer().State.ActiveLanguage.Value;
                return GetLanguageDataFromLocale(locale);
            }
        }

        /// <summary>
        /// Returns null when no bundle name matches the locale; otherwise the bundle's data gets
        /// the matching language setting, which is null if the procedure lists no such locale, and
        /// then tries to get its default voice.
        /// </summary>
        public ProcedureLanguageData GetLanguageDataFromLocale(string locale)
        {
            var localizedLoader = ProcedureViewer.Value.GetProcedurePlayer().LocalizedLoader;
            var languageSetting = ProcedureViewer.Value.GetProcedurePlayer().State.Procedure.Value.Languages.FirstOrDefault(ls => ls.Locale == locale);
            var data = localizedLoader.AllLanguageBundles.FirstOrDefault(bundle => bundle.Name == locale)?.LanguageData;
            if (data != null)
            {
                data.LanguageSetting = languageSetting;
                data.TryToGetDefaultVoice();
            }
            return data;
        }

        /// <summary>
        /// True only when the path is non-empty, ends with the short name plus ".sxrp" and exists
        /// on disk; for example short name "pump" needs a path ending in "pump.sxrp".
        /// </summary>
        public bool IsLocated => !string.IsNullOrEmpty(EditorProcedureFilePath.Value) && EditorProcedureFilePath.Value.EndsWith(ProcedureShortName.Value + ".sxrp") && File.Exists(EditorProcedureFilePath.Value);
        public bool IsOnBackend => BackendReference.Value != null;

        public StateField<bool> IsLoadedFromDisk = new StateField<bool>(false);
        public StateField<bool> Ghosted = new StateField<bool>(false);

        public ProcedureViewerState(ProcedureViewer viewer)
        {
            ProcedureViewer.Set(viewer, false);
            // The short name is the viewer's file name without its extension, so "pump.sxrp"
            // becomes "pump".
            ProcedureShortName.Set(Path.GetFileNameWithoutExtension(viewer.GetFileName()), false);
            BackendReference.Set(viewer.FileInfo, false);
            Debug.Log($"[{nameof(ProcedureViewerState)}] Viewer of Procedure {ProcedureShortName.Value} ID {ProcedureID}");
            Publish();
        }
    }
}
