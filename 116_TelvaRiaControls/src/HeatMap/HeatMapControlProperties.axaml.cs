/*
 * Side panel that shows and edits settings of the heat-map host set in HeatMapHost. Each change of
 * that property runs OnHostChanged, which waits for the host's layout and finds an objects layer.
 * It then fills the layer list, moves the mouse-event subscriptions to that layer, and binds the
 * court, view and zone-template combo boxes two-way. The mouse handlers show the latest click and
 * move info from the objects layer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Markup.Xaml;
using TelvaRia.Controls.HeatMap.Contracts;
using TelvaRia.Controls.HeatMap.Courts;
using TelvaRia.Model.HeatMap.Contracts;
using Pelberia.Common;
using Pelberia.Controls.HeatMap.Contracts;
using Pelberia.HeatMap.Model;

namespace TelvaRia.Controls.HeatMap
{
    public class HeatMapControlProperties : UserControl {
        private ItemsControl layersItemsControl;
        private CheckBox chkNormalizeObjectsLayerPositions;
        private Panel objectsPerCellInfo;
        private ComboBox cboViewType;
        private ComboBox cboZoneTemplateType;
        private ContentControl mouseClickContent;
        private ContentControl mouseMoveContent;
        private ComboBox cboCourtTypes;
        private Panel courtTypesPanel;
        private Panel info;
        private ItemsControl zonesProperties;
        /// <summary>
        /// Layer whose mouse events are handled now, kept so the handlers can be removed when the
        /// host changes.
        /// </summary>
        private IHeatMapLayerUI subscribedObjectsLayer;
        /// <summary>
        /// Kept so the previous view-type and zone-template bindings can be disposed before new
        /// ones are made.
        /// </summary>
        private IDisposable viewTypeBinding;
        private IDisposable zoneTemplateTypeBinding;

        public static readonly StyledProperty<IHeatMapHost> HeatMapHostProperty =
            AvaloniaProperty.Register<HeatMapControlProperties, IHeatMapHost>(nameof(HeatMapHost));

        static HeatMapControlProperties() {
            // Every change of the property, including to null, calls OnHostChanged on the owning
            // instance.
            HeatMapHostProperty.Changed.AddClassHandler<HeatMapControlProperties>((s, e) => s.OnHostChanged());
        }

        public HeatMapControlProperties() {
            InitializeComponent();

            // Each lookup uses the field name as the XAML control name, so renaming a field means
            // renaming the control in the markup.
            layersItemsControl = this.Get<ItemsControl>(nameof(layersItemsControl));

            chkNormalizeObjectsLayerPositions = this.Get<CheckBox>(nameof(chkNormalizeObjectsLayerPositions));
            
            mouseClickContent = this.Get<ContentControl>(nameof(mouseClickContent));
            mouseMoveContent = this.Get<ContentControl>(nameof(mouseMoveContent));

            cboCourtTypes = this.Get<ComboBox>(nameof(cboCourtTypes));
            courtTypesPanel = this.Get<Panel>(nameof(courtTypesPanel));
            info = this.Get<Panel>(nameof(info));
            
            objectsPerCellInfo = this.Get<Panel>(nameof(objectsPerCellInfo));

            cboViewType = this.Get<ComboBox>(nameof(cboViewType));
            cboViewType.ItemsSource = Enum.GetValues(typeof(HeatMapShowType));

            zonesProperties = this.Get<ItemsControl>(nameof(zonesProperties));
            
            cboZoneTemplateType = this.Get<ComboBox>(nameof(cboZoneTemplateType));
            cboZoneTemplateType.ItemsSource = Enum.GetValues(typeof(ZoneTemplateType));
        }

        public string ObjectsLayerName { get; set; }

        public IHeatMapHost HeatMapHost {
            get { return GetValue(HeatMapHostProperty); }
            set { SetValue(HeatMapHostProperty, value); }
        }

        private void InitializeComponent() {
            AvaloniaXamlLoader.Load(this);
        }

        private void OnHostChanged() {
            // A null host, or one that is not a Control, leaves the panel showing its previous
            // state.
            if (!(HeatMapHost is Control c))
                return;

            // Until the host is arranged, the update is retried after the next layout pass by
            // calling this method again.
            if (!c.IsArrangeValid) {
                c.InvokeAfterLayoutUpdated(OnHostChanged);
                return;
            }

            // Guesses a name only when none is set, so a name found for one host is kept for later
            // hosts. The guesses go from most to least specific: contains ObjectsLayer, then
            // starts with Objects, then contains Objects.
            if (string.IsNullOrEmpty(ObjectsLayerName)) {
                var objectsLayer = HeatMapHost.AllLayers.FirstOrDefault(l => l.Name.Contains("ObjectsLayer"));
                if (objectsLayer == null)
                    objectsLayer = HeatMapHost.AllLayers.FirstOrDefault(l => l.Name.StartsWith("Objects"));
                if (objectsLayer == null)
                    objectsLayer = HeatMapHost.AllLayers.FirstOrDefault(l => l.Name.Contains("Objects"));
                if (objectsLayer != null)
                    ObjectsLayerName = objectsLayer.Name;
            }

            layersItemsControl.ItemsSource = HeatMapHost.AllLayers.Select(l => new KeyValuePair<IHeatMapLayer, IHeatMapLayer>(l, l)).ToArray();
            // A layer with the chosen name that does not implement IHeatMapLayerUI counts as not
            // found.
            var heatMapLayerUI = HeatMapHost.AllLayers.FirstOrDefault(l => l.Name == ObjectsLayerName) as IHeatMapLayerUI;
            // Detaching first keeps a repeated call or a new host from leaving handlers attached
            // to an old layer.
            if (subscribedObjectsLayer != null) {
                subscribedObjectsLayer.LayerMouseMove -= objectsLayer_LayerMouseMove;
                subscribedObjectsLayer.LayerMouseClick -= objectsLayer_LayerMouseClick;
                subscribedObjectsLayer = null;
            }
            if (heatMapLayerUI == null) {
                // Without a UI layer the checkbox is set to indeterminate and disabled.
                chkNormalizeObjectsLayerPositions.DataContext = null;
                objectsPerCellInfo.DataContext = null;
                chkNormalizeObjectsLayerPositions.IsChecked = null;
                chkNormalizeObjectsLayerPositions.IsEnabled = false;
            } else {
                chkNormalizeObjectsLayerPositions.IsEnabled = true;
                chkNormalizeObjectsLayerPositions.DataContext = heatMapLayerUI;
                objectsPerCellInfo.DataContext = heatMapLayerUI;

                heatMapLayerUI.LayerMouseMove += objectsLayer_LayerMouseMove;
                heatMapLayerUI.LayerMouseClick += objectsLayer_LayerMouseClick;
                subscribedObjectsLayer = heatMapLayerUI;
            }

            info.DataContext = HeatMapHost;

            var c1 = HeatMapHost.AllLayers.OfType<CourtBackgroundLayer>().FirstOrDefault();
            // Only the first court background layer is bound; the panel hides when the host has
            // none.
            courtTypesPanel.IsVisible = c1 != null;
            if (c1 != null) {
                var availableEnumValue = Enum.GetValues(typeof(CourtBackgroundLayerType));
                cboCourtTypes.ItemsSource = availableEnumValue;

                cboCourtTypes.Bind(ComboBox.SelectedItemProperty, new Binding {
                    Source = c1,
                    Path = "Type",
                    Mode = BindingMode.TwoWay
                });
            }

            viewTypeBinding?.Dispose();
            zoneTemplateTypeBinding?.Dispose();
            viewTypeBinding = zoneTemplateTypeBinding = null;
            // For hosts that are not multi-game, these combos stay unbound once the old bindings
            // are disposed.
            if (HeatMapHost is MultiGameHeatMapControlBase) {
                viewTypeBinding = cboViewType.Bind(ComboBox.SelectedItemProperty, new Binding {
                    Source = HeatMapHost,
                    Path = "HeatMapShowType",
                    Mode = BindingMode.TwoWay
                });
                
                
                zoneTemplateTypeBinding = cboZoneTemplateType.Bind(ComboBox.SelectedItemProperty, new Binding {
                    Source = HeatMapHost,
                    Path = "ZoneTemplateType",
                    Mode = BindingMode.TwoWay
                });
            }

            // Each shooting-zones layer gets its own wrapper, giving a zone item both the layer
            // and the template choices.
            zonesProperties.ItemsSource = HeatMapHost.AllLayers.OfType<ShootingZonesLayer>().Select(l => new ZoneLayerProperties(l)).ToArray();
        }

        private void objectsLayer_LayerMouseClick(object sender, MouseEventHeatMapLayer e) {
            mouseClickContent.Content = e.MouseInfo;
        }

        private void objectsLayer_LayerMouseMove(object sender, MouseEventHeatMapLayer e) {
            mouseMoveContent.Content = e.MouseInfo;
        }

        public class ZoneLayerProperties {
            public ZoneLayerProperties(ShootingZonesLayer layer) {
                Layer = layer;
            }

            public ShootingZonesLayer Layer { get; }

            /// <summary>
            /// Filled once per wrapper, when it is created.
            /// </summary>
            public IEnumerable<ZoneTemplateType> ZoneTemplateTypes { get; } = EnumHelper.GetValues<ZoneTemplateType>(); 
        }
    }
}
