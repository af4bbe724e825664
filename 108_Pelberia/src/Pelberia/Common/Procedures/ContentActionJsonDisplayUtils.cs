/*
 * Dropdown editors for procedure fields, all built on DisplayGenericDropdown. The first lists the
 * animation clip names found on a target object, which is named by the parent
 * AnimationConfigurationAction. The second lists the procedure's sounds and points an audio
 * preview player at the chosen sound's file. The third lists event groups, each followed by its
 * events, and pairs the chosen id with an enabled flag taken from a separate toggle. Each one
 * overrides RefreshOptions to gather a list and passes it to DoRefreshOptions with a display
 * function and a value function. A chosen value is written back through the tracker's
 * RecordAndPerformSetAction.
 */
using System.Collections.Generic;
using Pelberia.Common.JsonEditor;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Pelberia.Common.Procedures
{
    public class DisplayAnimationDropdown : DisplayGenericDropdown<string, string>
    {
        protected override async void RefreshOptions()
        {
            // If there is no target object or no AnimationReference, the list stays empty, and
            // DoRefreshOptions then shows only one blank option.
            Animation animation = GetAnimation();
            List<string> options = new List<string>();
            if (animation != null)
            {
                // Only states that have a clip are listed, so a state that is still being created
                // adds no entry.
                foreach (AnimationState state in animation)
                {
                    // it might not have a clip, if it was cauth in the middle of creation
                    if (state.clip != null)
                    {
                        options.Add(state.clip.name);
                    }
                }
            }

            // The clip name is both the shown text and the stored value. If two clips share a
            // name, the second is shown as "name(1)" but still stores the plain name.
            DoRefreshOptions(options, clipName => clipName, clipName => clipName);
        }

        /// <summary>
        /// Options are rebuilt on every quick update, before the base update, so the list follows
        /// changes to the target's Animation without a new setup.
        /// </summary>
        public override void QuickUpdate()
        {
            RefreshOptions();
            base.QuickUpdate();
        }

        private Animation GetAnimation()
        {
            return GetNamedTarget()?.GetComponent<AnimationReference>()?.Animation;
        }

        private GameObject GetNamedTarget()
        {
            // Only an AnimationConfigurationAction parent supplies a target name; for any other
            // parent, GetGameObject is called with null.
            object parent = _tracker.Parent.Value;
            string targetName = null;
            if (parent is AnimationConfigurationAction action)
            {
                targetName = action.Target;
            }
            return _player.ReferenceManager.GetGameObject(targetName);
        }
    }

    public class DisplayAudioFileDropdown : DisplayGenericDropdown<AudioContentConfiguration, string>
    {
        /// <summary>
        /// Preview player. Its OnRefreshFileSource event makes the display resolve the chosen
        /// sound's path again; Awake subscribes and OnDestroy unsubscribes.
        /// </summary>
        [SerializeField]
        private MicroAudioPlayer _audioPlayer;

        private void Awake()
        {
            if (_audioPlayer != null)
            {
                _audioPlayer.OnRefreshFileSource += RefreshPathToChoice;
            }
        }

        protected override void OnDestroy()
        {
            if (_audioPlayer != null)
            {
                _audioPlayer.OnRefreshFileSource -= RefreshPathToChoice;
            }

            base.OnDestroy();
        }

        protected override async void SetTracker(TypeInstanceTracker tracker)
        {
            base.SetTracker(tracker);
            // This runs after base.SetTracker, whose option refresh has already copied the tracker
            // value into _lastSetValue, which the path lookup reads.
            await RefreshPathToChoice();
        }

        /// <summary>
        /// Finds the selected sound in the live player by _lastSetValue, which is its UID without
        /// the prefix. Plain sounds resolve their FileName through GetAudioPath, and text-generated
        /// sounds resolve their unprefixed UID through GetVoicePath. If there is no matching sound
        /// or the lookup fails, the preview is set to a null path.
        /// </summary>
        async System.Threading.Tasks.Task RefreshPathToChoice(bool forceRefresh = false)
        {
            ProcedurePlayer player = _tracker.Window.Manager.GetComponent<ProcedureEditor>().CurrentLivePlayer;
            AudioContentConfiguration audio = player.GetObjectByUID<AudioContentConfiguration>(_lastSetValue, IDClass.F_File, out _);
            if (audio != null)
            {
                // [result, path]
                bool success;
                string filePath;
                if (!audio.GenerateFromText)
                {
                    (success, filePath) = player.LocalizedLoader.GetAudioPath(audio.FileName);
                }
                else
                {
                    (success, filePath) = player.LocalizedLoader.GetVoicePath(ProcedureIDSet.RemovePrefix(audio.UID));
                }
                
                if (success)
                {
                    _audioPlayer.SetAudioToPath(filePath, false);
                    return;
                }
            }
            _audioPlayer.SetAudioToPath(null, false);
        }

        /// <summary>
        /// An empty value is stored as null, so clearing the choice leaves no "" in the data.
        /// </summary>
        protected override void SetValue(string value)
        {
            _tracker.RecordAndPerformSetAction(string.IsNullOrEmpty(value) ? null : value);
        }

        protected override async void RefreshOptions()
        {
            List<AudioContentConfiguration> sounds = _tracker.Window.Manager.GetComponent<ProcedureEditor>().ManagerState.CurrentProcedureViewer.GetProcedure().Sounds;
            // The list shows file names but stores the UID without its prefix, which is the same
            // form RefreshPathToChoice looks up. The preview is refreshed after DoRefreshOptions
            // has updated _lastSetValue.
            DoRefreshOptions(sounds, sound => sound.FileName, sound => ProcedureIDSet.RemovePrefix(sound.UID));
            await RefreshPathToChoice();
        }
    }

    /// <summary>
    /// The options are EventOrEventGroup entries, while the stored value is a ToggleEventEntry that
    /// joins the chosen id with the toggle's Enabled state.
    /// </summary>
    public class DisplayEventNameDropdown : DisplayGenericDropdown<DisplayEventNameDropdown.EventOrEventGroup, ToggleEventEntry>
    {
        [SerializeField]
        protected Toggle _enableDisableToggle;

        [SerializeField]
        protected TMP_Text _searchHighlightLabel;
        protected override TMP_Text SearchHighlightLabel => _searchHighlightLabel;

        public override void Setup(JsonWindowFrame frame, TypeInstanceTracker tracker, string label, bool nullable, DisplayBase parent, bool isNewSetup)
        {
            // The label is replaced here whatever the caller passed in.
            label = "Event or event group";
            base.Setup(frame, tracker, label, nullable, parent, isNewSetup);
        }

        /// <summary>
        /// This empty override turns off the base tooltip for this display.
        /// </summary>
        protected override void SetupTooltip(TypeInstanceTracker tracker) { }

        protected override void SetTracker(TypeInstanceTracker tracker)
        {
            base.SetTracker(tracker);
            // The toggle shows the stored Enabled flag without firing its listener, so loading a
            // tracker records no set action.
            _enableDisableToggle.SetIsOnWithoutNotify(tracker.Value is ToggleEventEntry && (tracker.Value as ToggleEventEntry).Enabled);
        }

        protected override void SetupCallbacks()
        {
            base.SetupCallbacks();
            _enableDisableToggle.onValueChanged.AddListener(OnEnableDisableValueChanged);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _enableDisableToggle.onValueChanged.RemoveListener(OnEnableDisableValueChanged);
        }

        /// <summary>
        /// Replaces the base search text, which would append the value's ToString, with the IDs of
        /// the event and of the event group that match the stored id. Both lookups run.
        /// </summary>
        public override void GetSearchString(ProcedurePlayer player, TypeInstanceTracker tracker, ref System.Text.StringBuilder searchBuilder)
        {
            if (!(tracker.Value is ToggleEventEntry toggleEvent) || string.IsNullOrEmpty(toggleEvent.EventOrEventGroupId))
            {
                return;
            }
            EventConfiguration item = player.GetEventConfigurationById(toggleEvent.EventOrEventGroupId);
            if (item != null && !string.IsNullOrEmpty(item.ID))
            {
                searchBuilder.Append(" " + item.ID);
            }

            EventGroup eventGroup = player.GetEventGroupById(toggleEvent.EventOrEventGroupId);
            if (eventGroup != null && !string.IsNullOrEmpty(eventGroup.ID))
            {
                searchBuilder.Append(" " + eventGroup.ID);
            }
        }

        /// <summary>
        /// Each option's value captures the toggle state when the options are built, so the options
        /// are rebuilt first. The current selection is then stored again, and this records the new
        /// Enabled flag.
        /// </summary>
        private void OnEnableDisableValueChanged(bool value)
        {
            RefreshOptions();

            DoSelect(false);
            SetValue(GetCurrentDropdownValue());
        }

        protected override void SetValue(ToggleEventEntry value)
        {
            _tracker.RecordAndPerformSetAction(value);
        }

        /// <summary>
        /// An entry holds either a group alone, used as a group header, or an event together with
        /// its group. UID prefers the event's UID; an entry with neither gives null.
        /// </summary>
        public class EventOrEventGroup
        {
            public EventConfiguration Event    = null;
            public EventGroup         EventGroup = null;

            public string UID => Event?.UID ?? EventGroup?.UID;
            public int EventIndex = 0;

            public ToggleEventEntry ToggleEventEntry(bool enabled)
            {
                return new ToggleEventEntry
                {
                    EventOrEventGroupId = UID,
                    Enabled             = enabled
                };
            }

            public override string ToString()
            {
                if (Event == null && EventGroup == null)
                {
                    return "";
                }

                // A group header shows the group's ID. An event with index 3 and ID "Open" shows
                // as "  3: Open", indented under its group. An empty entry shows "".
                return Event == null ? EventGroup.ID ?? "" : $"  {EventIndex}: {Event.ID}";
            }
        }

        protected override async void RefreshOptions()
        {
            List<EventGroup> eventGroups = _tracker.Window.Manager.GetComponent<ProcedureEditor>().ManagerState.CurrentProcedureViewer.GetProcedure().EventGroups ??
                                           new List<EventGroup>();

            List<EventOrEventGroup> contentList = new List<EventOrEventGroup>();

            // Events are numbered one after another across all groups, starting at 1. For example,
            // if group A has two events they get 1 and 2, and the first event of the next group
            // gets 3.
            int evenCount = 1;


            // An empty entry comes first only when nothing is chosen yet; its value carries a null
            // id.
            if (string.IsNullOrEmpty((_tracker.Value as ToggleEventEntry)?.EventOrEventGroupId))
            {
                contentList.Add(new EventOrEventGroup());
            }

            foreach (EventGroup eventGroup in eventGroups)
            {
                contentList.Add(new EventOrEventGroup { EventGroup = eventGroup });

                foreach (EventConfiguration eventConfig in eventGroup.Events)
                {
                    contentList.Add(new EventOrEventGroup { EventGroup = eventGroup, Event = eventConfig, EventIndex = evenCount });
                    evenCount++;
                }
            }

            // Options are matched by id alone, so the stored choice is found whether it is enabled
            // or disabled.
            DoRefreshOptions(contentList, e => e.ToString(), e => e.ToggleEventEntry(_enableDisableToggle.isOn),
                (e1, e2) => e1.EventOrEventGroupId == e2.EventOrEventGroupId);
        }
    }
}
