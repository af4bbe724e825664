using Avalonia.Controls;
using Pelberia.Baseball.Resources.Core;

namespace Pelberia.Baseball.App;

public partial class TrainingWorkoutGroupInfo : UserControl
{
    public TrainingWorkoutGroupInfo()
    {
        // No DataContext is set here; bindings expect Game and VideoPlayer members.
        this.InitializeComponent();
    }
}
