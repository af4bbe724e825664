/*
 * Base for displays that hold child entries under a RectTransform and optional named custom
 * holders. It tints one of two background panels by expansion state, exposes the holders, and
 * reports the offsets of child holders as computed by the base GetChildRectOffset.
 */
using System.Collections.Generic;
using Common.CVI;
using UnityEngine;
using System.Linq;

namespace Pelberia.Common.JsonEditor
{
    public abstract class DisplayChildHolder : DisplayBase
    {
        [SerializeField] protected RectTransform _childParent;

        [SerializeField] protected List<RectTransform> _customChildHolders = new List<RectTransform>();

        [Header("Expanded Background")]
        [SerializeField] protected StylablePanel _expandedBackgroundPanel;

        private float? _childOffset;
        
        public override bool IsSimple => false;

        /// <summary>
        /// Exactly one panel carries the composite color: the expanded one while expanded, the
        /// collapsed one otherwise. Without both panels nothing changes.
        /// </summary>
        protected override void UpdateBackground()
        {
            if (_collapsedBackgroundPanel == null || _expandedBackgroundPanel == null)
                return;

            var compositeColor = GetCompositeColor();
            if (_tracker.IsExpanded)
            {
                _collapsedBackgroundPanel.PanelColor = StylableComponent.CviColor.None;
                _expandedBackgroundPanel.PanelColor = compositeColor;
            }
            else
            {
                _collapsedBackgroundPanel.PanelColor = compositeColor;
                _expandedBackgroundPanel.PanelColor = StylableComponent.CviColor.None;
            }
        }

        public RectTransform GetChildHolder()
        {
            return _childParent;
        }

        public override List<RectTransform> GetCustomChildHolders()
        {
            return _customChildHolders;
        }

        public override float GetChildOffset()
        {
            // Computed on the first call and cached for the component's lifetime, so later changes
            // to the holder's layout are not reflected.
            _childOffset ??= GetChildRectOffset(_childParent);
            return _childOffset.Value;
        }

        public override float GetChildRectOffset(string name)
        {
            // Looks up the first custom holder with that exact name; an unknown name yields 0.
            RectTransform childHolder = _customChildHolders.FirstOrDefault(r => r.name == name);
            if (childHolder == null)
                return 0f;
            
            return GetChildRectOffset(childHolder);
        }
    }
}
