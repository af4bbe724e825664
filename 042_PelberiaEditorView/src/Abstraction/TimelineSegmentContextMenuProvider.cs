/*
 * Builds the context menu for a timeline segment. The DI container creates a
 * TimelineSegmentContextMenuViewModel from the timeline content and the clicked segment. Its
 * MenuItems fill the menu, and the model itself becomes the menu's DataContext.
 */
using Avalonia.Controls;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.ViewModel.Panels;
using System.Threading.Tasks;
using Pelberia.Editor.View.Services;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline.ContextMenu;

namespace Pelberia.Editor.View.Abstraction
{
    internal class TimelineSegmentContextMenuProvider : BaseTimelineItemContextMenuProvider<TimelineSegmentViewModel>
    {
        public TimelineSegmentContextMenuProvider(IContextMenuService contextMenuService, IDependencyInjectionContainer diContainer, TimelineContentViewModelWithClips<TimelineViewModel> timelineContent) : base(contextMenuService, diContainer, timelineContent)
        {
        }

        public override async Task<Control> GetMenuControl(object itemHit)
        {
            // The cast throws if this method receives anything other than a
            // TimelineSegmentViewModel.
            var timelineContextMenuModel = DiContainer.CreateInstance<TimelineSegmentContextMenuViewModel>(TimelineContent, (TimelineSegmentViewModel)itemHit);

            var menu = ContextMenuService.CreateContextMenuWithCustomViews(timelineContextMenuModel.MenuItems);
            menu.DataContext = timelineContextMenuModel;

            return menu;
        }
    }
}
