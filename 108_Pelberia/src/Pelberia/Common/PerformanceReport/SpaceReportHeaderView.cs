/*
 * Shows a list header with a title, using Untitled for a null or empty title, and hides the icon
 * holder when no sprite is given.
 */
using Pelberia.Common.ContentSystem;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Pelberia.Common.PerformanceReport
{
    public class SpaceReportHeaderView : AbstractListEntry
    {
        [SerializeField] private Image _icon;
        [SerializeField] private GameObject _iconHolder;
        [SerializeField] private TMP_Text _titleText;

        public void Setup(string title, Sprite icon = null)
        {
            _icon.sprite = icon;
            _titleText.text = !string.IsNullOrEmpty(title) ? title : "Untitled";

            _iconHolder.gameObject.SetActive(icon != null);
        }
    }
}
