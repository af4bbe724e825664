/*
 * Builds a user control whose whole layout comes from its XAML markup, which is loaded once in the
 * constructor.
 */
using Avalonia.Markup.Xaml;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls.Primitives;
using Avalonia.Media;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Avalonia.Xaml.Interactivity;
using Avalonia.Xaml.Interactions.Core;
using ReactiveUI;
using Pelberia.Themes.Avalonia.Controls;
using Pelberia.Editor.ViewModel.Tools;

namespace Pelberia.Editor.View.Controls
{
    public partial class JobProgressStats:UserControl
    {
        /// <summary>
        /// Uses AvaloniaXamlLoader at runtime to fill this instance from its XAML.
        /// </summary>
        private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

        public JobProgressStats()
        {
            // Must run before any child control is used, because children exist only after the
            // markup loads.
            InitializeComponent();
        }
    }
}
