/*
 * Shows one of two child control sets on a shared window bar, chosen by the editor's current
 * window mode, and resizes the bar. Init must be called before anything else: it caches the
 * RectTransform and the play/stop group, subscribes RefreshMode to the editor's mode-change event
 * and applies the current mode. OnDestroy removes that subscription. SetWidth changes only the
 * horizontal size, then asks the play/stop group to reposition.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Pelberia.Common.Procedures
{
    public class ProcedureSharedWindowBar : MonoBehaviour
    {
        [SerializeField] private GameObject _mainSet;
        [SerializeField] private GameObject _editContentSet;

        private ProcedureEditor _editor;

        private RectTransform _transform;

        private ProcedurePlayStopGroup _playStopGroup;

        public RectTransform BarRect { get { return _transform; } }

        public void Init(ProcedureEditor editor, ProcedurePlayStopGroup playStopGroup)
        {
            _editor = editor;
            _transform = GetComponent<RectTransform>();
            _playStopGroup = playStopGroup;

            _editor.OnWindowModeChanged += RefreshMode;

            // Runs once here so the bar matches the mode already in effect, without waiting for a
            // change event.
            RefreshMode();
        }

        private void OnDestroy()
        {
            if (_editor != null)
                _editor.OnWindowModeChanged -= RefreshMode;
        }

        public void RefreshMode()
        {
            WindowSetupMode mode = _editor.CurrentWindowSetup.Mode;

            Debug.Log("ProcedureSharedWindowBar.RefreshMode " + mode);

            // Normal and playback modes show the main set, editing modes show the edit-content
            // set, and any other mode hides both.
            switch (mode)
            {
                case WindowSetupMode.ExpertNormal:

                case WindowSetupMode.BeginnerGuidancePlayback:
                case WindowSetupMode.ExpertGuidancePlayback:

                case WindowSetupMode.BeginnerStepPlayback:
                case WindowSetupMode.ExpertStepPlayback:
                    _mainSet.SetActive(true);
                    _editContentSet.SetActive(false);
                    break;
                case WindowSetupMode.ExpertEditContent:
                case WindowSetupMode.ExpertStepEdit:
                    _mainSet.SetActive(false);
                    _editContentSet.SetActive(true);
                    break;
                default:
                    _mainSet.SetActive(false);
                    _editContentSet.SetActive(false);
                    break;
            }
        }

        public void SetWidth(float width)
        {
            Vector2 size = _transform.sizeDelta;
            _transform.sizeDelta = new Vector2(width, size.y);
            // The group may be null, in which case only the width changes.
            _playStopGroup?.UpdatePlacement();
        }
    }
}
