/*
 * Team member picker dialog with two tabs, viewers and editors, each seeded with a copy of the
 * matching list from the incoming ShareWithSelection. The search text follows the user between
 * tabs: the outgoing tab's text is captured while SelectedTab is changing, then pushed into the
 * newly selected tab, which is refiltered. A change to one tab's result items refilters the other
 * tab. The first such change made outside tab initialization marks the result valid and refreshes
 * the accept command.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using ReactiveUI;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Interfaces;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs;

namespace Pelberia.Editor.ViewModel.ViewModel.Dialogs.Selection.TeamMembers;

public class SelectTeamMembersDialogViewModel : SelectionDialogViewModel
{
    public const string ViewersTabName = "Viewers";
    public const string EditorsTabName = "Editors";

    private readonly IDependencyInjectionContainer _diContainer;
    private readonly ShareWithSelection _currentSelection;
    private string _lastUsedFilterText;
    /// <summary>
    /// Set once a tab's results change after initialization and never cleared; it alone decides
    /// HasValidResult.
    /// </summary>
    private bool _isDirty;

    public override bool HasValidResult => _isDirty;

    public SelectTeamMembersDialogViewModel(
        InfrastructureBroker infrastructureBroker,
        AppBroker appBroker,
        IDependencyInjectionContainer diContainer,
        ShareWithSelection currentSelection)
        : base(infrastructureBroker, appBroker)
    {
        Title = "Select Team Members";
        MaxWidth = 700;

        _diContainer = diContainer;
        _currentSelection = currentSelection;

        ShowEmptyGroupPlaceholder = true;

        // Changing fires before the new value is stored, so SelectedTab here is still the tab
        // being left.
        this.Changing.Where(x => x.PropertyName == nameof(SelectedTab))
            .Subscribe(_ =>
            {
                if (SelectedTab is NamedTeamMembersSelectionTabViewModel selectedTab)
                {
                    _lastUsedFilterText = selectedTab.AllAvailableItems.SearchText;
                }
            })
            .DisposeWith(Disposables);

        this.WhenAnyValue(x => x.SelectedTab).Subscribe(selectedTab =>
        {
            // The copy is skipped when the text already matches, which avoids a needless refilter.
            if (selectedTab is NamedTeamMembersSelectionTabViewModel tab
                && tab.AllAvailableItems.SearchText != _lastUsedFilterText)
            {
                tab.AllAvailableItems.SearchText = _lastUsedFilterText;
                tab.AllAvailableItems.ForceUpdateFilter();
            }
        }).DisposeWith(Disposables);
    }

    protected override IEnumerable<ISelectionTabViewModel> GetAllTabs()
    {
        return
        [
            _diContainer.CreateInstance<NamedTeamMembersSelectionTabViewModel>(
                ("name", ViewersTabName),
                ("iconResourceName", "ShareForViewers"),
                ("selectedItems", _currentSelection.Viewers.ToArray()),
                ("parent", this)),
            _diContainer.CreateInstance<NamedTeamMembersSelectionTabViewModel>(
                ("name", EditorsTabName),
                ("iconResourceName", "ShareForEditors"),
                ("selectedItems", _currentSelection.Editors.ToArray()),
                ("parent", this))
        ];
    }

    protected override void OnTabResultItemsChanged((object Sender, PropertyChangedEventArgs PropertyChangedEventArgs) obj)
    {
        base.OnTabResultItemsChanged(obj);

        var (sender, _) = obj;
        if (sender is NamedTeamMembersSelectionTabViewModel tabSender)
        {
            foreach (var tab in Tabs.OfType<NamedTeamMembersSelectionTabViewModel>().Where(x => x != tabSender))
            {
                tab.AllAvailableItems.ForceUpdateFilter();
            }

            // Changes made while the tab loads or applies its initial selection are not counted as
            // user edits, so they do not mark the result valid.
            if (tabSender is { IsInitializing: false, IsInitializingSelection: false })
            {
                _isDirty = true;
                AcceptCommand.RaiseCanExecuteChanged();
            }
        }
    }
}
