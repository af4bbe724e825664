/*
 * Builds the right-click menu for clip incidents on the timeline. A hit is accepted only when it
 * is a CustomerClipIncidentViewModel with a clip. On opening, the item under the cursor is
 * selected, and the menu is then built from every distinct clip among the timeline's selected clip
 * incidents, so it acts on the whole selection rather than just the clicked item. The tags menu
 * provider supplies the view model, and the context menu service turns its root items into a
 * ContextMenu.
 */
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Controls;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Services;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.View.Abstraction;
using Pelberia.Editor.View.Services;
using Pelberia.Editor.ViewModel.Panels;

namespace Pelberia.Editor.View.Abstraction
{
	internal class  ClipIncidentContextMenuProvider : BaseTimelineItemContextMenuProvider<CustomerClipIncidentViewModel>
	{
		private readonly Pelberia.Client.Controls.Timeline.Timeline _timeline;
		private bool _canUseHierarchy;
		private readonly IClipRowTagsContextMenuViewModelProvider _clipTagsContextMenuProvider;

		public ClipIncidentContextMenuProvider(
			Pelberia.Client.Controls.Timeline.Timeline timeline,
			TimelineContentViewModelWithClips<TimelineViewModel> timelineContent,
			IDependencyInjectionContainer diContainer,
			IClipRowTagsContextMenuViewModelProvider clipContextMenuProvider,
			IContextMenuService contextMenuService)
			: base(contextMenuService, diContainer, timelineContent)
		{
			_timeline = timeline;
			_clipTagsContextMenuProvider = clipContextMenuProvider;
		}

		protected override bool AcceptsItemHitInternal(CustomerClipIncidentViewModel item)
		{
			return item.Clip != null;
		}

		public override void OnContextMenuOpening(MouseEventData rightClickData, object itemHit)
		{
			// Re-sends the click with the same location, count, button and drag state, but with
			// the fourth argument set to true and modifiers cleared, so held modifier keys are not
			// passed on to TrySelect.
			_timeline.TrySelect(new MouseEventData(rightClickData.Location, rightClickData.ClickCount, rightClickData.Button,
				true, ModifierKeys.None, rightClickData.IsDragging));
		}

		public override async Task<Control> GetMenuControl(object itemHit)
		{
			// Distinct drops duplicates when several selected incidents share one clip; for
			// example, three incidents over two clips give an array of two.
			var selectedClips = _timeline.DataContext.SelectedIncidents
				.OfType<CustomerClipIncidentViewModel>()
				.Select(i => i.Clip)
				.Distinct()
				.ToArray();

			ClipBaseContextMenuViewModel contextMenu =
				await _clipTagsContextMenuProvider.GetContextMenu(TimelineContent, selectedClips,  true);

			// The view model is also set as DataContext so that views inside the menu can bind to
			// it.
			ContextMenu result = ContextMenuService.CreateContextMenuWithCustomViews(contextMenu.RootMenuItems);
			result.DataContext = contextMenu;
			return result;
		}
	}
}
