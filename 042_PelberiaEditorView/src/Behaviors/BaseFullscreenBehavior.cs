/*
 * Base for behaviors that react to the application's view mode. The constructor gets the player
 * placement service from the resolver. OnAttached subscribes the subclass's OnViewModeChanged to
 * its ViewModeChanged event, and OnDetaching removes it, so the handler is hooked up only while
 * the behavior is attached.
 */
using Avalonia;
using Avalonia.Xaml.Interactivity;
using Pelberia.Editor.Services;

namespace Pelberia.Editor.View.Behaviors
{
    public abstract class BaseFullscreenBehavior<T> : Behavior<T> where T : AvaloniaObject
    {
        protected IMediaPlayerPlacementService PlayerPlacement { get; }

        protected BaseFullscreenBehavior()
        {
            // Resolved once per instance, before any attach, so subclasses can read it inside
            // their handler.
            PlayerPlacement = DependencyResolver.Get<IMediaPlayerPlacementService>();
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            PlayerPlacement.ViewModeChanged += OnViewModeChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            PlayerPlacement.ViewModeChanged -= OnViewModeChanged;
        }

        protected abstract void OnViewModeChanged(object sender, ViewModeChangedEventArgs args);
    }
}
