/*
 * Speech-key field for an audio entry's UID, shown without a label. After binding, it passes the
 * tracker and the UID with its prefix removed to the speech field. On each quick update it asks
 * the parent, when that is a DisplayAudioContentConfiguration, to refresh its audio path.
 */
using Pelberia.Common.JsonEditor;

namespace Pelberia.Common.Procedures
{
    public class DisplayAudioContentUID : DisplaySpeechKeyField
    {
        protected override void TriggerSetOfNewValue() => ChangeExpand(true, false);
        
        public override void Setup(JsonWindowFrame frame, TypeInstanceTracker tracker, string label, bool nullable, DisplayBase parent, bool isNewSetup)
        {
            label = "";
            base.Setup(frame, tracker, label, nullable, parent, isNewSetup);
        }

        protected override void SetTracker(TypeInstanceTracker tracker)
        {
            base.SetTracker(tracker);
            _speechField.SetTracker(_tracker, ProcedureIDSet.RemovePrefix(LastSetValue));
        }

        public override void QuickUpdate()
        {
            base.QuickUpdate();
            DisplayAudioContentConfiguration config = _parent as DisplayAudioContentConfiguration;
            if (config != null)
                config.RefreshAudioPath();
        }


    }
}
