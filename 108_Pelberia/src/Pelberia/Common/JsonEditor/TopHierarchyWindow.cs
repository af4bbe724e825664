/*
 * A tab window that only activates when the editor's current window setup uses the top level, and
 * that can show or hide a frame icon sprite.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Pelberia.Common.JsonEditor
{

    public class TopHierarchyWindow : JsonTabWindow
    {
        [SerializeField] private Image _frameIcon;

        public override void SetActiveIfValid()
        {
            // only valid when the current window setup uses the top level
            if (!Editor.CurrentWindowSetup.UseTopLevel)
            {
                return;
            }

            base.SetActiveIfValid();
        }
        
        public void SetIcon(Sprite iconSprite)
        {
            if (_frameIcon != null)
            {
                // A null sprite hides the icon instead of leaving the image enabled with nothing
                // assigned.
                _frameIcon.enabled = iconSprite != null;
                _frameIcon.sprite = iconSprite;
            }
        }
    }
}
