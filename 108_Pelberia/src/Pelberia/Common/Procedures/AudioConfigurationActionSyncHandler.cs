using Pelberia.Common.JsonEditor;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// Validation specifically for an audio configuration action, affecting an object, e.g., an AudioSource
    /// </summary>
    public class AudioConfigurationActionSyncHandler : ConfigurationActionSyncHandler<AudioConfigurationAction>
    {
        public AudioConfigurationActionSyncHandler(ProcedureEditViewSync sync) : base(sync)
        {
        }

        public override string Validate(TypeInstanceTracker displayTracker)
        {
            AudioConfigurationAction audioAction = displayTracker.Value as AudioConfigurationAction;
            // When the value is not an audio action, the clip checks are skipped and only base
            // validation runs.
            if (audioAction != null)
            {
                ProcedurePlayer player = Sync.Editor.CurrentLivePlayer;

                // When you choose an audio from the drop down, find the clip settings.
                AudioContentConfiguration content = player.GetObjectByUID<AudioContentConfiguration>(audioAction.ClipName, IDClass.F_File, out string name);
                if (content == null) return "Could not find audio clip with name " + audioAction.ClipName;

                //This checks if the file can be loaded
                if (!content.GenerateFromText && !player.LocalizedLoader.GetAudioPath(content.FileName).Item1) return "Could not find audio file " + content.FileName;
            }

            // First run base class validation
            string error = base.Validate(displayTracker);
            return error;
        }
    }
}
