/*
 * A Button that carries a header value and two flags, one for showing a sort indicator and one for
 * its direction. They are exposed as Avalonia properties so that templates or styles can bind to
 * them. The shown code only stores these values and sets none of them itself.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using System;

namespace Pelberia.Baseball.Controls
{
    public class HeaderSortButton : Button
    {
        #region Public Properties
        /// <summary>
        /// AddOwner reuses HeaderedContentControl's styled property, so Header shares that
        /// property's identity and default value instead of registering a new one.
        /// </summary>
        public static readonly StyledProperty<Object> HeaderProperty =

        HeaderedContentControl.HeaderProperty.AddOwner<HeaderSortButton>();
        public static readonly DirectProperty<HeaderSortButton, bool> IsSortVisibleProperty =
            AvaloniaProperty.RegisterDirect<HeaderSortButton, bool>(
                nameof(IsSortVisible),
                c => c.IsSortVisible,
                (c,v) => c.IsSortVisible = v );
        public static readonly DirectProperty<HeaderSortButton, bool> IsDescendingProperty =
            AvaloniaProperty.RegisterDirect<HeaderSortButton, bool>(
                nameof(IsDescending),
                c => c.IsDescending,
                (c,v) => c.IsDescending = v);

        /// <summary>
        /// Both flags start false, so no sort indicator shows and the order is not descending until
        /// they are set.
        /// </summary>
        private bool _isDescending = false;
        public bool IsDescending { get => _isDescending; set => SetAndRaise<bool>(IsDescendingProperty, ref _isDescending, value); }

        private bool _isSortVisible = false;
        public bool IsSortVisible { get => _isSortVisible; set => SetAndRaise<bool>(IsSortVisibleProperty, ref _isSortVisible, value); }

        public Object Header
        {
            get => GetValue<Object>(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }
        #endregion

    }
}
