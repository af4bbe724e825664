/*
 * Hosts a heat map layer and a list of its items: the constructor loads the XAML, sets the view
 * model as DataContext, gives it the "ObjectsLayer" control, and feeds the "ObjectsListBox" with
 * each layer item wrapped as a key/value pair whose key is null. A click on the layer moves the
 * template item to the clicked logical point.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using ReactiveUI;
using TelvaRia.Controls.HeatMap;
using TelvaRia.Controls.HeatMap.Contracts;
using Pelberia.Controls.HeatMap.Contracts;
using System.Collections.Generic;

namespace TelvaRia.App.Test.HeatMap
{
    public class BasicTestControl : UserControl
    {
        private BasicTestViewModel _viewModel = new BasicTestViewModel();

        public BasicTestControl()
        {
            InitializeComponent();

            DataContext = _viewModel;

            var item = this.Get<HeatMapLayerControl>("ObjectsLayer");
            item.LayerMouseClick += PossitionLayer_LayerMouseClick;
            _viewModel.ObjectsLayer = item;

            var list = this.Get<ItemsControl>("ObjectsListBox");
            list.ItemsSource = item.LayerItems.CreateDerivedCollection(v => new KeyValuePair<object, object>(null, v));
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        private void PossitionLayer_LayerMouseClick(object sender, MouseEventHeatMapLayer e)
        {
            // Setting Point raises a change that the view model passes on to NewItemPointX and
            // NewItemPointY.
            _viewModel.NewItem.Point = e.MouseInfo.LogicalPoint;
        }
    }
}
