/*
 * Avalonia user control that builds its visual content by loading the matching XAML markup when
 * constructed.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;

namespace Pelberia.Baseball.App.Practice
{
    public partial class TrainingWorkoutGrid : UserControl
    {
        private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

        public TrainingWorkoutGrid()
        {
            // Loading here ensures the XAML-declared child controls exist once the constructor
            // returns.
            InitializeComponent();
        }
    }
}
