/*
 * Leaderboards view that exposes OrderedColumnKeys, a list of column keys that can be bound
 * two-way. The constructor loads the XAML, finds the grid named "DataGrid", and passes it with
 * this property and its name to SetupColumnsOrderInfoSync.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using TelvaRia.App.Extensions;
using TelvaRia.Core.ViewModels.Leaderboards;
using Pelberia.Views;
using System.Collections.Generic;

namespace TelvaRia.App.Views.Leaderboards
{
    public class LeaderboardsView : NavigationViewBase<LeaderboardsViewModel>
    {
        private IReadOnlyCollection<string> _orderedColumnKeys;

        /// <summary>
        /// The binding mode defaults to TwoWay, so a binding writes changes back to its source
        /// without stating the mode.
        /// </summary>
        public static readonly DirectProperty<LeaderboardsView, IReadOnlyCollection<string>> OrderedColumnKeysProperty =
            AvaloniaProperty.RegisterDirect<LeaderboardsView, IReadOnlyCollection<string>>(nameof(OrderedColumnKeys),
                                                                                           c => c.OrderedColumnKeys,
                                                                                           (c, v) => c.OrderedColumnKeys = v,
                                                                                           defaultBindingMode: Avalonia.Data.BindingMode.TwoWay);

        public IReadOnlyCollection<string> OrderedColumnKeys
        {
            get { return _orderedColumnKeys; }
            // SetAndRaise stores the value and raises a change notification only when the new
            // value differs from the stored one.
            set { SetAndRaise(OrderedColumnKeysProperty, ref _orderedColumnKeys, value); }
        }

        public LeaderboardsView()
        {
            InitializeComponent();

            // This must run after InitializeComponent, because the grid exists only once the XAML
            // is loaded.
            var dataGrid = this.FindControl<DataGrid>("DataGrid");
            this.SetupColumnsOrderInfoSync(OrderedColumnKeysProperty, dataGrid, nameof(OrderedColumnKeys));
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
