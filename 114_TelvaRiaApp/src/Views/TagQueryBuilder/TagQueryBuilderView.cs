/*
 * A view typed to TagQueryBuilderViewModel through its NavigationViewBase base class; the class
 * itself only loads its XAML, so any view-model wiring comes from that base or from the markup.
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

using TelvaRia.Core.ViewModels.ReportGrid.Tags;
using TelvaRia.Core.ViewModels.ReportGrid;
using TelvaRia.Core.ViewModels;
using TelvaRia.Controls.Converters;
using Pelberia.Common;
using Pelberia.Views;

namespace TelvaRia.App.Views.TagQueryBuilder
{
    public class TagQueryBuilderView : NavigationViewBase<TagQueryBuilderViewModel>
    {
        public TagQueryBuilderView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Loads the markup into this instance during construction.
        /// </summary>
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
