/*
 * A user control with no code behaviour: the constructor loads the matching XAML, and everything
 * it displays or binds is declared there.
 */
#pragma warning disable CS1591, CS0169, CS0414, CS0649
using Avalonia;
using Avalonia.Animation;
using Avalonia.Animation.Easings;
using Avalonia.Controls;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Styling;


namespace TelvaRia.App.Views.TagQueryBuilder
{
    public class PelberiaTagsSelectionView : UserControl
    {
        public PelberiaTagsSelectionView()
        {
            this.InitializeComponent();
        }
        /// <summary>
        /// Fills this instance from its markup; called only by the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
