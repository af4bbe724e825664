/*
 * Lets the user drag a control inside a container by moving its TranslateTransform, kept within a
 * bounding box. A pointer press records where on the control it was grabbed. Each move while
 * pressed turns the pointer position in Container into a new offset, and SetRenderTransform limits
 * that offset to BoundingBox and applies it. The result is written to the two-way
 * UserPreferredPosition. SetPosition reapplies either that stored position or the current offset
 * on attach and whenever BoundingBox or UserPreferredPosition changes.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Media;
using Avalonia.Xaml.Interactivity;

namespace Pelberia.Themes.Avalonia.Behaviors
{
    public class DraggableBehavior : Behavior<Control>
    {
        public static readonly StyledProperty<Control> ContainerProperty =
            AvaloniaProperty.Register<DraggableBehavior, Control>(nameof(Container));

        public static readonly StyledProperty<Size> BoundingBoxProperty =
            AvaloniaProperty.Register<DraggableBehavior, Size>(nameof(BoundingBox));

        /// <summary>
        /// Two-way by default, so a dragged position flows back to a bound source and a position
        /// set from the source is applied through SetPosition.
        /// </summary>
        public static readonly StyledProperty<(double X, double Y)?> UserPreferredPositionProperty =
            AvaloniaProperty.Register<DraggableBehavior, (double X, double Y)?>(
                nameof(UserPreferredPosition), defaultBindingMode: BindingMode.TwoWay);

        public (double X, double Y)? UserPreferredPosition
        {
            get => GetValue(UserPreferredPositionProperty);
            set => SetValue(UserPreferredPositionProperty, value);
        }

        static DraggableBehavior()
        {
            BoundingBoxProperty.Changed.AddClassHandler<DraggableBehavior>(OnBoundsChanged);
            UserPreferredPositionProperty.Changed.AddClassHandler<DraggableBehavior>(UserPreferredPositionChanged);
        }

        private static void UserPreferredPositionChanged(DraggableBehavior sender, AvaloniaPropertyChangedEventArgs args)
        {
            sender?.SetPosition();
        }

        private static void OnBoundsChanged(AvaloniaObject sender, AvaloniaPropertyChangedEventArgs args)
        {
            (sender as DraggableBehavior)?.SetPosition();
        }

        /// <summary>
        /// With RememberUserPreferredPosition set and a stored position, that position wins;
        /// otherwise the current offset is applied again so it is re-limited against a changed
        /// BoundingBox.
        /// </summary>
        protected virtual void SetPosition()
        {
            if (RememberUserPreferredPosition)
            {
                if (UserPreferredPosition.HasValue)
                {
                    SetRenderTransform(UserPreferredPosition.Value.X,
                        UserPreferredPosition.Value.Y);
                    return;
                }
            }

            SetRenderTransform(Transform.X, Transform.Y);
        }

        public Control Container
        {
            get => GetValue(ContainerProperty);
            set => SetValue(ContainerProperty, value);
        }

        public Size BoundingBox
        {
            get => GetValue(BoundingBoxProperty);
            set => SetValue(BoundingBoxProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            if (AssociatedObject == null)
            {
                return;
            }

            AssociatedObject.PointerPressed += OnPointerPressed;
            AssociatedObject.PointerReleased += OnPointerReleased;
            AssociatedObject.PointerMoved += OnPointerMoved;

            SetPosition();
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            if (AssociatedObject == null)
            {
                return;
            }

            AssociatedObject.PointerPressed -= OnPointerPressed;
            AssociatedObject.PointerReleased -= OnPointerReleased;
            AssociatedObject.PointerMoved -= OnPointerMoved;
        }

        private bool _isPressed = false;
        private Point _positionInContainer = new Point();

        private void OnPointerPressed(object sender, PointerPressedEventArgs e)
        {
            _isPressed = true;
            // Stores the grab point, which is the pointer position in Container minus the current
            // offset; for example, pointer (150, 80) with offset (100, 50) gives (50, 30).
            _positionInContainer = e.GetPosition(Container);
            if (Transform == null)
            {
                return;
            }

            _positionInContainer =
                new Point(_positionInContainer.X - Transform.X,
                    _positionInContainer.Y - Transform.Y);
        }

        private void OnPointerReleased(object sender, PointerReleasedEventArgs e)
        {
            _isPressed = false;
        }

        private void OnPointerMoved(object sender, PointerEventArgs e)
        {
            if (AssociatedObject == null)
            {
                return;
            }

            if (!_isPressed)
            {
                return;
            }

            if (Container == null)
            {
                return;
            }

            var point = e.GetPosition(Container);
            // Keeps the grab point under the pointer: with grab point (50, 30), a pointer at (200,
            // 90) gives offset (150, 60) before limiting.
            var offsetX = point.X - _positionInContainer.X;
            var offsetY = point.Y - _positionInContainer.Y;
            SetRenderTransform(offsetX, offsetY);
            // Stores the limited offset; this write fires UserPreferredPositionChanged, which
            // applies the same values once more.
            UserPreferredPosition = (Transform.X, Transform.Y);
        }

        protected void SetRenderTransform(double offsetX, double offsetY)
        {
            if (AssociatedObject == null)
            {
                return;
            }

            if (Container == null)
            {
                return;
            }

            // Only the size of this rectangle is used below, so the translation does not change
            // the limits.
            var rect = AssociatedObject.Bounds.Translate(new Vector(offsetX, offsetY));

            var boundingBox = BoundingBox;
            // Each offset is passed to Clamp with 0 and the box size minus the control size; for
            // example, a 400-wide box and a 100-wide control give X the range 0 to 300.
            offsetX = offsetX.Clamp(0, boundingBox.Width - rect.Width);
            offsetY = offsetY.Clamp(0, boundingBox.Height - rect.Height);

            Transform = new TranslateTransform(offsetX, offsetY);
            AssociatedObject.RenderTransform = Transform;
        }

        /// <summary>
        /// Current offset, starting at (0, 0); a new transform replaces it on every applied move.
        /// </summary>
        private TranslateTransform Transform { get; set; } = new TranslateTransform(0, 0);

        /// <summary>
        /// When false, SetPosition ignores UserPreferredPosition and keeps the current offset.
        /// </summary>
        public bool RememberUserPreferredPosition { get; set; } = true;
    }
}
