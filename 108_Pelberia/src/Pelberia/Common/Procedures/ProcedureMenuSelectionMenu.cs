/*
 * Shows the first-level choice between a new and an existing procedure and forwards each button
 * click to the ProcedureBuilderMenu given to Open. Listeners are added on enable and removed on
 * disable, so opening the menu again never stacks duplicate handlers.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Pelberia.Common.Procedures
{
    public class ProcedureMenuSelectionMenu : MonoBehaviour
    {
        [SerializeField]
        private Button _newProcedureButton;

        [SerializeField]
        private Button _openProcedureButton;

        [SerializeField] 
        private Button _closeButton = default;
        
        /// <summary>
        /// Set by Open; the click handlers call into it, so they need Open to have run first.
        /// </summary>
        private ProcedureBuilderMenu _menuParent;

        public void Open(ProcedureBuilderMenu menuParent)
        {
            _menuParent = menuParent;
            
            gameObject.SetActive(true);
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }

        private void OnEnable()
        {
            _newProcedureButton.onClick.AddListener(NewProcedureClicked);
            _openProcedureButton.onClick.AddListener(OpenProcedureClicked);
            _closeButton?.onClick.AddListener(CloseButtonClicked);
        }

        private void OpenProcedureClicked()
        {
            _menuParent.ShowOpenProcedureMenu();
        } 
        
        private void NewProcedureClicked()
        {
            _menuParent.ShowNewProcedureMenu();
        }
        
        private void OnDisable()
        {
            _newProcedureButton.onClick.RemoveListener(NewProcedureClicked);
            _openProcedureButton.onClick.RemoveListener(OpenProcedureClicked);
            _closeButton?.onClick.RemoveListener(CloseButtonClicked);
        }

        private void CloseButtonClicked()
        {
            // Closes the whole builder menu, not only this panel.
            _menuParent.Close();
        }
    }
}
