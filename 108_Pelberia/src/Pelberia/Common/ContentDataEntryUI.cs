/*
 * Browser card for one content file. It shows the title, size, date and a label that depends on
 * the sort mode, highlights matching search words in the title and tags, and on click validates
 * the entry before passing its BackendFileInfo to a callback. AssignValues fills all of this;
 * until it is called, CheckValid reports that there is no content.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using TMPro;
using BelvoTo.ContentSystem;
using BelvoTo.ContentSystem.GenericBrowser;
using BelvoTo.ContentSystem.DataManagement.Memory;
using System.Collections.Generic;
using Common.CVI;
using BelvoTo.ContentSystem.Tags;
using BelvoTo.Synergy.Shared;
using BelvoTo.Synergy.Shared.UI;
using BelvoTo.UnityUtil;
using BelvoTo.InternalBackend;
using Pelberia.Common.GenericBrowser;
using Pelberia.Common.PerformanceReport;
using Synergy.SynergyAppState;
using SynergyXR.ContentProcessingModule;
using SynergyXR.ContentProcessingModule.Analyzer;
using SynergyXR.ContentProcessingModule.Validation;

namespace Pelberia.Common
{
    public class ContentDataEntryUI : BaseEntryUI
    {
        [SerializeField] private Button _launchBtn;
        [SerializeField] private TMP_Text _title;
        [SerializeField] private TMP_Text _contentSize;
        [SerializeField] private TMP_Text _dateModified;
        [SerializeField] private TextSizeHandler _tagPrefab;
        [SerializeField] private RectTransform _tagHolder;
        [SerializeField] private TMP_Text _sortTextTitle;
        [SerializeField] private TMP_Text _sortTextValue;
        [SerializeField] private SynergyTooltipTrigger _errorIndicatorTooltip;
        [SerializeField] private Image _errorIndicatorIcon;

        /// <summary>
        /// Set by AssignValues. Null before that, which CheckValid treats as invalid.
        /// </summary>
        protected ContentDataEntry _dataEntry;
        protected Action<BackendFileInfo> _onClickCallback;
        /// <summary>
        /// Optional. When null, every assigned entry counts as valid.
        /// </summary>
        private ContentProvider.ValidateContentDelegate _validateCallback;
        /// <summary>
        /// Found in Start among children, including inactive ones. It may be null, and then
        /// validation errors are not shown.
        /// </summary>
        private ContentButtonOverlay _overlay;

        protected override void Start()
        {
            base.Start();
            
            _launchBtn.onClick.AddListener(OnBtnClick);

            _overlay = GetComponentInChildren<ContentButtonOverlay>(true);
        }

        /// <summary>
        /// Size and date are filled before UpdateSortMode because that method copies their text.
        /// Tags are not shown here; only HighlightSearchTerms fills the tag holder.
        /// </summary>
        public void AssignValues(ContentDataEntry data, Action<BackendFileInfo> onClickCallback, ContentProvider.ValidateContentDelegate validateCallback, BrowserFrameState state)
        {
            _dataEntry = data;
            _onClickCallback = onClickCallback;
            _validateCallback = validateCallback;
            _title.text = data.FileInfo.GetDisplayTitle();
            if (_contentSize != null)
            {
                // Example: a MemoryUsage value that converts to 12.345 shows as "12.3 MB". Empty
                // when there is no metadata.
                _contentSize.text = data.FileInfo.MetaData != null ? MemoryUtil.ConvertBytesToMegabytes(data.FileInfo.MetaData.MemoryUsage).ToString("F1") + " MB" : string.Empty;
            }

            if (_dateModified != null)
            {
                _dateModified.text = data.FileInfo.lastModifiedFormatted;
            }

            UpdateSortMode(state);
        }

        private void UpdateContentReportIcon(BackendFileInfo fileInfo)
        {
            ValidationConstants loadedValidationConstants = ContentReportUtil.GetLoadedValidationConstants();
            ContentReport contentReport = fileInfo?.GetContentReport(loadedValidationConstants);

            IssueSeverity highestSeverity = contentReport?.Entries.Max(entry => entry.AggregatedSeverity) ?? IssueSeverity.Info;

            // Validate required fields are not null and update the tooltip and icon accordingly
            if (_errorIndicatorTooltip == null || _errorIndicatorIcon == null)
            {
                return;
            }

            switch (highestSeverity)
            {
                case IssueSeverity.Info:
                    _errorIndicatorTooltip.SetTooltip(null);
                    _errorIndicatorIcon.enabled = false;
                    break;

                case IssueSeverity.Warning:
                    _errorIndicatorTooltip.SetTooltip("Exceeds performance recommendations");
                    _errorIndicatorIcon.enabled = true;
                    _errorIndicatorIcon.color = StylesheetManager.GetStylesheet().WarningColor;
                    break;

                case IssueSeverity.Critical:
                    _errorIndicatorTooltip.SetTooltip("Severely exceeds performance recommendations");
                    _errorIndicatorIcon.enabled = true;
                    _errorIndicatorIcon.color = StylesheetManager.GetStylesheet().ErrorColor;
                    break;
                
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Only Date and Size show a label. Any other mode hides both texts and leaves their old
        /// values in place.
        /// </summary>
        private void UpdateSortMode(BrowserFrameState state)
        {
            if (_sortTextTitle == null || _sortTextValue == null)
            {
                return;
            }
            
            // The mode is read when values are assigned, so a later sort change shows only after
            // the next AssignValues.
            ThumbnailSortMode sortMode = state.SortMode.Value;
            bool activeSort = false;

            switch (sortMode)
            {
                case ThumbnailSortMode.Date:
                    // _dateModified and _contentSize are optional, as in AssignValues. A missing
                    // field shows an empty value.
                    _sortTextValue.text = _dateModified != null ? _dateModified.text : string.Empty;
                    _sortTextTitle.text = "Modified";
                    activeSort = true;
                    break;
                case ThumbnailSortMode.Size:
                    _sortTextValue.text = _contentSize != null ? _contentSize.text : string.Empty;
                    _sortTextTitle.text = "Size";
                    activeSort = true;
                    break;
            }

            _sortTextValue.gameObject.SetActive(activeSort);
            _sortTextTitle.gameObject.SetActive(activeSort);
        }

        /// <summary>
        /// Highlights the title with the base helper, then shows only the tags that contain a
        /// search word. Example: words ["pum"] with tags ["Pump","Valve"] shows only "Pump".
        /// </summary>
        public override void HighlightSearchTerms(string[] searchWords)
        {
            base.HighlightSearchTerms(searchWords);

            HighlightWordsInTMP(_title, searchWords);

            if (_tagHolder != null)
            {
                List<string> highlightedTags = new List<string>();
                List<string> entryTags = _dataEntry?.FileInfo?.tags;
                if (entryTags != null)
                {
                    foreach (string tag in entryTags)
                    {
                        // Case-insensitive match on the raw tag, since SearchString is
                        // lower-cased, so a tag with capitals is still highlighted.
                        if (searchWords.Any(word => tag.IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0))
                            highlightedTags.Add(tag);
                    }
                }

                // With no matches, such as an empty searchWords array, this receives an empty list
                // and removes every tag object.
                ShowTags(highlightedTags);
            }
        }

        /// <summary>
        /// Reuses existing tag children by index, instantiates more when the list is longer, then
        /// removes the surplus.
        /// </summary>
        private void ShowTags(List<string> showTags)
        {
            for (int i = 0; i < showTags.Count; i++)
            {
                if (i < _tagHolder.childCount)
                {
                    _tagHolder.GetChild(i).GetComponent<TextSizeHandler>().SetText(showTags[i]);
                }
                else
                {
                    TextSizeHandler tag = Instantiate(_tagPrefab, _tagHolder);
                    tag.SetText(showTags[i]);
                }
            }

            // Captured before the loop, because each removal lowers childCount.
            int tagCount = _tagHolder.childCount;
            for (int i = showTags.Count; i < tagCount; i++)
            {
                // Always the same index: once a child is removed, the next surplus child moves
                // into this slot. Example: 5 children and 2 tags removes index 2 three times.
                Transform child = _tagHolder.GetChild(showTags.Count);
                if (child != null)
                {
                    // Detaching moves the next child into this index at once. Destroy alone takes
                    // effect only at the end of the frame, so indices and childCount would not
                    // change yet.
                    child.SetParent(null);
                    Destroy(child.gameObject);
                }
            }
        }

        /// <summary>
        /// Checks run in order: a missing entry fails with a fixed message, a missing validator
        /// passes, and otherwise the validator decides and sets the message.
        /// </summary>
        internal bool CheckValid(out string errorMessage)
        {
            errorMessage = null;
            if (_dataEntry == null)
            {
                errorMessage = "No Content for this card";
                return false;
            }

            return _validateCallback == null || _validateCallback.Invoke(_dataEntry.FileInfo, out errorMessage);
        }

        /// <summary>
        /// A valid card calls the callback with its file info. An invalid one flashes the message
        /// on the overlay, or does nothing if there is no overlay.
        /// </summary>
        protected virtual void OnBtnClick()
        {
            if (CheckValid(out string errorMessage))
            {
                _onClickCallback?.Invoke(_dataEntry.FileInfo);
            }
            else
            {
                if (_overlay != null)
                {
                    _overlay.FlashError(errorMessage);
                }
            }
        }
    }
}
