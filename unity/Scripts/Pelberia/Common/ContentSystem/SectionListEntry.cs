using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Pelberia.Common.ContentSystem
{
    /// <summary>
    /// A titled section of a list window (content by type, workspaces of an organisation, a
    /// report's parts): its header shows a title and an icon, and its entries are added under it.
    /// </summary>
    public class SectionListEntry : AbstractListEntry
    {
        [SerializeField] private TMP_Text _title;
        [SerializeField] private Image _icon;
        [SerializeField] private Transform _childParent;

        private Transform ChildParent => _childParent != null ? _childParent : transform;

        public void SetTitle(string title)
        {
            if (_title != null)
                _title.text = title;
        }

        public void SetIcon(Sprite icon)
        {
            if (_icon == null)
                return;
            _icon.sprite = icon;
            _icon.gameObject.SetActive(icon != null);
        }

        /// <summary>A copy of the prefab as the section's last entry.</summary>
        public T AddChild<T>(T prefab) where T : Object
        {
            var child = Instantiate(prefab, ChildParent);
            ForceRefreshLayout();
            return child;
        }

        /// <summary>Lays the section out again now, after entries were added or resized.</summary>
        public void ForceRefreshLayout()
        {
            if (ChildParent is RectTransform childRect)
                LayoutRebuilder.ForceRebuildLayoutImmediate(childRect);
            if (transform is RectTransform rect)
                LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
        }
    }
}
