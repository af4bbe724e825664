/*
 * A ComboBox with watermark text, a loading flag and a member selector that decides how each item
 * is shown. It uses the ComboBox style and attaches a DropDownHelper when constructed. Once in the
 * logical tree it attaches a default TextSearch, unless one is already set or SetTextSearch is
 * false. A pointer release that did not follow a press on this control is marked handled before
 * the base class sees it.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.LogicalTree;
using System.Reactive;

namespace Pelberia.Controls
{
    public class WatermarkDropDown : ComboBox, ISupportMemberSelector
    {
        /// <summary>
        /// Reuses MemberSelector.ValueProperty with this control as an additional owner.
        /// </summary>
        public static readonly StyledProperty<IMemberSelector> MemberSelectorProperty =
            Avalonia.Controls.MemberSelector.ValueProperty.AddOwner<WatermarkDropDown>();

        public static readonly StyledProperty<string> WatermarkProperty =
            AvaloniaProperty.Register<WatermarkDropDown, string>(nameof(Watermark));

        public static readonly DirectProperty<WatermarkDropDown, bool> IsLoadingProperty =
            AvaloniaProperty.RegisterDirect<WatermarkDropDown, bool>(nameof(IsLoading),
            (c) => c.IsLoading, (c, v) => c.IsLoading = v);

        private bool _isLoading;
        private bool _hasPressed;

        /// <summary>
        /// True for a real value and false for null or AvaloniaProperty.UnsetValue; NullToTrueBool
        /// gives the inverse.
        /// </summary>
        public static readonly IValueConverter NullToFalseBool = new FuncValueConverter<object, bool>(
                (value) => value != null && value != AvaloniaProperty.UnsetValue);

        public static readonly IValueConverter NullToTrueBool = new FuncValueConverter<object, bool>(
                (value) => value == null || value == AvaloniaProperty.UnsetValue);

        public IMemberSelector MemberSelector
        {
            get => GetValue(MemberSelectorProperty);
            set => SetValue(MemberSelectorProperty, value);
        }

        public string Watermark
        {
            get => GetValue(WatermarkProperty);
            set => SetValue(WatermarkProperty, value);
        }

        public bool IsLoading
        {
            get => _isLoading;
            set => SetAndRaise(IsLoadingProperty, ref _isLoading, value);
        }

        /// <summary>
        /// Subclasses can set this to false to keep the automatic TextSearch from being attached.
        /// </summary>
        protected bool SetTextSearch { get; set; } = true;
        static WatermarkDropDown()
        {
            // Each item is shown by the member the selector picks (Avalonia 11 would show its ToString),
            // unless the markup gives the items a template of its own.
            MemberSelectorProperty.Changed.AddClassHandler<WatermarkDropDown>((d, e) =>
            {
                // The template captures the selector present at this change, and an ItemTemplate
                // set earlier is kept.
                if (d.MemberSelector is { } selector && d.ItemTemplate == null)
                    d.ItemTemplate = new FuncDataTemplate<object>((item, _) => new TextBlock { Text = selector.Select(item)?.ToString() });
            });
        }

        protected override Type StyleKeyOverride => typeof(ComboBox);

        public WatermarkDropDown()
        {
            DropDownHelper.SetInfo(this, new DropDownHelper());
        }

        protected override void OnAttachedToLogicalTree(LogicalTreeAttachmentEventArgs e)
        {
            base.OnAttachedToLogicalTree(e);

            var textSearch = TextSearch.GetTextSearch(this);
            // An existing TextSearch, such as one set in markup, is kept; reattaching does not
            // replace it.
            if (textSearch == null && SetTextSearch)
            {
                TextSearch.SetTextSearch(this, new TextSearch
                {
                });
            }
        }


        protected override void OnPointerPressed(PointerPressedEventArgs e)
        {
            _hasPressed = true;
            base.OnPointerPressed(e);
        }

        protected override void OnPointerReleased(PointerReleasedEventArgs e)
        {
            // A release is handled only when no press on this control preceded it; the flag then
            // resets for the next click.
            e.Handled = !_hasPressed;
            _hasPressed = false;
            base.OnPointerReleased(e);
        }
    }
}
