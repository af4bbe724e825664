/*
 * Shows one entry in the workspace list and wires its button to report the chosen workspace;
 * entries without a workspace, such as headers, get a disabled button.
 */
using System;
using Pelberia.Common.ContentSystem;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.InternalBackend;

namespace Pelberia.Common.UI.Workspace
{
    /// <summary>
    /// List entry for a single workspace in the workspace selection list.
    /// </summary>
    public class WorkspaceSelectionButton : AbstractListEntry
    {
        [SerializeField] private TextMeshProUGUI _workspace;
        [SerializeField] private Button _button;

        public void Initialize(WorkspaceSelectionController.ListItem item, Action<WorkspaceAccess> workspaceSelected)
        {
            _workspace.text = item.DisplayText;
            // Clearing first keeps a reused entry from also firing earlier callbacks.
            _button.onClick.RemoveAllListeners();
            Setup();

            if (item.Workspace != null)
            {
                // The lambda captures item, so a click reports this entry's workspace.
                _button.onClick.AddListener(() => workspaceSelected?.Invoke(item.Workspace));
                _button.interactable = true;
                return;
            }

            _button.interactable = false;
        }
    }
}
