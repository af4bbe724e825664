using Avalonia.Controls;

namespace Pelberia.Baseball.App.Practice
{
    public partial class TrainingWorkoutGrid : UserControl
    {
        /// <summary>
        /// Sets no DataContext; Sessions and SortCommand bind to the inherited one.
        /// </summary>
        public TrainingWorkoutGrid()
        {
            InitializeComponent();
        }
    }
}
