/*
 * Shows items placed freely on a canvas rather than in a list. Each container is a
 * PositionListBoxItem, and the bindings and size configured on this control are applied to it when
 * it is created. Content from two optional templates is added to named overlay panels in the
 * control template, behind and in front of the items. A press that nothing else handles can clear
 * the selection.
 */
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;

namespace Pelberia.Controls
{
    public class PositionListBox : ListBox
    {
        /// <summary>
        /// One shared template; each use builds a new Canvas, and it becomes the default items
        /// panel so items can position themselves with Canvas attached properties.
        /// </summary>
        private static readonly ITemplate<Panel> _canvasPanelTemplate = new FuncTemplate<Panel>(() => new Canvas());
        private Panel _backgroundOverlay;
        private Panel _foregroundOverlay;

        public static readonly StyledProperty<IDataTemplate> BackgroundTemplateProperty =
            AvaloniaProperty.Register<PositionListBox, IDataTemplate>(nameof(BackgroundTemplate));
        public static readonly StyledProperty<IDataTemplate> ForegroundTemplateProperty =
            AvaloniaProperty.Register<PositionListBox, IDataTemplate>(nameof(ForegroundTemplate));

        static PositionListBox()
        {
            ItemsPanelProperty.OverrideDefaultValue<PositionListBox>(_canvasPanelTemplate);
        }

        [AssignBinding]
        public IBinding? PositionBinding { get; set; }

        [AssignBinding]
        public IBinding? IsHighlightedBinding { get; set; }

        [AssignBinding]
        public IBinding? IsVisibleBinding { get; set; }

        /// <summary>
        /// Typed as object so it can hold either a binding or a fixed size value;
        /// PrepareContainerOverride tells the two apart.
        /// </summary>
        [AssignBinding]
        public object? ItemSizeBinding { get; set; }

        protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
        {
            base.OnApplyTemplate(e);

            var nameScope = e.NameScope;

            // Find returns null when the control template has no element of that name, and the
            // matching overlay is then skipped.
            _backgroundOverlay = nameScope.Find<Panel>("backgroundOverlay");
            _foregroundOverlay = nameScope.Find<Panel>("foregroundOverlay");

            if (_backgroundOverlay != null && BackgroundTemplate != null)
            {
                // Content is added only here, when the template is applied, so changing
                // BackgroundTemplate or ForegroundTemplate later does not update an overlay that
                // is already built.
                _backgroundOverlay.Children.Add(BackgroundTemplate.BuildWithInheritedDataContext());
            }

            if (_foregroundOverlay != null && ForegroundTemplate != null)
            {
                _foregroundOverlay.Children.Add(ForegroundTemplate.BuildWithInheritedDataContext());
            }
        }

        protected override Control CreateContainerForItemOverride(object? item, int index, object? recycleKey)
        {
            var container = new PositionListBoxItem();

            // Bindings are applied as soon as the container is created, before it is returned to
            // the items control.
            PrepareContainerInternal(container, item);

            return container;
        }

        /// <summary>
        /// Gives code in the same assembly a way to run the same container preparation that derived
        /// classes can override.
        /// </summary>
        internal void PrepareContainerInternal(PositionListBoxItem container, object? item)
        {
            PrepareContainerOverride(container, item);
        }

        protected virtual void PrepareContainerOverride(PositionListBoxItem container, object? item)
        {
            // Each binding is applied only when it is set, so a container keeps its own defaults
            // for the others.
            if (PositionBinding != null)
                container.Bind(PositionListBoxItem.PositionProperty, PositionBinding);

            if (IsHighlightedBinding != null)
                container.Bind(PositionListBoxItem.IsHighlightedProperty, IsHighlightedBinding);

            if (IsVisibleBinding != null)
                container.Bind(Visual.IsVisibleProperty, IsVisibleBinding);

            if (ItemSizeBinding != null)
            {
                if (ItemSizeBinding is IBinding b)
                {
                    container.Bind(PositionListBoxItem.ItemSizeProperty, b);
                }
                else
                {
                    // A non-binding value is stored directly as every container's item size.
                    container.SetValue(PositionListBoxItem.ItemSizeProperty, ItemSizeBinding);
                }
            }
        }

        public IDataTemplate? BackgroundTemplate
        {
            get => GetValue(BackgroundTemplateProperty);
            set => SetValue(BackgroundTemplateProperty, value);
        }

        public IDataTemplate? ForegroundTemplate
        {
            get => GetValue(ForegroundTemplateProperty);
            set => SetValue(ForegroundTemplateProperty, value);
        }

        public bool ClearSelectionOnNonItemClick { get; set; } = false;

        protected override void OnPointerPressed(PointerPressedEventArgs e)
        {
            // The base handler runs first, so a press that it handles, such as one that selects an
            // item, is marked handled and is not cleared below.
            base.OnPointerPressed(e);

            var properties = e.GetCurrentPoint(this).Properties;

            if (properties.IsLeftButtonPressed || properties.IsRightButtonPressed)
            {
                var toggleModifier = e.KeyModifiers.HasFlag(KeyModifiers.Control);
                var rangeModifier = e.KeyModifiers.HasFlag(KeyModifiers.Shift);

                // Holding Ctrl or Shift keeps the selection, so a modified click on empty space
                // does not drop a multi-selection; the press is marked handled only when the
                // selection is cleared.
                if (!e.Handled && ClearSelectionOnNonItemClick && !(toggleModifier || rangeModifier))
                {
                    SelectedItems?.Clear();

                    e.Handled = true;
                }
            }
        }
    }
}
