/*
 * Builds the context menu for timeline rows. When a row that is not already selected is
 * right-clicked, OnContextMenuOpening asks the timeline to select at the click point.
 * GetMenuControl then builds the menu model from whatever rows are selected at that moment.
 */
using Avalonia.Controls;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.ViewModel.Panels;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelberia.Editor.View.Services;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline.ContextMenu;

namespace Pelberia.Editor.View.Abstraction
{
    internal class TimelineRowContextMenuProvider : BaseTimelineItemContextMenuProvider<RowViewModel>
    {
        private readonly Timeline _timeline;

        public TimelineRowContextMenuProvider(TimelineContentViewModelWithClips<TimelineViewModel> timelineContent,
            Timeline timeline, IContextMenuService contextMenuService, IDependencyInjectionContainer diContainer) : base(contextMenuService, diContainer, timelineContent)
        {
            _timeline = timeline;
        }

        public override void OnContextMenuOpening(MouseEventData rightClickData, object itemHit)
        {
            var itemHitRow = (RowViewModel)itemHit;

            // A right-click inside an existing selection keeps the whole selection, so the menu
            // can act on several rows at once.
            if (!_timeline.DataContext.SelectedRows.Contains(itemHitRow))
            {
                _timeline.TrySelect(rightClickData);
            }
        }

        public override async Task<Control> GetMenuControl(object itemHit)
        {
            // ToList takes a fixed copy, so the menu model keeps the same rows even if the
            // selection changes while the menu is open.
            List<RowViewModel> selectedRows = _timeline.DataContext.SelectedRows.ToList();

            var timelineContextMenuModel = DiContainer.CreateInstance<TimelineRowContextMenuViewModel>(TimelineContent, selectedRows);

            var menu = ContextMenuService.CreateContextMenuWithCustomViews(timelineContextMenuModel.Items);
            menu.DataContext = timelineContextMenuModel;

            return menu;
        }
    }
}
