/*
 * Builds the context menu for a bookmark on the timeline. The DI container creates a
 * TimelineBookmarkContextMenuViewModel from the clicked bookmark and the timeline content. Its
 * MenuItems fill the menu, and the model itself becomes the menu's DataContext.
 */
using Avalonia.Controls;
using Pelberia.Client.Controls.Tagging.ViewModels;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Client.Controls.Timeline.ViewModels;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.ViewModel.Panels;
using System.Threading.Tasks;
using Pelberia.Editor.View.Services;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline.ContextMenu;

namespace Pelberia.Editor.View.Abstraction
{
    public class TimelineBookmarkContextMenuProvider : BaseTimelineItemContextMenuProvider<BookmarkViewModel>
    {
        public TimelineBookmarkContextMenuProvider(TimelineContentViewModelWithClips<TimelineViewModel> timelineContent,
            IContextMenuService contextMenuService, IDependencyInjectionContainer diContainer) : base(contextMenuService, diContainer, timelineContent)
        {
        }

        public override async Task<Control> GetMenuControl(object itemHit)
        {
            // The cast throws if this method receives anything other than a BookmarkViewModel.
            var menuItems = DiContainer.CreateInstance<TimelineBookmarkContextMenuViewModel>((BookmarkViewModel)itemHit, TimelineContent);

            var menu = ContextMenuService.CreateContextMenuWithCustomViews(menuItems.MenuItems);
            menu.DataContext = menuItems;

            return menu;
        }
    }
}
