/*
 * Copies one TextMeshProUGUI's text into another every frame, so the target follows the source
 * without any events.
 */
using TMPro;
using UnityEngine;

namespace Pelberia.Common.WorldSpaceUI
{
    public class MirrorTextValue :MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _textToReadFrom;
        [SerializeField]
        private TextMeshProUGUI _textToWriteTo;
        
        private void Update()
        {
            _textToWriteTo.text = _textToReadFrom.text;
        }
    }
}
