using Synergy.SynergyAppState;
using System;
using TMPro;
using UnityEngine;
using BelvoTo.ContentSystem.GenericBrowser;
using BelvoTo.InternalBackend;

namespace Pelberia.Common
{
    /// <summary>
    /// Browser row for equipment. It adds a description line and selection marks to the base entry
    /// UI.
    /// </summary>
    public class EquipmentDataEntryUI : ContentDataEntryUI
    {
        /// <summary>
        /// The persistent background, visible on mouse hover, but with a more striking color
        /// when selected to indicate that selection has been made
        /// </summary>
        [SerializeField] private GameObject _selectedBackground;

        /// <summary>
        /// A checkmark, shown when the entry is selected
        /// </summary>
        [SerializeField] private GameObject _selectedImage;
        [SerializeField] private TMP_Text _descriptionText;

        private bool _selected;

        protected override void OnBtnClick()
        {
            Debug.Log("Select equipment button");
            // Only the file info is passed on, so the callback cannot see the selection state.
            _onClickCallback?.Invoke(_dataEntry.FileInfo);
        }

        public void AssignValues(EquipmentDataEntry data, Action<BackendFileInfo> onClickCallback, ContentProvider.ValidateContentDelegate validateCallback,
            BrowserFrameState state, bool selected)
        {
            // The base fills the common fields first, then the description and selection are set.
            AssignValues(data, onClickCallback, validateCallback, state);


            // A missing file info, metadata or description gives empty text instead of an
            // exception.
            _descriptionText.text = data?.FileInfo?.MetaData?.Description ?? "";

            _selected = selected;
            UpdateSelected();
        }

        /// <summary>
        /// Both marks follow the stored flag, so call this again after changing _selected.
        /// </summary>
        public void UpdateSelected()
        {
            _selectedBackground?.SetActive(_selected);
            _selectedImage?.SetActive(_selected);
        }
    }
}
