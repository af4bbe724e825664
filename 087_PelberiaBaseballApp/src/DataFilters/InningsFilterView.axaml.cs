/*
 * Avalonia view for the innings data filter view model, which loads its XAML markup when
 * constructed and shares a converter that shows integer ranges as text.
 */
using System;

using Avalonia;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml;

using Pelberia.Views;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Model;

namespace Pelberia.Baseball.App.DataFilters
{
    public sealed partial class InningsFilterView : NavigationViewBase<InningsDataFilterViewModel>
    {
        /// <summary>
        /// Joins the minimum, a hyphen and the maximum, so a range from 1 to 9 shows as "1-9".
        /// </summary>
        public static readonly IValueConverter RangeToStringConverter = new FuncValueConverter<global::Pelberia.Baseball.Model.Range<int>, string>(value => value.Minimum + "-" + value.Maximum);

        private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

        public InningsFilterView() : base()
        {
            InitializeComponent();
        }
    }
}
