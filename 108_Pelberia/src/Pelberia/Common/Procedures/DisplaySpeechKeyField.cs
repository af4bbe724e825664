/*
 * Editor line for a speech key whose spoken text is provided by a SpeechField. It collapses when
 * the key is empty and hooks the speech field into the audio player on setup. It also extends
 * highlighting and search, so matches inside the spoken text are found, not only matches in the
 * key.
 */
using Pelberia.Common.JsonEditor;
using System.Text;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// Select key of language option from a file.
    /// </summary>
    public class DisplaySpeechKeyField : DisplaySimpleLine
    {
        [SerializeField] protected SpeechField _speechField;

        protected override void SetTracker(TypeInstanceTracker tracker)
        {
            base.SetTracker(tracker);

            // A null key collapses the line; any other value expands it.
            if(_tracker.Value == null)
            {
                ChangeExpand(false, true);
                return;
            }

            ChangeExpand(true, false);
        }
        public override bool SpecialHide(TypeInstanceTracker entryTracker)
        {
            // The line is hidden only when handler selection is required and this entry is neither
            // the handler selection nor has anything selected.
            return _requireHandlerSelection && entryTracker.Window.Manager.HandlerSelection != entryTracker && !entryTracker.IsAnySelected;
        }

        protected override void SetupCallbacks()
        {
            base.SetupCallbacks();
            // The speech field's callbacks are set up before it is connected to the audio player.
            _speechField.SetupCallbacks();

            _speechField.ConnectToAudioPlayer();
        }

        public override void PreSetUnused()
        {
            base.PreSetUnused();
            _speechField.PreSetUnused();
        }

        public override void QuickUpdate()
        {
            base.QuickUpdate();
            FreshSelect(_speechField?.VoiceText);
        }

        protected override void HighlightHitsInSearchFields(string[] searchWords)
        {
            base.HighlightHitsInSearchFields(searchWords);
            if (_speechField?.VoiceText != null) DoHighlightWords(_speechField?.VoiceText, searchWords);
        }

        protected override void ClearHighlights()
        {
            base.ClearHighlights();
            if (_speechField?.VoiceText != null) ClearHighlightWords(_speechField?.VoiceText);
        }

        public override void GetSearchString(ProcedurePlayer player, TypeInstanceTracker tracker, ref StringBuilder searchBuilder)
        {
            base.GetSearchString(player, tracker, ref searchBuilder);

            if (tracker.Value == null) return;
            // The ID-set prefix is removed before the player's language text is looked up for the
            // key.
            string key = ProcedureIDSet.RemovePrefix(GetValueFromTracker(tracker));
            string languageString = SpeechField.GetTextForKey(player, key);
            if (!string.IsNullOrWhiteSpace(languageString))
            {
                // A leading space keeps the text separate from what the builder already holds;
                // blank or missing text adds nothing.
                searchBuilder.Append(" " + languageString);
            }
        }
    }
}
