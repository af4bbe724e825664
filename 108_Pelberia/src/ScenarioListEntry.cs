/*
 * Fills one list row for a backend file and passes its button clicks on as events that carry that
 * file. SetupListEntry stores the file, runs the base Setup and shows the display title. It can
 * lock both buttons, then wires the click listeners and calls RefreshUi.
 */
using System;
using Pelberia.Common.ContentSystem;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.InternalBackend;

public class ScenarioListEntry : AbstractListEntry
{
    public event Action<BackendFileInfo> OnOpenScenarioEvent;
    public event Action<BackendFileInfo> OnDeleteScenarioEvent;
    [SerializeField] private Button _deleteButton;
    [SerializeField] private TMP_Text _titleText;
    private BackendFileInfo _backendFile;

    public void SetupListEntry(BackendFileInfo backendFile, bool forceDeactivated = false)
    {
        _backendFile = backendFile;
        Setup();
        _titleText.text = _backendFile.GetDisplayTitle();

        if (forceDeactivated)
        {
            _mainButton.interactable = false;
            _deleteButton.interactable = false;
        }

        // AddListener adds on every call, so setting up the same row twice makes one click raise
        // each event twice.
        _mainButton.onClick.AddListener(OpenScenario);
        _deleteButton.onClick.AddListener(DeleteScenario);
        RefreshUi();
    }

    private void OpenScenario()
    {
        // Does nothing when no handler is subscribed.
        OnOpenScenarioEvent?.Invoke(_backendFile);
    }

    private void DeleteScenario()
    {
        OnDeleteScenarioEvent?.Invoke(_backendFile);
    }
}
