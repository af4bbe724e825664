/*
 * View model for one team member's labels. It shows the member's name, their assigned labels as a
 * comma-joined string, and a context menu with one checkable item per available label. The full
 * label set is read from the shared labels view model at construction and again on each change to
 * its collection. The member's own labels come from GetLabels and are reloaded only when
 * RefreshLabels is called. Toggling a label only calls the assign or unassign service.
 */
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Model;
using Pelberia.Editor.ViewModel.Services.TeamMemberLabeling;
using Pelberia.Editor.ViewModel.ViewModel.TeamMemberLabeling;
using LanvaLix.Security;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.Dialogs
{
  public class TeamMemberViewModel : ReactiveViewModel, IContextMenuProvider
  {
    private readonly TeamMemberLabelsViewModel _teamMemberLabelsViewModel;
    private readonly ObservableAsPropertyHelper<IEnumerable<LabelModel>> _allLabels;
    private readonly ObservableAsPropertyHelper<string> _labelInfo;

    /// <summary>
    /// Starts empty, so LabelInfo gets an empty-string first value when its subscription is made
    /// before RefreshLabels runs in the constructor.
    /// </summary>
    private IEnumerable<LabelModel> labels = Array.Empty<LabelModel>();

    public UserRef User { get; }
    /// <summary>
    /// Falls back to an empty sequence if the helper has no value yet.
    /// </summary>
    public IEnumerable<LabelModel> AllLabels => _allLabels.Value ?? Array.Empty<LabelModel>();
    public string LabelInfo => _labelInfo.Value;

    public string FullName => User.ToUserFullName();

    public IEnumerable<LabelModel> Labels
    {
      get => labels;
      private set => this.RaiseAndSetIfChanged(ref labels, value);
    }

    public IEnumerable<ContextMenuItemViewModel> MenuItems => GenerateContextMenuItems();
    public bool CanShowMenu => true;

    public ReactiveCommand<LabelModel, Unit> ToggleLabelCommand { get; }
    public ReactiveCommand<global::Avalonia.Controls.ContextMenu, Unit> ShowContextMenuCommand { get; }

    public TeamMemberViewModel(
      UserRef user,
      TeamMemberLabelsViewModel teamMemberLabelsViewModel,
      ITeamMembersLabelService teamMembersLabelService)
    {
      User = user;
      this._teamMemberLabelsViewModel = teamMemberLabelsViewModel;

      // Unassigns when Labels already holds a label with the same Id, otherwise assigns; Labels
      // itself is not changed here, so the shown state updates only after RefreshLabels.
      ToggleLabelCommand = ReactiveCommand.CreateFromTask<LabelModel>(async label =>
      {
        var isSelected = Labels.Any(x => x.Id == label.Id);
        if (isSelected)
        {
          await teamMembersLabelService.UnassignLabel(label, [User.Id]);
        }
        else
        {
          await teamMembersLabelService.AssignLabel(label, [User.Id]);
        }
      });

      // Each change event re-projects the whole shared collection to its models, so AllLabels
      // always receives a complete set rather than the delta.
      var labelsChanged = Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
        h => ((INotifyCollectionChanged)_teamMemberLabelsViewModel.Labels).CollectionChanged += h,
        h => ((INotifyCollectionChanged)_teamMemberLabelsViewModel.Labels).CollectionChanged -= h).Select(_ => _teamMemberLabelsViewModel.Labels.Select(vm => vm.Model));

      // Concat emits the current labels first, so AllLabels has a value before any collection
      // change occurs.
      _allLabels = Observable.Concat(
      [Observable.Return(_teamMemberLabelsViewModel.Labels.Select(vm => vm.Model)), labelsChanged])
        .ToProperty(this, x => x.AllLabels)
        .DisposeWith(Disposables);

      // LabelInfo is rebuilt whenever Labels is replaced; for example, two labels named A and B
      // yield "A, B" in OrderedByName order.
      this.WhenAnyValue(x => x.Labels)
        .Select(CreateLineInfoStringFromNames)
        .ToProperty(this, x => x.LabelInfo, out _labelInfo)
        .DisposeWith(Disposables);

      // The command can run only while at least one label exists.
      ShowContextMenuCommand = ReactiveCommand.Create((global::Avalonia.Controls.ContextMenu menu) => {
        menu.Open();
      },
        this.WhenAnyValue(x => x.AllLabels).Select(labels => labels != null && labels.Any()))
         .DisposeWith(Disposables);

      RefreshLabels();
    }

    /// <summary>
    /// Items are built anew on each MenuItems read; each passes its label as the toggle parameter
    /// and is checked when Labels holds the same Id.
    /// </summary>
    private IEnumerable<ContextMenuItemViewModel> GenerateContextMenuItems()
    {
      return AllLabels.OrderedByName().Select(label => new ContextMenuItemViewModel(
        label.Name,
        ToggleLabelCommand,
        label)
      {
        IsCheckable = true,
        IsChecked = Labels.Any(x => x.Id == label.Id)
      });
    }

    public void RefreshLabels()
    {
      // ToArray takes a snapshot, so Labels stays fixed until this is called again.
      Labels = _teamMemberLabelsViewModel.GetLabels(this).OrderedByName().ToArray();
    }

    private static string CreateLineInfoStringFromNames(IEnumerable<LabelModel> labels)
    {
      return labels.OrderedByName().Select(x => x.Name).ToJoinedString(", ");
    }
  }
}
