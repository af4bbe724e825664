/*
 * Routes timeline right-clicks to the first item-specific context menu provider that accepts the
 * item under the pointer. ShouldOpenMenuOnRightClick resolves that item from the timeline and
 * opens the menu only if some provider accepts it. OnContextMenuOpening and GetMenuControl then
 * repeat the same lookup with the item it passed out, so all three reach the same provider.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Controls;
using Pelberia.Client.Controls.Avalonia;
using Pelberia.Client.Controls.Avalonia.ViewHosts;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.View.Abstraction;
using Pelberia.Editor.ViewModel.Panels;

namespace Pelberia.Editor.View.Controls;

public class TimelineContextMenuProvider : BaseSkiaContextMenuProvider
{
	private readonly IEnumerable<ITimelineItemContextMenuProvider> _itemContextMenuProviders;

	private readonly Timeline _timeline;

	public TimelineContextMenuProvider(Timeline timeline, Grid timelineFrame, TimelineContentViewModelWithClips<TimelineViewModel> timelineContent, IDependencyInjectionContainer diContainer)
		: base(timelineFrame)
	{
		_timeline = timeline;
		// List order is priority order: clip incidents are checked before rows, so a hit that both
		// accept goes to the incident provider.
		List<ITimelineItemContextMenuProvider> initialProviders = new List<ITimelineItemContextMenuProvider>
		{
			diContainer.CreateInstance<ClipIncidentContextMenuProvider>(new object[2] { timeline, timelineContent })
		};
		List<ITimelineItemContextMenuProvider> list = initialProviders;
		list.Add(diContainer.CreateInstance<TimelineRowContextMenuProvider>(new object[2] { timelineContent, timeline }));
		// Blank-area, segment and bookmark menus exist only for the timeline panel; other content
		// gets just the clip-incident and row providers.
		if (timelineContent is TimelinePanelViewModel)
		{
			list.Add(diContainer.CreateInstance<TimelineBlankAreaContextMenuProvider>(new object[1] { timeline }));
			list.Add(diContainer.CreateInstance<TimelineSegmentContextMenuProvider>(new object[1] { timelineContent }));
			list.Add(diContainer.CreateInstance<TimelineBookmarkContextMenuProvider>(new object[1] { timelineContent }));
		}
		_itemContextMenuProviders = list;
	}

	public override async Task<Control> GetMenuControl(MouseEventData rightClickData, object itemHit)
	{
		ITimelineItemContextMenuProvider itemProvider = GetAcceptingItemProvider(itemHit);
		if (itemProvider != null)
		{
			return await itemProvider.GetMenuControl(itemHit);
		}
		// Returns null when no provider accepts the item.
		return null;
	}

	public override bool ShouldOpenMenuOnRightClick(MouseEventData rightClickData, out object itemHit)
	{
		itemHit = _timeline.GetDataItemHit(rightClickData);
		return GetAcceptingItemProvider(itemHit) != null;
	}

	public override void OnContextMenuOpening(MouseEventData rightClickData, object itemHit)
	{
		GetAcceptingItemProvider(itemHit)?.OnContextMenuOpening(rightClickData, itemHit);
	}

	private ITimelineItemContextMenuProvider GetAcceptingItemProvider(object itemHit)
	{
		// Scans the providers in insertion order and returns the first one that accepts the item,
		// or null if none does.
		return _itemContextMenuProviders.FirstOrDefault((ITimelineItemContextMenuProvider p) => p.AcceptsItemHit(itemHit));
	}
}
