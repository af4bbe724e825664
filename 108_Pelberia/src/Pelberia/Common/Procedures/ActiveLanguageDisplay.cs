/*
 * Keeps a flag image in step with the active language of the current procedure's player. On enable
 * it caches the player and subscribes to its ActiveLanguage state; on disable it drops every
 * subscription held by this component.
 */
using Synergy.StateManager;
using UnityEngine;
using UnityEngine.UI;

namespace Pelberia.Common.Procedures
{
    public class ActiveLanguageDisplay : MonoBehaviour
    {
        [SerializeField] private Image _image;
        private ProcedurePlayer _procedurePlayer;

        void OnEnable()
        {
            _procedurePlayer = SynergyStateManager.GetSingleton<ProcedureManagerState>().CurrentProcedureViewer.GetProcedurePlayer();
            // The subscription is registered under this component, which is what lets the
            // ClearAllSubscriptions call in OnDisable remove it.
            SynergyStateManager.Subscribe(this, OnActiveLanguageChanged, _procedurePlayer.State.ActiveLanguage);
        }
        
        void OnActiveLanguageChanged()
        {
            if (_procedurePlayer != null)
            {
                _image.sprite = _procedurePlayer.GetFlagForLanguage(_procedurePlayer.State.ActiveLanguage);
            }
        }

        void OnDisable()
        {
            SynergyStateManager.ClearAllSubscriptions(this);
        }
    }
}
