using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Toggle buttons of which one is checked at a time: checking one unchecks the others. With FirstToggle, the
/// first button to register is checked.
/// </summary>
public class ToggleButtonGroup : MonoBehaviour
{
    public List<ToggleButton> _toggles = new List<ToggleButton>();

    public bool FirstToggle;

    public void RegisterToggle(ToggleButton toggle)
    {
        if (_toggles.Contains(toggle)) return;
        _toggles.Add(toggle);
        toggle.CheckedChanged.AddListener(OnCheckedChanged);
        if (FirstToggle)
        {
            FirstToggle = false;
            toggle.Checked = true;
        }
    }

    private void OnCheckedChanged(ToggleButton changed)
    {
        if (!changed.Checked) return;
        foreach (ToggleButton toggle in _toggles)
        {
            if (toggle != changed && toggle != null) toggle.Checked = false;
        }
    }
}
