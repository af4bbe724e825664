/*
 * Base for selectable timeline items with visibility, selection and activation flags; a selection
 * change calls an overridable hook.
 */
using DynamicData.Binding;
using ReactiveUI;

namespace Pelberia.Client.Controls.Timeline;

public abstract class TimelineItemViewModel : ReactiveUI.ReactiveObject, ISelectable
{
    private bool _isSelected;
    private bool _isActivated;

    public bool IsVisible
    {
        get => _isVisible;
        set => this.RaiseAndSetIfChanged(ref _isVisible, value);
    }

    /// <summary>
    /// Items start out visible.
    /// </summary>
    private bool _isVisible = true;

    public virtual bool IsSelected
    {
        get { return _isSelected; }
        set
        {
            // The hook runs only when the setter reports a real change, so assigning the same
            // value again does not call it.
            if (this.TrySetAndRaiseIfChanged(ref _isSelected, value))
            {
                OnSelectedChanged(value);
            }
        }
    }

    protected virtual void OnSelectedChanged(bool value)
    { }

    public bool IsActivated
    {
        get { return _isActivated; }
        set { this.RaiseAndSetIfChanged(ref _isActivated, value); }
    }
}
