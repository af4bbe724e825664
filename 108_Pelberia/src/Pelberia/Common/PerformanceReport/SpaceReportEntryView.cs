/*
 * Shows one row of a space report and, optionally, nested child rows instantiated from a prefab
 * into a foldable container. Setup must run first, because it stores the ReportEntry that every
 * later refresh reads, and it hides the container and both fold buttons. Issues are gathered
 * recursively from this entry and all child views, and the most severe one drives the warning or
 * error icon and the tooltip text. Opening or closing the container forces layout rebuilds up
 * through the ancestors so that surrounding lists resize.
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.Common.ContentSystem;
using SynergyXR.ContentProcessingModule.Analyzer;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.Synergy.Shared;

namespace Pelberia.Common.PerformanceReport
{
    public class SpaceReportEntryView : AbstractListEntry
    {
        public ReportEntry Entry { get; private set; }

        /// <summary>
        /// Child views in the order they were added. A non-empty list lets the row fold and adds
        /// their issues to this row's icons and tooltip.
        /// </summary>
        private readonly List<SpaceReportEntryView> _children = new();

        [SerializeField] private GameObject _childContainer;
        [SerializeField] private GameObject _childPrefab;
        [SerializeField] private Button _descriptionButton;
        [SerializeField] private Button _foldInButton;
        [SerializeField] private Button _foldOutButton;
        [SerializeField] private TMPro.TMP_Text _descriptionText;
        [SerializeField] private TMPro.TMP_Text _valueText;
        [SerializeField] private GameObject _warningImage;
        [SerializeField] private GameObject _errorImage;
        [SerializeField] private GameObject _indentObject;

        public void Setup(ReportEntry entry, bool indent = false)
        {
            Entry = entry;

            _childContainer.SetActive(false);
            _indentObject.SetActive(indent);
            _foldInButton.gameObject.SetActive(false);
            _foldOutButton.gameObject.SetActive(false);

            // Listeners are added, not replaced, so each Setup call registers one more handler per
            // button.
            _descriptionButton.onClick.AddListener(DescriptionClicked);
            _foldInButton.onClick.AddListener(OnFoldInButtonClicked);
            _foldOutButton.onClick.AddListener(OnFoldOutButtonClicked);

            RefreshValues();
        }

        public void RefreshValues()
        {
            _descriptionText.text = Entry.Description;
            // A null formatted value shows as an empty string.
            _valueText.text = Entry.FormattedValue ?? "";
            RefreshIssueState();
        }

        public void AddChild(ReportEntry childEntry)
        {
            var customInfoEntryObject = Instantiate(_childPrefab, _childContainer.transform);
            var customInfoEntry = customInfoEntryObject.GetComponent<SpaceReportEntryView>();

            customInfoEntry.Setup(childEntry, true);
            // The container is folded again after every addition, and only the fold-out button is
            // offered.
            _childContainer.SetActive(false);
            _foldOutButton.gameObject.SetActive(true);
            _children.Add(customInfoEntry);

            // Only this row is refreshed, so an ancestor row keeps its icons until its own refresh
            // runs.
            RefreshIssueState();
        }

        private void RefreshIssueState()
        {
            _warningImage.SetActive(GetAggregatedSeverity() == IssueSeverity.Warning);
            // Severity covers the whole subtree, so a parent with a clean entry still shows the
            // error icon if any nested row has an error.
            _errorImage.SetActive(GetAggregatedSeverity() == IssueSeverity.Error);

            // Only triggers of this row get its combined text; triggers inside the child
            // container belong to nested rows. Inactive objects are included in the search.
            var tooltipTrigger = GetComponentsInChildren<SynergyTooltipTrigger>(true)
                .Where(t => !t.transform.IsChildOf(_childContainer.transform));
            foreach (var trigger in tooltipTrigger)
            {
                // The tooltip is enabled only when at least one issue exists anywhere in the
                // subtree.
                trigger.enabled = GetAllIssues().Any();
                trigger.SetTooltip(GetIssuesText());
            }
        }

        private List<Issue> GetAllIssues()
        {
            var issues = new List<Issue>();
            issues.AddRange(Entry.Issues);
            foreach (var subEntry in _children)
            {
                issues.AddRange(subEntry.GetAllIssues());
            }

            return issues;
        }

        private IssueSeverity GetAggregatedSeverity()
        {
            var issues = GetAllIssues();
            // Error outranks Warning: with one Warning in a child and one Error in this entry,
            // Error is returned, and no issues at all yields OK.
            if (issues.Any(text => text.Severity == IssueSeverity.Error))
            {
                return IssueSeverity.Error;
            }

            if (issues.Any(text => text.Severity == IssueSeverity.Warning))
            {
                return IssueSeverity.Warning;
            }

            return IssueSeverity.OK;
        }

        private string GetIssuesText()
        {
            return Issue.GetText(GetAllIssues());
        }

        private void DescriptionClicked()
        {
            // A row without children ignores description clicks.
            if (!_children.Any())
            {
                return;
            }

            // Toggles from the current state: an open container closes, hiding fold-in and showing
            // fold-out, and a closed one does the reverse.
            var active = _childContainer.activeSelf;
            _childContainer.SetActive(!active);
            _foldInButton.gameObject.SetActive(!active);
            _foldOutButton.gameObject.SetActive(active);

            RebuildLayout();
        }

        private void OnFoldInButtonClicked()
        {
            _childContainer.SetActive(false);
            _foldInButton.gameObject.SetActive(false);
            _foldOutButton.gameObject.SetActive(true);

            RebuildLayout();
        }

        private void OnFoldOutButtonClicked()
        {
            _childContainer.SetActive(true);
            _foldInButton.gameObject.SetActive(true);
            _foldOutButton.gameObject.SetActive(false);

            RebuildLayout();
        }

        /// <summary>
        /// Rebuilds from the innermost rows outward so that each parent measures children that are
        /// already resized. It needs at least three ancestor transforms, otherwise
        /// transform.parent.parent.parent is null and the call throws.
        /// </summary>
        private void RebuildLayout()
        {
            foreach (Transform child in _childContainer.transform)
                LayoutRebuilder.ForceRebuildLayoutImmediate(child.GetComponent<RectTransform>());
            LayoutRebuilder.ForceRebuildLayoutImmediate(_childContainer.GetComponent<RectTransform>());
            LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform.parent.GetComponent<RectTransform>());
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform.parent.parent.GetComponent<RectTransform>());
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform.parent.parent.parent.GetComponent<RectTransform>());
        }
    }
}
