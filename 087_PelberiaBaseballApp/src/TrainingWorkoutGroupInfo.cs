/*
 * A user control whose whole content comes from its XAML markup, loaded when constructed.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;
using Pelberia.Baseball.Resources.Core;

namespace Pelberia.Baseball.App;

public partial class TrainingWorkoutGroupInfo : UserControl
{
    /// <summary>
    /// Fills this instance from the markup paired with its class.
    /// </summary>
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public TrainingWorkoutGroupInfo()
    {
        this.InitializeComponent();
    }
}
