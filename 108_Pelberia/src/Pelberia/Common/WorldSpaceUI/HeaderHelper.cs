/*
 * Wraps a header TextMeshProUGUI with accessors for its text and a button handler that passes the
 * component to OnHeaderPressed listeners.
 */
using System;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;

namespace Pelberia.Common.WorldSpaceUI
{
    public class HeaderHelper :MonoBehaviour
    {
        [SerializeField]
        private int _sizeOverride = 0;
        
        [SerializeField]
        private TextMeshProUGUI _headerText;
        
        public Action<TextMeshProUGUI> OnHeaderPressed;
      
        [UsedImplicitly]
        public void BtnHeaderPressed()
        {
            OnHeaderPressed?.Invoke(_headerText);
            // Zero keeps the current size; a nonzero size is applied after the listeners run, so
            // it replaces any size they set.
            if(_sizeOverride!=0)
                _headerText.fontSize = _sizeOverride;
        }
        
        public string GetHeaderText()
        {
            return _headerText.text;
        }

        public void SetHeaderText(string headerText)
        {
            _headerText.text = headerText;
        }

    }
}
