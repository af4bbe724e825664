/*
 * Loads the view's markup, then fills its inner content host with a zone spray chart whose chart
 * type is bound to the data context's visual settings. Two static converters are exposed for
 * bindings: one maps a selection flag to a border brush, the other sums a height with the vertical
 * margins.
 */
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Pelberia.Controls;
using Pelberia.Baseball.Core.ViewModels;

namespace Pelberia.Baseball.App.MultiGame
{
    public sealed partial class MultiGameVisualizationView : UserControl
    {
        private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

        public MultiGameVisualizationView()
        {
            // The markup must load first, because the next line reads Content and casts it to a
            // ContentControl.
            this.InitializeComponent();
            ((ContentControl)this.Content).Content = this.CreateTemplate();
        }

        private Control CreateTemplate()
        {
#pragma warning disable CS0612
#pragma warning disable CS0618
            return new MGZoneSprayView()
                {
                    [!ZoneSprayViewBase.ChartTypeProperty] = new Binding("Model.VisualSettings.ChartType"),
                };
#pragma warning restore CS0612
#pragma warning restore CS0618
        }
        public static IValueConverter SelectionBorderBrush { get; } = new FuncValueConverter<bool, IBrush>(value =>
        {
            // True gives a blue border; false gives a transparent one, which keeps the border's
            // space.
            return new SolidColorBrush(value ? Colors.Blue : Colors.Transparent);
        });

        public static IMultiValueConverter VisualFilterHeight { get; } = new FuncMultiValueConverter<object, double>(values =>
        {
            // Binding order matters: the first value must be the height and the last the margin.
            // For example, 100 with a margin of Top 4 and Bottom 6 yields 110.
            double height = (double)values.FirstOrDefault();
            Thickness margin = (Thickness)values.LastOrDefault();
            return height + margin.Top + margin.Bottom;
        });
    }
}
