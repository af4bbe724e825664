/*
 * Lists one backend file by its display title; a click reports that file through OnDeviceSelected,
 * and the row keeps no selection state of its own.
 */
using System;
using TMPro;
using UnityEngine;
using BelvoTo.InternalBackend;

public class IotDeviceListEntry : Pelberia.Common.ContentSystem.AbstractListEntry
{
    [SerializeField] private TMP_Text _titleText = default;

    private BackendFileInfo _backendFile;

    public event Action<BackendFileInfo> OnDeviceSelected;

    public void SetupListEntry(BackendFileInfo backendFile)
    {
        _backendFile = backendFile;

        Setup();

        _titleText.text = _backendFile.GetDisplayTitle();

        _mainButton.onClick.AddListener(ButtonClicked);
    }

    private void ButtonClicked()
    {
        OnDeviceSelected?.Invoke(_backendFile);
    }
}
