using System;
using System.Collections.Generic;
using System.Linq;
using Synergy.SynergyAppState.Avatars;
using UnityEngine;

namespace BelvoTo.InternalBackend
{
    /// <summary>
    /// The user's avatar (its parts and colours) as the backend user settings keep it: the id of
    /// the visual chosen for each part and the colour of each colour setting. Listeners hear when
    /// a part or a colour changes.
    /// </summary>
    public class AvatarSettings
    {
        public Dictionary<AvatarSetting, string> Components = new Dictionary<AvatarSetting, string>();
        public Dictionary<AvatarSetting, Color> Colors = new Dictionary<AvatarSetting, Color>();

        public event Action<AvatarSettings> OnSettingsChanged;
        public event Action<AvatarSettings> OnColorsChanged;

        /// <summary>The ids of the chosen visuals, in the order of the settings.</summary>
        public List<string> GetObjectIds()
        {
            return Components.OrderBy(c => c.Key).Select(c => c.Value).Where(id => !string.IsNullOrEmpty(id)).ToList();
        }

        public Color GetColor(AvatarSetting setting)
        {
            return Colors.TryGetValue(setting, out var color) ? color : Color.white;
        }

        public void SetColor(Color color, AvatarSetting setting)
        {
            Colors[setting] = color;
            OnColorsChanged?.Invoke(this);
        }

        /// <summary>Chooses the visual of a part; a null id clears the part only where it may be empty.</summary>
        public void ChooseComponent(string id, AvatarSetting setting, bool allowEmpty)
        {
            if (string.IsNullOrEmpty(id) && !allowEmpty)
            {
                return;
            }
            Components[setting] = id;
            OnSettingsChanged?.Invoke(this);
        }

        /// <summary>
        /// Keeps a part's choice only if the backend still offers it; otherwise the part gets the
        /// first visual offered, or none where it may be empty.
        /// </summary>
        public void ValidateAgainstBackendList(List<BackendFileInfo> visuals, AvatarSetting setting, bool allowEmpty)
        {
            var offered = (visuals ?? new List<BackendFileInfo>()).Where(v => v != null).ToList();
            Components.TryGetValue(setting, out var chosen);
            if (chosen != null && offered.Any(v => v.id == chosen) || chosen == null && allowEmpty)
            {
                return;
            }
            Components[setting] = allowEmpty ? null : offered.FirstOrDefault()?.id;
        }

        public void TriggerChangeCallback()
        {
            OnSettingsChanged?.Invoke(this);
        }

        public AvatarSettings Clone()
        {
            return new AvatarSettings
            {
                Components = new Dictionary<AvatarSetting, string>(Components),
                Colors = new Dictionary<AvatarSetting, Color>(Colors),
            };
        }
    }
}
