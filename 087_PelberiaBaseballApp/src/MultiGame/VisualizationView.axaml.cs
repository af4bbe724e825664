/*
 * Loads the view's markup, then fills its root content control with a code-built MGZoneSprayView
 * whose chart type follows the data context's Model.VisualSettings.ChartType. Two static
 * converters serve XAML bindings: selection border colour and filter panel height.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Media;
using Avalonia.Markup.Xaml;
using Pelberia.Baseball.App.MultiGame.VisualFilter;
using Pelberia.Baseball.Core.ViewModels.MultiGame;
using Pelberia.Controls;
using System.Linq;
using Avalonia.Media.Immutable;

namespace Pelberia.Baseball.App.MultiGame
{
    public sealed partial class VisualizationView : UserControl
    {
        private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

        public VisualizationView()
        {
            // Must run first: Content only holds the ContentControl once the markup has loaded.
            InitializeComponent();

            (Content as ContentControl).Content = CreateTemplate(null);
        }

        #region Methods (2)

        // Private Methods (1) 

        private Control CreateTemplate(Control c)
        {
            // The binding has no explicit source, so it resolves against the inherited
            // DataContext.
            var mgZoneSprayBinding = new Binding("Model.VisualSettings.ChartType");
            var mgZoneSprayView = new MGZoneSprayView();
            mgZoneSprayView.Bind(MGZoneSprayView.ChartTypeProperty, mgZoneSprayBinding);

            return mgZoneSprayView;
        }

        /// <summary>
        /// True gives an opaque blue brush, false a transparent one.
        /// </summary>
        public static IValueConverter SelectionBorderBrush { get; } = new FuncValueConverter<bool, IBrush>(value => new SolidColorBrush(value ? Colors.Blue : Colors.Transparent, 1));
        
		/// <summary>
		/// Expects a double first and a Thickness last; 200 with top 5 and bottom 5 yields 210.
		/// </summary>
		public static IMultiValueConverter VisualFilterHeight { get; } = new FuncMultiValueConverter<object, double>(values => (double)values.FirstOrDefault() + ((Thickness)values.LastOrDefault()).Top + ((Thickness)values.LastOrDefault()).Bottom);

        #endregion Methods
    }
}
