/*
 * Shows a multi-game heat map with a picker for its item template. The view model is built after
 * the first layout pass, using a shots loader taken from the Splat locator. The combo box lists
 * the heat map's resource keys that start with "ElementTemplate_", without that prefix. Picking
 * one copies the matching resource into "itemTemplate".
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using TelvaRia.Controls.HeatMap;
using TelvaRia.Data.Services.HeatMap;
using Pelberia.Common;
using Splat;

namespace TelvaRia.App.Test.HeatMap
{
    public class MultigameShotsTest : UserControl
    {
        public MultigameShotsTest()
        {
            InitializeComponent();

            var heatMap = this.Get<MultiGameHeatMapControl>("heatMap");
            this.InvokeAfterLayoutUpdated(() =>
            {
                var viewModel = new MultigameShotsTestViewModel(heatMap, Locator.Current.GetService<IMultiGameShotsLoader>());

                DataContext = viewModel;
            });

            var cboTemplates = this.Get<ComboBox>("cboTemplates");
            var templates = heatMap.Resources.Keys.OfType<string>().Where(v => v.StartsWith("ElementTemplate_")).Select(v => v.Replace("ElementTemplate_", "")).ToArray();

            cboTemplates.Items = templates;
            cboTemplates.GetObservable(SelectingItemsControl.SelectedItemProperty).OfType<string>().Where(v => v != null).Subscribe(v =>
            {
                heatMap.Resources["itemTemplate"] = heatMap.Resources["ElementTemplate_" + v];
            });

            // First throws if no "EllipseCustom" template exists. Selecting it fires the
            // subscription above, which applies this template at startup.
            cboTemplates.SelectedItem = templates.First(v => v == "EllipseCustom");
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
