/*
 * Provides the timeline's context menu for a click that hits no item. It applies only when rows
 * exist but all of them are hidden: there are hidden row ids and the visible row count is zero.
 * The menu view model is built from the timeline's data context and serves as both the source of
 * the menu items and the menu's DataContext.
 */
using Avalonia.Controls;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.ViewModel.Panels;
using System.Linq;
using System.Threading.Tasks;
using Pelberia.Editor.View.Services;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline.ContextMenu;

namespace Pelberia.Editor.View.Abstraction
{
    internal class TimelineBlankAreaContextMenuProvider : BaseTimelineItemContextMenuProvider<object>
    {
        private readonly Timeline _timeline;

        public TimelineBlankAreaContextMenuProvider(Timeline timeline, IContextMenuService contextMenuService, IDependencyInjectionContainer diContainer, TimelineContentViewModelWithClips<TimelineViewModel> timelineContent) : base(contextMenuService, diContainer, timelineContent)
        {
            _timeline = timeline;
        }

        public override bool AcceptsItemHit(object itemHit)
        {
            // All three conditions must hold. A click on empty space while any row is still
            // visible gets no menu from this provider.
            return
                itemHit == null &&
                _timeline.DataContext.GetHiddenRowIds().Any() &&
                _timeline.DataContext.VisibleRowsCount == 0;
        }

        public override async Task<Control> GetMenuControl(object itemHit)
        {         
            // A new view model is created directly for each opening instead of through the DI
            // container.
            var timelineContextMenuModel = new TimelineBlankAreaContextMenuViewModel(_timeline.DataContext);

            var menu = ContextMenuService.CreateContextMenuWithCustomViews(timelineContextMenuModel.Items);
            menu.DataContext = timelineContextMenuModel;

            return menu;
        }
    }
}
