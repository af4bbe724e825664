using System.Collections.Generic;
using UnityEngine;

namespace Synergy.Modules.PopupSystem
{
    /// <summary>Where a popup opens when it is not placed by its parent: in the middle of the popup canvas, or in front of the viewer.</summary>
    public enum CanvasPosition
    {
        Center,
        CenterRel,
        Forward,
    }

    public delegate void PopupCloseDelegate();

    /// <summary>Whether a dimmed full-screen background behind the popup takes the input meant for the UI under it.</summary>
    public class BlockingBackgroundSettings
    {
        public bool DisplayBlockingBackground;

        /// <summary>The background's top-right inset from the edges of its parent.</summary>
        public Vector2 OffsetMax = Vector2.zero;

        /// <summary>A sprite drawn instead of the plain dimmed background.</summary>
        public Sprite OverrideBlockingSprite;
    }

    /// <summary>
    /// What a popup shows and where: message, icon (MessageType or Sprite), buttons, colour theme, and its place
    /// under ParentTransform (anchors, OffsetY up, OffsetZ towards the viewer). A fade popup closes itself after
    /// ActiveTime seconds.
    /// </summary>
    public class PopupSettings
    {
        public string Message = "";
        public PopupManager.MessageType MessageType = PopupManager.MessageType.Info;
        public Sprite Sprite;
        public SynergyPopup.ColorTheme ColorTheme = SynergyPopup.ColorTheme.Light;
        public List<PopupButton> Buttons = new List<PopupButton>();
        public BlockingBackgroundSettings BlockingBackgroundSettings;
        public float ActiveTime = 3f;
        public Transform ParentTransform;
        public CanvasPosition? OverridePosition;
        public Vector2 AnchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 AnchorMax = new Vector2(0.5f, 0.5f);
        public float OffsetY;
        public float OffsetZ;

        public PopupSettings()
        {
        }
    }

    /// <summary>The settings of a popup that asks the user: a header above the message, and the message's alignment.</summary>
    public class RequestPopupSettings : PopupSettings
    {
        public string Header = "";
        public TextAlignment TextAlignment = TextAlignment.Center;

        /// <summary>A popup prefab to open instead of the standard request popup.</summary>
        public SynergyPopup PrefabOverride;
    }
}
