/*
 * Shows one IoT data point as a checkable list row. A click flips its selection, shows or hides
 * the checkmark, and reports the new state through OnDataPointToggled.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.InternalBackend;

public class IotDataPointListEntry : Pelberia.Common.ContentSystem.AbstractListEntry
{
    [SerializeField] private Image _checkmarkImage = default;
    [SerializeField] private TMP_Text _titleText = default;

    private IotDataPoint _dataPoint;

    public event Action<IotDataPoint, bool> OnDataPointToggled;
    public event Func<IotDataPoint, bool> IsAllowedToSelectDataPoint;

    public void SetupListEntry(IotDataPoint dataPoint)
    {
        _dataPoint = dataPoint;
        // Every setup starts unselected.
        _selected = false;

        Setup();

        _titleText.text = dataPoint.GetDisplayName();

        _mainButton.onClick.AddListener(() => DataPointButtonPressed(!_selected));

        UpdateSelectedState();
    }

    private void DataPointButtonPressed(bool select)
    {
        // Only selecting can be vetoed, and deselecting always goes through; if several handlers
        // sit on the Func event, only the last one's answer counts.
        if (select && IsAllowedToSelectDataPoint != null && !IsAllowedToSelectDataPoint(_dataPoint))
            return;

        _selected = select;

        UpdateSelectedState();

        OnDataPointToggled?.Invoke(_dataPoint, _selected);
    }

    private void UpdateSelectedState()
    {
        RefreshUi();
    }

    protected override void RefreshUi()
    {
        base.RefreshUi();

        _checkmarkImage.gameObject.SetActive(_selected);
    }
}
