/*
 * Loads its layout from the paired XAML during construction and adds nothing else: no properties,
 * stored state or handlers.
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


namespace TelvaRia.App.Views.TagQueryBuilder.PlayTypes
{
    public class PlayTypesSelectionTagView : UserControl
    {
        public PlayTypesSelectionTagView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The constructor's only step; it builds the control's content from markup.
        /// </summary>
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
