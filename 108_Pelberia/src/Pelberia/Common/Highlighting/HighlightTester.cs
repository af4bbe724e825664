/*
 * Manual test driver for a Highlighter added to the chosen object at Start. Holding number keys 1
 * to 4 turns on the regular, socket, outline and hover modes with the shared settings, and
 * releasing each key turns its mode off again. Each key pair is checked on its own, so several
 * modes can be held at once.
 */
using UnityEngine;

namespace Pelberia.Common.Highlighting
{
    public class HighlightTester : MonoBehaviour
    {
        [SerializeField]
        private HighlightSettings _highlightSettings = default;
        [SerializeField]
        private Transform _socketTransform = default;
        [SerializeField]
        private GameObject _objectToHighlight = default;

        private Highlighter _highlighter;
        
        private void Start()
        {
            // Created in Start, so the key handling in Update always finds the component already
            // attached.
            _highlighter = _objectToHighlight.AddComponent<Highlighter>();
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                _highlighter.EnableRegular(_highlightSettings);
            }

            if (Input.GetKeyUp(KeyCode.Alpha1))
            {
                _highlighter.DisableRegular();
            }

            if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                _highlighter.EnableSocket(_highlightSettings, _socketTransform);
            }

            if (Input.GetKeyUp(KeyCode.Alpha2))
            {
                _highlighter.DisableSocket();
            }

            if (Input.GetKeyDown(KeyCode.Alpha3))
            {
                // Outline also takes the socket transform, like the socket mode.
                _highlighter.EnableOutline(_highlightSettings,_socketTransform);
            }

            if (Input.GetKeyUp(KeyCode.Alpha3))
            {
                _highlighter.DisableOutline();
            }

            if (Input.GetKeyDown(KeyCode.Alpha4))
            {
                _highlighter.EnableHover(_highlightSettings);
            }

            if (Input.GetKeyUp(KeyCode.Alpha4))
            {
                _highlighter.DisableHover();
            }
        }
    }
}
