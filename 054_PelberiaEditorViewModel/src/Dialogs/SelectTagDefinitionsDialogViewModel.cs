/*
 * Assembles the tag selection tabs and decides when the dialog's Accept is allowed. GetAllTabs
 * creates one storage-backed tab for each category with a GenericItemType, passing it the existing
 * and selected tags. It also creates one shared hierarchical tab for all remaining categories and
 * hooks that tab's subtag edits. Edits, and result changes from tabs that are not initializing,
 * set a dirty flag and refresh the Accept command's CanExecute. HasValidResult uses the base rule
 * unless CanAcceptEmptyResult is set, in which case any change makes the result acceptable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Pelberia.Asset.ExternalAssetService.Models;
using Pelberia.Client.Controls.Tagging.ViewModels;
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.ViewModel.Brokers;
using LanvaLix;
using LanvaLix.Editor;

namespace Pelberia.Editor.ViewModel.Dialogs
{
    public class SelectTagDefinitionsDialogViewModel : SelectionDialogViewModel
    {
        private readonly TagHierarchyContainerViewModel _tagHierarchyContainer;
        private readonly IDependencyInjectionContainer _diContainer;
        private readonly TagDefinitionViewModel[] _existingTags;
        private readonly TagDefinitionViewModel[] _selectedTags;
        /// <summary>
        /// Set once a tab change or subtag edit arrives after initialization, and never reset
        /// within this class.
        /// </summary>
        private bool _isDirty;
        private HierarchicalTagsSelectionTabViewModel? _hierarchyTab;
        private bool _isDisposed;

        // Accept status. When the caller explicitly allows empty results (e.g. removing
        // all tags from an asset is a valid intent), we accept when something has changed.
        public override bool HasValidResult => !CanAcceptEmptyResult ? base.HasValidResult : _isDirty;

        /// <summary>
        /// Set by the caller; while it is false, the dirty flag has no effect on HasValidResult.
        /// </summary>
        public bool CanAcceptEmptyResult { get; set; }

        public SelectTagDefinitionsDialogViewModel(TagHierarchyContainerViewModel tagHierarchyContainer,
            TagDefinitionViewModel[] existingTags,
            TagDefinitionViewModel[] selectedTags,
            InfrastructureBroker infrastructureBroker,
            AppBroker appBroker,
            IDependencyInjectionContainer diContainer) :
            base(infrastructureBroker, appBroker)
        {
            _tagHierarchyContainer = tagHierarchyContainer;
            _diContainer = diContainer;
            MinWidth = 812;
            Width = 812;
            _existingTags = existingTags;
            _selectedTags = selectedTags;
        }

        protected override IEnumerable<ISelectionTabViewModel> GetAllTabs()
        {
            var tabViewModels = new List<ISelectionTabViewModel>();

            foreach (var tag in _tagHierarchyContainer.TagCategories.Where(tc =>
                         tc.Model.GenericItemType != null))
            {
                // The item type parsed from the category and the category itself are passed along
                // with the existing and selected tags, the latter two as named pairs.
                tabViewModels.Add(_diContainer.CreateInstance<TagsWithStorageSelectionTabViewModel>(
                    GetItemType(tag), tag,
                    ("existingTags", _existingTags),
                    ("selectedTags", _selectedTags)));
            }

            var hierarchicalCategories = _tagHierarchyContainer.TagCategories.Where(tc =>
                tc.Model.GenericItemType == null);
            if (hierarchicalCategories.Any())
            {
                // A single hierarchical tab covers all categories without GenericItemType. That
                // tab does its own filtering, so hidden categories among them do not appear.
                _hierarchyTab = _diContainer.CreateInstance<HierarchicalTagsSelectionTabViewModel>(
                    _tagHierarchyContainer, _selectedTags);
                // Math.Min keeps the index valid. With four storage tabs the hierarchical tab
                // becomes the third; with one it goes after it at index 1; with none it is the
                // only tab.
                tabViewModels.Insert(Math.Min(2, tabViewModels.Count), _hierarchyTab);
                HookResultEditableSubtagChanged();
            }

            return tabViewModels.ToArray<ISelectionTabViewModel>();
        }

        // --- tab hook management ----------------------------------------------

        private void HookResultEditableSubtagChanged()
        {
            // Does nothing when no hierarchical tab was created, which happens when every category
            // has a GenericItemType.
            if (_hierarchyTab == null) return;
            _hierarchyTab.ResultEditableSubtagChanged += HierarchyTab_ResultEditableSubtagChanged;
        }

        private void UnhookResultEditableSubtagChanged()
        {
            if (_hierarchyTab == null) return;
            _hierarchyTab.ResultEditableSubtagChanged -= HierarchyTab_ResultEditableSubtagChanged;
        }

        // The tab raises its event, we mark the dialog dirty and refresh canExecute,
        // which re-evaluates HasValidResult through the AcceptCommand binding.
        private void HierarchyTab_ResultEditableSubtagChanged(object? sender, EventArgs e)
        {
            _isDirty = true;
            this.AcceptCommand.RaiseCanExecuteChanged();
        }

        protected override void Dispose(Boolean disposing)
        {
            // The flag makes repeated Dispose calls unhook only once, while base.Dispose is still
            // called every time.
            if (!this._isDisposed)
            {
                if (disposing)
                {
                    UnhookResultEditableSubtagChanged();
                }
                _isDisposed = true;
            }

            base.Dispose(disposing);
        }

        // Any change to a tab's result items marks the dialog dirty, unless the tab
        // is still initializing.
        protected override void OnTabResultItemsChanged((object Sender, PropertyChangedEventArgs PropertyChangedEventArgs) obj)
        {
            base.OnTabResultItemsChanged(obj);

            // Tabs that are loading their initial selection report IsInitializing, so pre-selected
            // items do not count as a user change. The cast assumes the sender is a tab.
            if (!((ISelectionTabViewModel)obj.Sender).IsInitializing)
            {
                _isDirty = true;
                this.AcceptCommand.RaiseCanExecuteChanged();
            }
        }
        private GenericItemType GetItemType(TagHierarchyViewModel hierarchy)
        {
            // Only called for categories whose GenericItemType is non-null. Enum.Parse is
            // case-sensitive here and throws ArgumentException when the string names no
            // GenericItemType member.
            return (GenericItemType)Enum.Parse(typeof(GenericItemType), hierarchy.Model.GenericItemType);
        }
    }
}
