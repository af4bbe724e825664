/*
 * Places test data items on a heat-map grid and works out where each one is drawn. Items live in
 * one reactive list, and the add and delete commands edit that list. Every add, every position
 * change and every toggle of NormalizePosition feeds UpdataItemPositionState. That method maps
 * unit coordinates to a grid cell, then picks a display cell no other item holds, or spreads items
 * around the shared cell middle. The constructor sets the grid input settings and subscribes
 * before adding the starting items, so those items are placed with the final grid.
 */
using ReactiveUI;
using Pelberia.Common;
using Pelberia.Core.HeatMap;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Input;
using Avalonia;
using Avalonia.Media;
using Pelberia.Baseball.UIModel.HeatMap;

namespace Pelberia.Baseball.App.Test
{
    public class SprayHMGridTestViewModel : ViewModelBase
    {
        private ReactiveList<DataItem> _items = new ReactiveList<DataItem>();

        private HMGrid _possitionGrid = new HMGrid();

        public object[] SizeIndexesDimensions { get; } = new[]
        {
            new Avalonia.Collections.AvaloniaList<double>(),
            new Avalonia.Collections.AvaloniaList<double> { 2, 2 },
            new Avalonia.Collections.AvaloniaList<double> { 6, 6 },
            new Avalonia.Collections.AvaloniaList<double> { 10, 10 },
            new Avalonia.Collections.AvaloniaList<double> { 2, 4, 10, 4 },
        };

        private static IBrush FromColor(Color c) => new SolidColorBrush(c);

        private static IBrush[] _colorSet1 = new[]
        {
            Colors.Red, Colors.OrangeRed, Colors.Orange, Colors.YellowGreen, Colors.Green
        }.Select(c => new SolidColorBrush(c)).ToArray();

        private static IBrush[] _colorSet2 = new[]
       {
            Colors.AliceBlue, Colors.LightBlue, Colors.Blue, Colors.BlueViolet, Colors.DarkBlue
        }.Select(c => new SolidColorBrush(c)).ToArray();

        public Dictionary<string, IBrush[]> ColorSets { get; } = new Dictionary<string, IBrush[]>
        {
            { "Colors Green ot Red", _colorSet1 },
            { "Blue colors", _colorSet2 },
        };

        private IBrush[] _brushes;

        private int _colorSetIndex;

        public ReactiveList<DataItem> Items { get => _items; set => _items = value; }
        public HMGrid HMGrid => _possitionGrid;
        public IBrush[] Brushes { get => _brushes; set => this.RaiseAndSetIfChanged(ref _brushes, value); }

        public int[] SizeIndexes { get; } = Enumerable.Range(0, 5).ToArray();

        public int[] TypeIndexes { get; } = Enumerable.Range(0, 5).ToArray();

        /// <summary>
        /// Setting the index also replaces Brushes with the color set at that position in
        /// ColorSets' enumeration, so index 1 selects the blue set.
        /// </summary>
        public int ColorSetIndex
        {
            get => _colorSetIndex; set
            {
                this.RaiseAndSetIfChanged(ref _colorSetIndex, value);
                Brushes = ColorSets.ElementAt(ColorSetIndex).Value;
            }
        }

        private bool _normalizePosition = true;

        private DataItem _selectedItem;
        private bool _showPositionGrid = true;

        public SprayHMGridTestViewModel()
        {
            // The command is enabled only while an item is selected.
            DeleteCommand = ReactiveCommandFactory.ToCommand<object>(this.WhenAnyValue(t => t.SelectedItem, selector: v => v != null), o =>
            {
                // A parameter that is not a numeric string removes one item.
                int count = int.TryParse(o as string, out var num) ? num : 1;
                var index = Items.IndexOf(SelectedItem);
                // If the run would go past the end, removal restarts at index 0 and the count is
                // capped at the list size. With 5 items, selection at 3 and count 3, the first
                // three items are removed.
                if (index + count > Items.Count)
                {
                    index = 0;
                    if (count > Items.Count)
                    {
                        count = Items.Count;
                    }
                }

                Items.RemoveRange(index, count);
                SelectedItem = Items.FirstOrDefault();

                // Remaining items are placed again because deleted items no longer hold their
                // display cells.
                foreach (var item in Items)
                {
                    UpdataItemPositionState(item);
                }
            });

            AddCommand = ReactiveCommand.Create<object>(o =>
            {
                int count = int.TryParse(o as string, out var num) ? num : 1;

                for (int i = 0; i < count; i++)
                {
                    // A new item copies the selected item's type, size and position, so repeated
                    // adds stack items on one point and exercise the collision handling.
                    var item = new DataItem(this)
                    {
                        TypeIndex = 0,
                        SizeIndex = 0,
                        Position = new Point(0, 0),
                    };

                    if (SelectedItem != null)
                    {
                        item.TypeIndex = SelectedItem.TypeIndex;
                        item.SizeIndex = SelectedItem.SizeIndex;
                        item.Position = SelectedItem.Position;
                    }

                    Items.Add(item);

                    // Only the last item added becomes selected, which makes the next add copy
                    // from it.
                    if (i == count - 1)
                    {
                        SelectedItem = item;
                    }
                }
            });

            ColorSetIndex = 0;
            // Unit bounds span x from -50 to 50 and y from -8 to 92, mapped into a 300 by 300
            // pixel area with 20 padding.
            _possitionGrid.InputSettings = new HMGridInputSettings(26, 26, new Rect(0, 0, 300, 300),
                padding: new Thickness(20), boundsInUnits: new Rect(-50, -8, 100, 100), unitsInVisualXY: false);
            // ItemChanged only reports property changes of list members while change tracking is
            // on.
            Items.ChangeTrackingEnabled = true;

            Items.ItemChanged.Subscribe(v =>
            {
                UpdataItemPositionState(v.Sender, v.PropertyName);
            });

            Items.ItemsAdded.Subscribe(v =>
            {
                UpdataItemPositionState(v);
            });

            this.ObservableForProperty(v => v.NormalizePosition).Subscribe(v =>
            {
                // All display cells are cleared before any item is placed again, so earlier claims
                // do not block cells as items are handed out in list order.
                foreach (var item in Items)
                {
                    item.VisualCell = null;
                }      

                foreach (var item in Items)
                {
                    UpdataItemPositionState(item);
                }
            });

            Items.AddRange(Enumerable.Range(0, 5).Select(i => new DataItem(this)
            {
                TypeIndex = i,
                SizeIndex = i,
                Position = new Point((i % 2 == 0 ? -1 : 1) * i / 2 * 10, 50 + i * 5),
                EndPosition = new Point(0, 0),
            }));
        }

        private void UpdataItemPositionState(DataItem item, string propertyChangedName = null)
        {
            // A null property name forces a full update. Changes to other properties leave the
            // placement as it is.
            if (propertyChangedName != null && propertyChangedName != nameof(DataItem.Position) && propertyChangedName != nameof(DataItem.EndPosition))
            {
                return;
            }

            var realPosition = _possitionGrid.FromUnitsToPixels(item.Position);
            item.Cell = _possitionGrid.GetCellForPoint(realPosition);
            item.VisualCell = _possitionGrid.FindClosestCell(item.Cell, c =>
            {
                // A cell is accepted only if no other item already shows in it.
                if (Items.Any(it => it != item && it.VisualCell == c))
                {
                    return false;
                }

                return true;
            });

            Point visualPosition;
            if (!NormalizePosition)
            {
                visualPosition = realPosition;
            }
            else if (item.VisualCell is not null)
            {
                visualPosition = item.VisualCell.Middle;
            }
            else
            {
                // When no free cell comes back, the item shares its own cell and is pushed out
                // from the middle in 5 pixel steps.
                item.VisualCell = item.Cell;
                // Counts other items in the cell, then subtracts one. With no other item, count is
                // -1, which gives index -1, group 1 and no offset.
                var count = Items.Count(it => item != it && it.VisualCell == item.VisualCell);
                count--;
                int windowSize = 8;
                // Eight slots form a ring around the middle. Each later round of eight moves 5
                // pixels further out. With two other items, count is 1, giving an offset of (-5,
                // 0). With nine, count is 8, giving index 0, group 2 and an offset of (10, 0).
                var index = count < windowSize ? count : count % windowSize;
                var windowGroup = count / windowSize + 1;
                var sumx = index switch
                {
                    0 or 4 or 6 => 1,
                    1 or 5 or 7 => -1,
                    _ => 0,
                };

                var sumy = index switch
                {
                    2 or 6 => -1,
                    3 or 4 or 5 => 1,
                    7 => -1,
                    _ => 0,
                };

                visualPosition = item.VisualCell.Middle + new Point(sumx * windowGroup * 5, sumy * windowGroup * 5);
            }

            item.VisualPosition = new RelativePoint(visualPosition, RelativeUnit.Absolute);
            var posEnd = _possitionGrid.FromUnitsToPixels(item.EndPosition);
            // The end point is stored relative to the drawn position, shifted by 3 pixels on each
            // axis.
            item.VisualEndPosition = posEnd - visualPosition + new Point(3, 3);
        }

        public DataItem SelectedItem { get => _selectedItem; set => this.RaiseAndSetIfChanged(ref _selectedItem, value); }
        public bool ShowPossitionGrid { get => _showPositionGrid; set => this.RaiseAndSetIfChanged(ref _showPositionGrid, value); }
        public ICommand AddCommand { get; }
        public ICommand DeleteCommand { get; }

        public bool NormalizePosition { get => _normalizePosition; set => this.RaiseAndSetIfChanged(ref _normalizePosition, value); }
    }
}
