/*
 * Inspector-serialized description of one configurator sub-menu. Fields under the Button, Slider
 * and Color Picker headers apply only to that kind of entry. The fields marked NonSerialized are
 * runtime state and are not saved with the asset.
 */
using System;
using System.Collections.Generic;
using Synergy.SynergyAppState.Avatars;
using UnityEngine;
using BelvoTo.InternalBackend;

namespace Common.Avatar.Scripts
{
    [Serializable]
    public class SubMenuEntry
    {
        public SubMenuEntryType Type;
        public AvatarSetting SettingType;

        [Header("Universal")]
        public string Headline;
        public Color PrefetchColor;
        public Color BackgroundColor;
        
        [Header("Button Only")]
        public bool AllowEmptySelection = true;
        public string Tag;
        public Sprite CustomSprite;
        public Color CustomSpriteColor;
        public SubMenuSortingBehavior SortingBehavior;
        
        [Header("Slider Only")]
        public Color LeftSliderColor;
        public Color RightSliderColor;
        
        [Header("Color Picker Only")]
        public float ColorPickerVMin = 0.01f;
        public float ColorPickerVMax = 1f;
        public List<Color> ColorPickerColors;

        // State fields, not to be serialized - initialized during runtime
        [NonSerialized] public List<BackendFileInfo> Visuals;
        /// <summary>
        /// These lists start empty when the object is constructed, unlike Visuals and
        /// VisualsContainer, which stay null until they are assigned.
        /// </summary>
        [NonSerialized] public List<AvatarCharacteristicsButton> SubMenuButtons = new();
        [NonSerialized] public List<AvatarCharacteristicsButton> ColorEntryButtons = new();
        [NonSerialized] public GameObject VisualsContainer;
    }
}
