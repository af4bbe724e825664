/*
 * Reactive model of one heat map object, where each property setter raises a notification only
 * when the value actually changes. The view model relies on these notifications to track
 * IsSelected and to pass on Point and Color changes.
 */
using Avalonia;
using Avalonia.Media;
using ReactiveUI;

namespace TelvaRia.App.Test.HeatMap
{
    public class Item : ReactiveObject
    {
        private Point _point;
        private IBrush _Color;
        private double _Size;
        private string _CellType;
        private string _CellGroup;
        private bool _IsSelected;

        public Point Point
        {
            get { return _point; }
            set { this.RaiseAndSetIfChanged(ref _point, value); }
        }

        public IBrush Color
        {
            get { return _Color; }
            set { this.RaiseAndSetIfChanged(ref _Color, value); }
        }

        public double Size
        {
            get { return _Size; }
            set { this.RaiseAndSetIfChanged(ref _Size, value); }
        }

        public string CellType
        {
            get { return _CellType; }
            set { this.RaiseAndSetIfChanged(ref _CellType, value); }
        }

        public string CellGroup
        {
            get { return _CellGroup; }
            set { this.RaiseAndSetIfChanged(ref _CellGroup, value); }
        }

        public bool IsSelected
        {
            get { return _IsSelected; }
            set { this.RaiseAndSetIfChanged(ref _IsSelected, value); }
        }

        /// <summary>
        /// Writes the backing fields directly, so the new item raises no notifications while it is
        /// built. The brush reference is shared, not copied, and IsSelected is copied as well, so
        /// cloning a selected item gives a selected item.
        /// </summary>
        public Item Clone()
        {
            return new Item
            {
                _point = _point,
                _Color = _Color,
                _Size = _Size,
                _CellType = _CellType,
                _CellGroup = _CellGroup,
                _IsSelected = _IsSelected
            };
        }
    }
}
