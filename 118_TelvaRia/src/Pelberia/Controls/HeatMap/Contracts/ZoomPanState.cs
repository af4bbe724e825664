/*
 * Holds a zoom and pan state as observable properties. Each setter goes through ReactiveUI's
 * RaiseAndSetIfChanged, which stores the value and raises a change notification only when it
 * differs from the current one. This class does not clamp Scale between MinimumScale and
 * MaximumScale, and it does not keep ZoomRect in step with Scale and Offset; those relations
 * depend on whoever sets them.
 */
using Avalonia;
using ReactiveUI;
using Pelberia.Controls.HeatMap;

namespace Pelberia.Controls.HeatMap.Contracts
{
    public class ZoomPanState: ReactiveObject
    {
        public ZoomPanState()
        {

        }


        private double _scale;
        public double Scale
        {
            get { return _scale; }
            set { this.RaiseAndSetIfChanged(ref _scale, value); }
        }

        private double _maximumscale;
        public double MaximumScale
        {
            get { return _maximumscale; }
            set { this.RaiseAndSetIfChanged(ref _maximumscale, value); }
        }


        private double _minimumscale;
        public double MinimumScale
        {
            get { return _minimumscale; }
            set { this.RaiseAndSetIfChanged(ref _minimumscale, value); }
        }

        private Point _offset;
        public Point Offset
        {
            get { return _offset; }
            set { this.RaiseAndSetIfChanged(ref _offset, value); }
        }

        

        private Rect _zoomRect;
        public Rect ZoomRect
        {
            get { return _zoomRect; }
            set { this.RaiseAndSetIfChanged(ref _zoomRect, value); }
        }




    }
}
