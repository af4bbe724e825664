/*
 * Shows a procedure menu panel made of a selection menu and two sub-menus, and keeps at most one
 * of the three visible. Open, Close and both Show methods first call CloseAll, then activate one
 * child or the root object. A pointer click on the close panel either closes everything or reopens
 * the selection menu.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Pelberia.Common.Procedures
{
    public class ProcedureBuilderMenu : MonoBehaviour
    {
        [SerializeField]
        private ProcedureMenuSelectionMenu _selectionMenu;

        [SerializeField]
        private NewProcedureMenuController _newProcedureMenuController;

        [SerializeField]
        private OpenProcedureMenuController _openProcedureMenuController;

        [SerializeField]
        private EventTrigger _closePanel;

        private void Awake()
        {
            EventTrigger.Entry entry = new EventTrigger.Entry { eventID = EventTriggerType.PointerClick };
            entry.callback.AddListener(CloseCurrentMenu);

            _closePanel.triggers.Add(entry);
        }

        private void OnDestroy()
        {
            // Clears every trigger on the close panel, not only the entry added in Awake.
            _closePanel.triggers.Clear();
        }

        private void CloseCurrentMenu(BaseEventData eventData)
        {
            // While a sub-menu is showing, the selection menu is inactive, so a click reopens the
            // selection menu instead of closing the root.
            if (_selectionMenu.isActiveAndEnabled)
            {
                Close();
            }
            else
            {
                Open();
            }
        }

        public void Open()
        {
            CloseAll();

            gameObject.SetActive(true);

            _selectionMenu.Open(this);
        }

        public void Close()
        {
            CloseAll();

            gameObject.SetActive(false);
        }

        public void ShowOpenProcedureMenu()
        {
            CloseAll();
            
            _openProcedureMenuController.Open(this);
        }

        public void ShowNewProcedureMenu()
        {
            CloseAll();

            _newProcedureMenuController.Open(this);
        }

        private void CloseAll()
        {
            _selectionMenu.Close();
            _openProcedureMenuController.Close();
            _newProcedureMenuController.Close();
        }
    }
}
