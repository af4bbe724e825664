using System.Collections.Generic;
using System.Linq;
using BelvoTo.Synergy.Shared.WristMenu;
using UnityEngine;

namespace Pelberia.Common.Multiplayer
{
    /// <summary>
    /// The menu on the user's wrist (on desktops, the in-session tool bar): shown in a session,
    /// its pages reset to the main page whenever a room is ready.
    /// </summary>
    [RequireComponent(typeof(WristMenuFunctions))]
    public class WristMenu : MonoBehaviour
    {
        private static readonly List<WristMenu> Menus = new List<WristMenu>();

        [SerializeField] private GameObject _visuals;

        public bool IsShown => (_visuals != null ? _visuals : gameObject).activeSelf;

        private void Awake()
        {
            Menus.Add(this);
        }

        private void OnDestroy()
        {
            Menus.Remove(this);
        }

        public void Show()
        {
            (_visuals != null ? _visuals : gameObject).SetActive(true);
        }

        public void Hide()
        {
            (_visuals != null ? _visuals : gameObject).SetActive(false);
        }

        /// <summary>Every wrist menu goes back to its main page.</summary>
        public static void SetDefaultGroupActive()
        {
            foreach (var menu in Menus.Where(m => m != null))
            {
                var groups = menu.GetComponentsInChildren<WristMenuGroup>(true);
                var main = groups.FirstOrDefault(g => g.IsDefault);
                if (main != null)
                {
                    menu.GetComponent<WristMenuFunctions>().OpenGroup(main);
                }
            }
        }
    }
}
