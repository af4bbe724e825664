/*
 * A content control with a title, pre-footer and footer content slots, and a stretch flag that
 * reshapes the "PART_Grid" grid from its template. When the template is applied, the grid is
 * looked up and laid out for the current flag. Later changes to IsStretched reach the same layout
 * step through a class-wide handler, but only once a template has supplied the grid. Stretched
 * mode lets the second row take the remaining height; otherwise both rows fit their content and
 * the grid is centred.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;

namespace Pelberia.VideoExpress.App.Controls
{
    public class ActionsViewControl : ContentControl
    {
        public static readonly StyledProperty<string> TitleProperty =
          AvaloniaProperty.Register<ActionsViewControl, string>(
              nameof(Title));
        public static readonly StyledProperty<object> PreFooterContentProperty =
            AvaloniaProperty.Register<ActionsViewControl, object>(
                nameof(PreFooterContent));
        public static readonly StyledProperty<object> FooterContentProperty =
            AvaloniaProperty.Register<ActionsViewControl, object>(
                nameof(FooterContent));
        public static readonly StyledProperty<bool> IsStretchedProperty =
            AvaloniaProperty.Register<ActionsViewControl, bool>(
                nameof(IsStretched));

        /// <summary>
        /// The static constructor registers the change handler once for the class, so every
        /// instance reacts to IsStretched changes without subscribing itself.
        /// </summary>
        static ActionsViewControl()
        {
            IsStretchedProperty
                .Changed
                .AddClassHandlerForPropertyValue<ActionsViewControl, bool>(x => x.OnIsStrechedPropertyChanged);
        }

        public string? Title
        {
            get { return GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
        public object PreFooterContent
        {
            get { return GetValue(PreFooterContentProperty); }
            set { SetValue(PreFooterContentProperty, value); }
        }
        public object FooterContent
        {
            get { return GetValue(FooterContentProperty); }
            set { SetValue(FooterContentProperty, value); }
        }
        public bool IsStretched
        {
            get { return GetValue(IsStretchedProperty); }
            set { SetValue(IsStretchedProperty, value); }
        }

        private Grid? _innerGrid;
        protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
        {
            base.OnApplyTemplate(e);
            _innerGrid = e.NameScope.Find<Grid>("PART_Grid");
            UpdateInnerGrid();
        }
        private void OnIsStrechedPropertyChanged(bool oldValue, bool newValue)
        {
            if (oldValue == newValue)
                return;

            // A change that arrives before the template is applied is skipped here, and
            // OnApplyTemplate applies the current value once the grid exists.
            if (_innerGrid == null)
                return;

            UpdateInnerGrid();
        }
        private void UpdateInnerGrid()
        {
            // For example, IsStretched true gives "Auto,*", so the first row fits its content and
            // the second row fills the rest; false gives "Auto,Auto".
            _innerGrid!.RowDefinitions = new RowDefinitions(IsStretched ? "Auto,*" : "Auto,Auto");
            _innerGrid.VerticalAlignment = IsStretched ? VerticalAlignment.Stretch : VerticalAlignment.Center;
        }
    }
}
