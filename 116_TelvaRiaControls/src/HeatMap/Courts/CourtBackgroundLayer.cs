/*
 * A heat map layer that shows the court drawing matching its Type, swapping the Grid-based court
 * among its children when the type changes. A change of Type resets every position grid cell,
 * rebuilds this layer's background, then runs InitializeUI on every layer of the host. The last
 * court built and its type are remembered. A repeated preparation with the same Type therefore
 * does nothing beyond the base class.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using TelvaRia.Controls.HeatMap.Courts.Basketball;
using Pelberia.Controls.HeatMap.Contracts;
using Pelberia.HeatMap.Model;

namespace TelvaRia.Controls.HeatMap.Courts
{
    public class CourtBackgroundLayer : HeatMapLayerControl
    {
        public static readonly StyledProperty<CourtBackgroundLayerType> TypeProperty =
            AvaloniaProperty.Register<CourtBackgroundLayer, CourtBackgroundLayerType>(nameof(Type));

        static CourtBackgroundLayer()
        {
            // The handler is registered once for the class, so every instance reacts to Type
            // changes through OnTypeChanged.
            TypeProperty.Changed.AddClassHandler<CourtBackgroundLayer>((s, v) => s.OnTypeChanged());
        }

        public static Panel CreateBackgroundForType(CourtBackgroundLayerType type)
        {
            Panel cb = null;

            switch (type)
            {
                case CourtBackgroundLayerType.NBA:
                    cb = new NBACourt();
                    break;
                case CourtBackgroundLayerType.CM:
                    cb = new CMCourt();
                    break;
                case CourtBackgroundLayerType.CW:
                    cb = new CWCourt();
                    break;
                case CourtBackgroundLayerType.FIBA:
                    cb = new FIBACourt();
                    break;
                case CourtBackgroundLayerType.FIBA2009:
                    cb = new FIBACourt2009();
                    break;
                default:
                    // Any enum value not listed here throws NotSupportedException, including a
                    // value cast from an unlisted number.
                    throw new NotSupportedException($"Create court background for type {type} is not supported yet!");
            }

            return cb;
        }

        public CourtBackgroundLayerType Type
        {
            get => GetValue(TypeProperty);
            set => SetValue(TypeProperty, value);
        }

        #region LIFECYCLE

        private void OnTypeChanged()
        {
            // Without a Host, a Type change does nothing more; the new court appears only when
            // PrepareInitializeUI next runs.
            if (Host != null)
            {
                // Reset possition grid
                foreach (var cell in this.PossitionGrid.AllCells)
                {
                    // Cell types and groups from the previous court are cleared before the new
                    // court is prepared, so none of them carry over.
                    cell.CellType = string.Empty;
                    cell.CellGroup = string.Empty;
                    cell.IsEnabled = true;
                }

                // Preapre me
                PrepareInitializeUI();

                // Initialize all layers again
                foreach (IHeatMapLayer layer in Host.AllLayers)
                {
                    // This runs after the background swap, so each layer initializes against the
                    // new court.
                    layer.InitializeUI();
                }
            }
        }

        private Panel _lastbackground = null;
        private CourtBackgroundLayerType? _lastbackgroundType = null;

        public override void PrepareInitializeUI()
        {
            base.PrepareInitializeUI();

            // Builds a court on the first call, when no type is remembered yet, and again whenever
            // Type differs from the last one built.
            if (!_lastbackgroundType.HasValue || Type != _lastbackgroundType.Value)
            {
                if (_lastbackground != null)
                {
                    Children.Remove(_lastbackground);
                }

                Panel background = CreateBackgroundForType(Type);
                Children.Add(background);
                _lastbackground = background;
                _lastbackgroundType = Type;

                ProcessMetadataOfElement(background);
            }
        }

        public override void InitializeUI()
        {
            base.InitializeUI();
        }

        #endregion

    }
}
