/*
 * Context menu for one timeline segment, offering Edit and Delete in that order. Both actions
 * first raise CloseRequested, then act through the timeline content's Bridge. Edit opens a segment
 * picker preset with the segment's type, name and colour. When the picker returns accepted with a
 * result, the chosen id, name and parsed colour are applied to the segment. Delete removes the
 * segment through the bridge.
 */
using System.Collections.ObjectModel;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.Mvvm;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Panels;
using SkiaSharp;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline.ContextMenu;

public class TimelineSegmentContextMenuViewModel : IContextMenuViewModelWithCloseRequest
{


	private readonly TimelineContentViewModelWithClips<Client.Controls.Timeline.TimelineViewModel> _timelineContent;
	private readonly IDependencyInjectionContainer _diContainer;
	private readonly IDialogService _dialogService;

	public event Action? CloseRequested;

	public ObservableCollection<ContextMenuItemViewModel> MenuItems { get; } = [];

	public IAsyncCommand DeleteCommand { get; }

	public System.Windows.Input.ICommand EditCommand { get; }

	public TimelineSegmentViewModel Segment { get; }

	public TimelineSegmentContextMenuViewModel(
		TimelineContentViewModelWithClips<Client.Controls.Timeline.TimelineViewModel> timelineContent,
		TimelineSegmentViewModel segment,
		IMvvmManager mvvmManager,
		IDependencyInjectionContainer diContainer,
		IDialogService dialogService)
	{
		_timelineContent = timelineContent;
		_diContainer = diContainer;
		_dialogService = dialogService;
		Segment = segment;
		// Delete runs as an async command, while Edit is a plain command built by the mvvm
		// manager, because Edit only opens a dialog and the edit itself happens in the navigation
		// callback.
		DeleteCommand = new AsyncCommand(DoDeleteAsync);
		EditCommand = mvvmManager.CreateCommand(DoEdit);


		MenuItems.Add(new ContextMenuItemViewModel("Edit Segment", EditCommand));
		MenuItems.Add(new ContextMenuItemViewModel("Delete Segment", DeleteCommand));
	}


	private void DoEdit()
	{
		Close();
		// The factory builds the dialog, and OnEditDialogNavigatedBack runs when the dialog
		// navigates back.
		_dialogService.NavigateTo<SelectTimelineSegmentDialogViewModel>(
			CreateSegmentSelectionDialog, true,
			OnEditDialogNavigatedBack);
	}

	private async void OnEditDialogNavigatedBack(SelectTimelineSegmentDialogViewModel dialog)
	{
		// A null result or a dialog that wasn't accepted leaves the segment as it was.
		var result = dialog.GetSingleResult();
		if (result == null)
		{
			return;
		}

		if (dialog.Accepted)
		{
			// SKColor.Parse turns the result's colour string into an SKColor.
			await _timelineContent.Bridge.EditSegmentAsync(Segment, result.Id, result.Name, SKColor.Parse(result.Color));
		}
	}

	private SelectTimelineSegmentDialogViewModel CreateSegmentSelectionDialog()
	{
		// Presets the dialog so it opens on the segment's current type and keeps its present name
		// and colour as previous values.
		var dialog = _diContainer.CreateInstance<SelectTimelineSegmentDialogViewModel>();
		dialog.DefaultSegmentTypeId = Segment.Model.TypeId;
		dialog.PreviousSegmentValues = new(Segment.Model.Name, Segment.Model.Color);
		return dialog;
	}

	private async Task DoDeleteAsync()
	{
		// Closes the menu before awaiting, so it goes away before the delete finishes.
		Close();
		await _timelineContent.Bridge.DeleteTimelineSegmentAsync(Segment);
	}

	private void Close()
	{
		// With no subscriber, closing does nothing.
		CloseRequested?.Invoke();
	}
}
