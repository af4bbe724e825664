/*
 * Wraps a TMP_Dropdown of procedure steps and highlights the matching item in the open list. A
 * value change, or SetValue while the list is expanded, gathers the items from the active scroll
 * rect, unselects them all, then selects the one at the new option index.
 */
using System.Collections.Generic;
using System.Linq;
using Common.CVI;
using Pelberia.Common.Procedures;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class ProcedureStepDropdownList : MonoBehaviour
{
    [SerializeField] private Transform    _contentParent;
    [SerializeField] private TMP_Dropdown _dropdown;
    private List<ProcedureStepDropdownItem> _items = new();

    private int           _currentIndex;
    public  TMP_Dropdown  Dropdown => _dropdown;

    private void Awake()
    {
        _dropdown.onValueChanged.AddListener(UpdateVisualIndex);
    }

    private void OnDestroy()
    {
        _dropdown.onValueChanged.RemoveListener(UpdateVisualIndex);
    }

    public bool IsExpanded()
    {
        return _dropdown.IsExpanded;
    }

    public void ClearOptions()
    {
        _dropdown.ClearOptions();
    }

    public void AddOptions(List<string> stepOptions)
    {
        _dropdown.AddOptions(stepOptions);
    }

    public void SetValue(int currentStepIndex)
    {
        _currentIndex = currentStepIndex;
        // Subtracts one from the step index, so step 3 selects option 2. SetValueNoRebuild takes
        // the option index as it is.
        _dropdown.SetValueWithoutNotify(_currentIndex - 1);

        // The item list only exists while the dropdown is open, so the highlight is skipped when
        // it is closed.
        if (IsExpanded())
        {
            UpdateVisualIndex(_currentIndex - 1);
        }
    }

    private void UpdateVisualIndex(int index)
    {
        GetAllIndexes();
        UpdateIndex(index);
    }

    public void SetValueNoRebuild(int index)
    {
        _currentIndex = index;
        // Sets the value without touching any item highlight.
        _dropdown.SetValueWithoutNotify(_currentIndex );
    }

    

    private void GetAllIndexes()
    {
        // Starts from the first scroll rect and ends on the last one whose GameObject is itself
        // active.
        var scrollRects = transform.GetComponentsInChildren<SynergyScrollRect>().ToList();
        //Determines and stores the current activer menu.
        SynergyScrollRect currentScroll = scrollRects.First();
        foreach (var rect in scrollRects)
        {
            if (rect.gameObject.activeSelf)
            {
                currentScroll = rect;
            }
        }
        _items.Clear();
        foreach (Transform t in currentScroll.content)
        {
            if (t.GetComponent<ProcedureStepDropdownItem>() != null)
            {
                ProcedureStepDropdownItem step = t.GetComponent<ProcedureStepDropdownItem>();
                step.SetSelected(false);
                _items.Add(step);
            }
        }
    }

    private void UpdateIndex(int indexValue)
    {
        // indexValue must be less than the number of collected items.
        ProcedureStepDropdownItem step = _items[indexValue];
        if (step == null)
            return;
        step.SetSelected(true);
    }
}
