/*
 * Attached properties that size a control from its parent's bounds. Setting UpdateFromParentBounds
 * subscribes the control to the Bounds of its logical or templated parent, either at once or as
 * soon as that parent is assigned. Each bounds change recomputes Width and/or Height from the
 * parent size minus BoundsPadding, can square it to the smaller side, and clamps it into the
 * control's Min/Max range. The subscription is kept in a private attached property, which also
 * marks the control as subscribed, and it ends when the control leaves the logical tree.
 */
using System;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;

namespace Pelberia.Controls
{
    public class ControlBoundsHelper : AvaloniaObject
    {
        /// <summary>
        /// Defines the UpdateFromParentBounds property.
        /// </summary>
        public static readonly AttachedProperty<UpdateFromParentBoundsMode> UpdateFromParentBoundsProperty =
            AvaloniaProperty.RegisterAttached<ControlBoundsHelper, Control, UpdateFromParentBoundsMode>("UpdateFromParentBounds");

        /// <summary>
        /// Padding taken off the parent's size before it is applied; Left plus Right reduce the
        /// width and Top plus Bottom reduce the height.
        /// </summary>
        public static readonly AttachedProperty<Thickness> BoundsPaddingProperty =
            AvaloniaProperty.RegisterAttached<ControlBoundsHelper, Control, Thickness>("BoundsPadding");

        /// <summary>
        /// Holds a control's bounds subscription; a non-null value means the control is already
        /// subscribed.
        /// </summary>
        private static readonly StyledProperty<IDisposable?> UpdateFromParentBoundsHelperValueProperty =
            AvaloniaProperty.RegisterAttached<ControlBoundsHelper, Control, IDisposable?>("UpdateFromParentBoundsHelperValue");
        
        /// <summary>
        /// Initializes static members of the <see cref="ControlBoundsHelper"/> class.
        /// </summary>
        static ControlBoundsHelper()
        {
            // Registered once for the class, so it runs for every control whose
            // UpdateFromParentBounds value changes.
            UpdateFromParentBoundsProperty.Changed.Subscribe(UpdateFromParentBoundsChanged);
        }

        #region Bound

        private static void UpdateFromParentBoundsChanged(AvaloniaPropertyChangedEventArgs args)
        {
            var sender = (Control)args.Sender;
            
            // Prevent subscribing twice
            if (sender.GetValue(UpdateFromParentBoundsHelperValueProperty) != null)
            {
                return;
            }
            
            // The mode picks both the parent to follow (logical or templated) and the dimensions
            // to write.
            var mode = (UpdateFromParentBoundsMode)args.NewValue!;
            var parent = GetParent(sender, mode);

            // Parent already initialized
            if (parent != null)
            {
                SubscribeToParentBounds(sender, parent);
                return;
            }

            // No parent yet: watch the same parent property that GetParent reads for this mode,
            // then subscribe once to the first non-null value.
            AvaloniaProperty parentProperty = StyledElement.ParentProperty;
            
            if (mode.HasFlag(UpdateFromParentBoundsMode.UseTemplatedParent))
            {
                parentProperty = StyledElement.TemplatedParentProperty;
            }
            
            // Wait for parent to be initialized
            sender.GetObservable(parentProperty)
                .Where(v => v != null)
                .Take(1)
                .Subscribe(v => SubscribeToParentBounds(sender, (Control)v!));
        }

        private static void SubscribeToParentBounds(Control control, Control parent)
        {
            // Leaving the logical tree completes the bounds stream below through TakeUntil; bounds
            // equal to the default Rect are filtered out.
            var controlDetachedObservable = Observable.FromEventPattern(control, nameof(Control.DetachedFromLogicalTree));

            // Subscribe to the bounds of the parentControl
            var disposable = parent
                .GetObservable(Visual.BoundsProperty)
                .Where(b => b != default)
                .TakeUntil(controlDetachedObservable)
                .Subscribe(b => UpdateValueOnParentBoundsChanged(control));
                
            // Save the subscription to the attached property.
            control.SetValue(UpdateFromParentBoundsHelperValueProperty, disposable);

            // Applies the parent's current bounds directly, even while they still equal the
            // default Rect that the filter above skips.
            UpdateValueOnParentBoundsChanged(control);
        }
        
        /// <summary>
        /// Uses the templated parent when UseTemplatedParent is set and the logical parent
        /// otherwise; returns null while that parent is unassigned.
        /// </summary>
        private static Control? GetParent(Control control, UpdateFromParentBoundsMode mode)
        {
            var parent = (Control?)control.Parent;

            if (mode.HasFlag(UpdateFromParentBoundsMode.UseTemplatedParent))
            {
                parent = (Control?)control.TemplatedParent;
            }

            return parent;
        }

        /// <summary>
        /// Reads mode, parent and padding again on every call, so changes to them take effect at
        /// the next update. Example: a 200x100 parent with padding 10 on every side gives width 180
        /// and height 80; MinOfWidthOrHeight makes both 80; a MinWidth of 100 then sets Width to
        /// 100.
        /// </summary>
        private static void UpdateValueOnParentBoundsChanged(Control control)
        {
            var mode = GetUpdateFromParentBounds(control);
            var parent = GetParent(control, mode);
            var bounds = parent!.Bounds;
            var padding = GetBoundsPadding(control);

            var width = bounds.Width - (padding.Left + padding.Right);
            var height = bounds.Height - (padding.Top + padding.Bottom);
			
            if (mode.HasFlag(UpdateFromParentBoundsMode.MinOfWidthOrHeight))
            {
                width = height = Math.Min(width, height);
            }

            if (mode.HasFlag(UpdateFromParentBoundsMode.Width))
            {
                // MinWidth is tested first, so it wins even when it exceeds MaxWidth; MaxWidth
                // only caps a computed width that is above the minimum.
                if (control.MinWidth > width)
                {
                    control.Width = control.MinWidth;
                }
                else if (width > control.MaxWidth)
                {
                    control.Width = control.MaxWidth;
                }
                else
                {
                    control.Width = width;
                }
            }

            if (mode.HasFlag(UpdateFromParentBoundsMode.Height))
            {

                if (control.MinHeight > height)
                {
                    control.Height = control.MinHeight;
                }
                else if (height > control.MaxHeight)
                {
                    control.Height = control.MaxHeight;
                }
                else
                {
                    control.Height = height;
                }
            }
        }

        public static UpdateFromParentBoundsMode GetUpdateFromParentBounds(AvaloniaObject obj) =>
            obj.GetValue(UpdateFromParentBoundsProperty);

        public static void SetUpdateFromParentBounds(AvaloniaObject obj, UpdateFromParentBoundsMode value) =>
            obj.SetValue(UpdateFromParentBoundsProperty, value);

        public static Thickness GetBoundsPadding(AvaloniaObject obj) =>
            obj.GetValue(BoundsPaddingProperty);

        public static void SetBoundsPadding(AvaloniaObject obj, Thickness value) =>
            obj.SetValue(BoundsPaddingProperty, value);

        #endregion
    }
}
