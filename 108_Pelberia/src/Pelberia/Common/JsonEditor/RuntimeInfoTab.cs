/*
 * Pairs a tab button with the content it shows. RefreshTabState shows or hides the content and the
 * active-tab background together, and the Button is exposed to callers.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Pelberia.Common.JsonEditor
{
    public class RuntimeInfoTab : MonoBehaviour
    {
        [SerializeField] private Button _tabButton = null;
        [SerializeField] private GameObject _contentGameObject = null;
        [SerializeField] private GameObject _activeBackground = null;
        
        public Button Button => _tabButton;

        public void RefreshTabState(bool active)
        {
            _contentGameObject.SetActive(active);
            _activeBackground.SetActive(active);
        }
    }
}
