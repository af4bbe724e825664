using TMPro;
using UnityEngine;

namespace BelvoTo.UnityUtil
{
    /// <summary>A label (a tag chip) whose width follows its text, with padding on both sides.</summary>
    public class TextSizeHandler : MonoBehaviour
    {
        [SerializeField] private TMP_Text _text;
        [SerializeField] private float _horizontalPadding = 20f;

        public void SetText(string text)
        {
            if (_text == null) _text = GetComponentInChildren<TMP_Text>(true);
            if (_text == null) return;
            _text.text = text;
            if (transform is RectTransform rectTransform)
            {
                float width = _text.GetPreferredValues(text).x + 2f * _horizontalPadding;
                rectTransform.sizeDelta = new Vector2(width, rectTransform.sizeDelta.y);
            }
        }
    }
}
