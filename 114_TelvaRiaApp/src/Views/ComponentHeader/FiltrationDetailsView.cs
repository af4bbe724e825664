/*
 * Loads the filtration details layout and exposes a single bool, ShowSingleTooltip, as a direct
 * property.
 */
namespace TelvaRia.App.Views.ComponentHeader
{
    using Avalonia;
    using Avalonia.Controls;
    using Avalonia.Markup.Xaml;

    public class FiltrationDetailsView : UserControl
    {
        /// <summary>
        /// As a direct property its value lives in _showSingleTooltip; the setter's SetAndRaise
        /// writes the field and raises a change notice only when the value differs.
        /// </summary>
        public static readonly DirectProperty<FiltrationDetailsView, bool> ShowSingleTooltipProperty =
            AvaloniaProperty.RegisterDirect<FiltrationDetailsView, bool>(nameof(ShowSingleTooltip), c => c.ShowSingleTooltip, (c, v) => c.ShowSingleTooltip = v, unsetValue: false);

        private bool _showSingleTooltip = false;

        public FiltrationDetailsView()
        {
            this.InitializeComponent();
        }

        public bool ShowSingleTooltip
        {
            get => _showSingleTooltip;
            set => SetAndRaise(ShowSingleTooltipProperty, ref _showSingleTooltip, value);
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
