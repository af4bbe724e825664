/*
 * Keeps a list of Items and a template NewItem, with commands that add a clone of the template,
 * remove one item, remove the selected items, fill empty selected grid cells of the attached
 * layer, or clear the list. NewItem's coordinates and colour are exposed as separate bindable
 * properties, and changes to NewItem are raised again on those properties. One shared, throttled
 * stream recounts selected items whenever any item's IsSelected changes. It feeds
 * SelectedItemsCount and enables RemoveSelectedObjectsCommand. ObjectsLayer must be assigned
 * before AddObjectsCommand runs.
 */
using Avalonia;
using Avalonia.Media;
using ReactiveUI;
using TelvaRia.Controls.HeatMap;
using Pelberia.Common;
using Pelberia.Controls.HeatMap.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;

namespace TelvaRia.App.Test.HeatMap
{
    public class BasicTestViewModel : ViewModelBase
    {
        private int _SelectedItemsCount;

        public IHeatMapLayer ObjectsLayer { get; set; }

        public Item NewItem { get; } = new Item()
        {
            Size = 1,
            Point = new Point(0, 50),
            CellType = "2pt",
            CellGroup = "?"
        };

        public double NewItemPointX
        {
            get { return NewItem.Point.X; }
            // Point is a struct, so WithX returns a new value, and it is the assignment back to
            // NewItem.Point that raises the change.
            set { NewItem.Point = NewItem.Point.WithX(value); }
        }

        public double NewItemPointY
        {
            get { return NewItem.Point.Y; }
            set { NewItem.Point = NewItem.Point.WithY(value); }
        }

        public IEnumerable<ItemColor> NewItemColors { get; } = new[]
        {
            Color("Red"),
            Color("Green"),
            Color("Blue"),
            Color("Yellow")
        };

        public string[] NewItemCellTypes { get; } = new[]
        {
            "2pt",
            "3pt"
        };

        public ReactiveList<Item> Items { get; } = new ReactiveList<Item>();

        public ReactiveCommand<Unit, Unit> AddObjectCommand { get; }

        public IReactiveCommand RemoveObjectCommand { get; }

        public ReactiveCommand<Unit, Unit> RemoveSelectedObjectsCommand { get; }

        public ReactiveCommand<Unit, Unit> AddObjectsCommand { get; }

        public object RemoveAllObjectsCommand { get; }

        private static ItemColor Color(string name) => new ItemColor
        {
            Name = name,
            Color = Brush.Parse(name)
        };

        public ItemColor NewItemColor
        {
            // Compares with ==, so a brush not taken from NewItemColors gives null.
            get { return NewItemColors.FirstOrDefault(v => v.Color == NewItem.Color); }
            // A null selection clears NewItem.Color.
            set { NewItem.Color = value?.Color; }
        }

        public int SelectedItemsCount
        {
            get { return _SelectedItemsCount; }
            set { this.RaiseAndSetIfChanged(ref _SelectedItemsCount, value); }
        }


        public BasicTestViewModel()
        {
            // Without change tracking, ItemChanged would not report property changes on the items
            // in the list.
            Items.ChangeTrackingEnabled = true;
            // Each IsSelected change recounts the whole list. Publish().RefCount() lets the count
            // property and the command's can-execute share one subscription.
            var selectedItemsCountChangdes = Items.ItemChanged
                .Where(v => v.PropertyName == nameof(Item.IsSelected))
                .Select(_ => Items.Count(v => v.IsSelected))
                .ThrottleOnUIBig()
                .Publish()
                .RefCount();

            selectedItemsCountChangdes.Subscribe(v => SelectedItemsCount = v);

            AddObjectCommand = ReactiveCommand.Create(() =>
            {
                Items.Add(NewItem.Clone());
            });

            RemoveObjectCommand = ReactiveCommand.Create((Item v) =>
            {
                Items.Remove(v);
            });

            // Can execute only while the last count reported was above zero.
            RemoveSelectedObjectsCommand = ReactiveCommand.Create(() =>
            {
                // ToArray takes a snapshot of the selected items so the list is not enumerated
                // while items are removed from it.
                Items.RemoveAll(Items.Where(v => v.IsSelected).ToArray());
            }, selectedItemsCountChangdes.Select(v => v > 0));

            AddObjectsCommand = ReactiveCommand.Create(() =>
            {
                var color = NewItem.Color;

                // Only selected cells with no items get a new item, so running the command twice
                // adds nothing to cells it already filled.
                foreach (var cell in ObjectsLayer.PossitionGrid.AllCells.Where(c => c.IsSelected).ToArray())
                {
                    if (cell.Items.Count == 0)
                    {
                        var item = new Item();
                        // The position is taken just off the cell middle in element coordinates
                        // and converted to logical coordinates, the space Item.Point uses
                        // elsewhere.
                        item.Point = ObjectsLayer.Host.ElementToLogicalPoint(new Point(cell.MiddlePoint.X + 2, cell.MiddlePoint.Y + 3));
                        item.Color = color;
                        item.Size = NewItem.Size;
                        item.CellType = NewItem.CellType;
                        item.CellGroup = NewItem.CellGroup;
                        Items.Add(item);
                    }
                }
            });

            RemoveAllObjectsCommand = ReactiveCommand.Create(() =>
            {
                Items.Clear();
            });

            // Starting from a colour in the list means NewItemColor finds a match at first.
            NewItem.Color = NewItemColors.First().Color;

            // WhenAnyValue also emits the current value on subscribe, so the X and Y properties
            // are raised once here.
            NewItem.WhenAnyValue(v => v.Point).Subscribe(_ =>
            {
                this.RaisePropertiesChanged(nameof(NewItemPointX), nameof(NewItemPointY));
            });

            NewItem.WhenAnyValue(v => v.Color).Subscribe(_ =>
            {
                this.RaisePropertiesChanged(nameof(NewItemColor));
            });
        }

        public class ItemColor
        {
            public IBrush Color { get; set; }
            public string Name { get; set; }
        }
    }
}
