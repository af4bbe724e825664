/*
 * Gives timeline context-menu providers a shared base that holds the context menu service,
 * dependency injection container and clip timeline content for subclasses. AcceptsItemHit checks
 * the hit's runtime type and then hands a typed item to AcceptsItemHitInternal, which accepts
 * every item unless overridden; building the menu control is left to each subclass.
 */
using System.Threading.Tasks;
using Avalonia.Controls;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.View.Services;
using Pelberia.Editor.ViewModel.Panels;

namespace Pelberia.Editor.View.Abstraction;

public abstract class BaseTimelineItemContextMenuProvider<TItem> : ITimelineItemContextMenuProvider
{
    protected IContextMenuService ContextMenuService { get; }
    protected IDependencyInjectionContainer DiContainer { get; }
    protected TimelineContentViewModelWithClips<TimelineViewModel> TimelineContent { get; }

    protected BaseTimelineItemContextMenuProvider(IContextMenuService contextMenuService, IDependencyInjectionContainer diContainer, TimelineContentViewModelWithClips<TimelineViewModel> timelineContent)
    {
        this.ContextMenuService = contextMenuService;
        this.DiContainer = diContainer;
        this.TimelineContent = timelineContent;
    }

    public virtual bool AcceptsItemHit(object itemHit)
    {
        // The pattern match fails on null or any other type, so AcceptsItemHitInternal only ever
        // receives a non-null TItem.
        return (itemHit is TItem item) && AcceptsItemHitInternal(item);
    }

    /// <summary>
    /// Does nothing by default; overrides can act before the menu is built, as the clip incident
    /// provider does by selecting under the cursor.
    /// </summary>
    public virtual void OnContextMenuOpening(MouseEventData eventData, object itemHit)
    {
    }

    protected virtual bool AcceptsItemHitInternal(TItem item) => true;

	public abstract Task<Control> GetMenuControl(object itemHit);
}
