using System.Collections.Generic;
using Pelberia.Common.JsonEditor;
using Pelberia.Common.Undo;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// Validation and file-saving operations specifically for audio content configurations
    /// </summary>
    public class AudioContentConfigurationSyncHandler : TypeSyncHandler<AudioContentConfiguration>
    {
        public AudioContentConfigurationSyncHandler(ProcedureEditViewSync sync) : base(sync) { }

        public override ActionRecord UpgradeSetAction(ActionRecord oldRecord, List<string> handledNames,
            object handledObject, object newValue, List<string> childNames)
        {
            AudioContentConfiguration acc = handledObject as AudioContentConfiguration;

            // Only pick up file name changes
            if (oldRecord.GetType() == typeof(SetActionRecord) && acc != null &&
                childNames.Count == 1 && childNames[0] == "FileName")
            {
                // Skip text-to-speech, which doesn't actually change any files
                if (!acc.GenerateFromText)
                {
                    // Check uniqueness and add filename extension if necessary
                    string newName = Sync.Editor.CurrentLivePlayer.LocalizedLoader.GetUnusedObjectName(
                        (string)newValue, "Audio", LocalizedBundle.ContentGroupId.Audio);

                    // Rename the file appropriately, if there's a corresponding file.
                    List<string> renameHandled = new List<string>(handledNames);
                    // Both the handled names and the child names are passed on, so the rename
                    // record covers the FileName edit as well.
                    renameHandled.AddRange(childNames);
                    return new RenameFileActionRecord(Sync.Editor.UndoStack, renameHandled,
                        acc.FileName, newName, null, LocalizedBundle.ContentGroupId.Audio,
                        Sync.Editor.GetMainWindow());
                }
                // Otherwise do nothing
            }
            // Null means the set action is left as it was.
            return null;
        }

        public override string Validate(TypeInstanceTracker displayTracker)
        {
            AudioContentConfiguration acc = displayTracker.Value as AudioContentConfiguration;
            // The missing-file check runs before base validation, so it takes priority over base
            // errors.
            if (acc != null && !acc.GenerateFromText && !Sync.Editor.CurrentLivePlayer.LocalizedLoader.GetAudioPath(acc.FileName).Item1)
                return "Could not find audio file " + acc.FileName;

            // First run base class validation
            string error = base.Validate(displayTracker);
            return error;
        }
    }
}
