using Pelberia.Common;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BelvoTo.ContentSystem.GenericBrowser
{
    /// <summary>
    /// The tile of one entry in a browser's list: its thumbnail, the marks of the search words in
    /// its texts, and a grey look when the user may not use it.
    /// </summary>
    public class BaseEntryUI : MonoBehaviour
    {
        [SerializeField] protected Image _thumbnail;
        [SerializeField] protected Material _greyscaleMat;

        private const string HighlightColor = "=#ffff00ff";

        /// <summary>The entry's thumbnail as shown, handed on when the entry is picked.</summary>
        protected Sprite _sprite;

        public bool HasPermission { get; private set; } = true;

        protected virtual void Start()
        {
        }

        /// <summary>Shows the thumbnail the browser loaded for the entry.</summary>
        public virtual void SetThumbnail(Sprite sprite)
        {
            _sprite = sprite;
            if (_thumbnail != null)
            {
                _thumbnail.sprite = sprite;
                _thumbnail.enabled = sprite != null;
            }
        }

        /// <summary>Marks the search words in the tile's texts; the base has none of its own.</summary>
        public virtual void HighlightSearchTerms(string[] searchWords)
        {
        }

        protected void HighlightWordsInTMP(TMP_Text text, string[] searchWords)
        {
            SearchUtility.HighlightWordsInTMP(text, searchWords, HighlightColor, null);
        }

        /// <summary>Without the permission the thumbnail turns grey.</summary>
        public void SetPermission(bool hasPermission)
        {
            HasPermission = hasPermission;
            if (_thumbnail != null)
            {
                _thumbnail.material = hasPermission ? null : _greyscaleMat;
            }
        }
    }
}
