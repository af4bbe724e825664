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

using TelvaRia.Controls.Panels;
using TelvaRia.Core.ViewModels.ReportGrid.Tags;
using Pelberia.Avalonia.Helpers;
using Pelberia.Avalonia.Presenters;
using TelvaRia.App.Controls.Behaviors;
using TelvaRia.App.Controls;
using Pelberia.Avalonia.Collections;
using Pelberia.Avalonia.Controls;
using TelvaRia.Core.ViewModels.ReportGrid;
using TelvaRia.Core.ViewModels;
using TelvaRia.Core.ViewModels.Shared;
using TelvaRia.Model.Enums;
using Pelberia.Avalonia.ViewModels;
using TelvaRia.Controls.Converters;
using Pelberia.Common;
using Pelberia.ViewModels;
using Pelberia.Views;

namespace TelvaRia.App.Views.TagQueryBuilder
{
    /// <summary>
    /// Navigation view for TagQueryBuilderViewModel through the generic base class. It has no code
    /// of its own apart from the markup load.
    /// </summary>
    public class TagQueryBuilderView : NavigationViewBase<TagQueryBuilderViewModel>
    {
        public TagQueryBuilderView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Loads the paired XAML. Without this call the view renders empty, and nothing in the
        /// markup can bind.
        /// </summary>
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
