/*
 * Runs the tab bar of the session browser. Setup links each tab button back to this bar. A tab
 * click calls ClickSessionBtn, which asks the browser to switch view. The GoTo methods activate a
 * tab by index and choose which tabs stay visible. ReflectStateToSessionButtons highlights the tab
 * whose mode matches the current one. The list needs at least two buttons, because index 1 is used
 * directly.
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.Common;
using UnityEngine;
using UnityEngine.UI;

public class ToggleableSessionBar : MonoBehaviour
{
    [SerializeField] private List<ToggleableSessionBtn> _toggleableBtns;

    private Pelberia.Common.SessionBrowser _sessionBrowser;

    public void Setup(Pelberia.Common.SessionBrowser sessionBrowser)
    {
        _sessionBrowser = sessionBrowser;
        SetupSessionBtns();
    }
    
    public void GoToActive()
    {
        // Activates the first tab and shows every tab, because no indexes are passed.
        _toggleableBtns.First().ActivateTab();
        ShowToggleButtons();
    }

    public void GoToPlanned()
    {
        _toggleableBtns[1].ActivateTab();
        // Activates the second tab while showing only the first two.
        ShowToggleButtons(0, 1);
    }
    
    public void GoToNew()
    {
        _toggleableBtns.First().ActivateTab();
        ShowToggleButtons(0);
    }
    
    public void GoToSaved()
    {
        _toggleableBtns[1].ActivateTab();
        ShowToggleButtons(1);
    }

    public void GoToTraining()
    {
        _toggleableBtns[0].ActivateTab();
        ShowToggleButtons(0, 1);
    }
    
    private void SetupSessionBtns()
    {
        foreach (ToggleableSessionBtn toggleableSessionBtn in _toggleableBtns)
        {
            toggleableSessionBtn.Setup(this);
        }
    }

    public void ClickSessionBtn(ToggleableSessionBtn btn, BrowserMode view)
    {
        _sessionBrowser.SetViewThroughButton(view);
    }

    public void ReflectStateToSessionButtons(BrowserMode mode)
    {
        foreach (ToggleableSessionBtn toggleableSessionBtn in _toggleableBtns)
        {
            toggleableSessionBtn.Highlight(mode);
        }
    }

    /// <summary>
    /// No indexes means all tabs are shown; otherwise only the listed ones are. Example:
    /// ShowToggleButtons(1) with three tabs leaves only the middle one active.
    /// </summary>
    private void ShowToggleButtons(params int[] buttons)
    {
        for (int i = 0; i < _toggleableBtns.Count; i++)
        {
            _toggleableBtns[i].gameObject.SetActive(
                buttons.Length == 0 || buttons.Contains(i));
        }
    }
}
