/*
 * Drives a heat-map grid test screen by keeping a reactive list of data items and placing each one
 * on an HMGrid cell. The constructor builds the grid, wires the add and delete commands,
 * subscribes to the list's change streams and seeds thirteen items from pitch positions. Added,
 * reset, replaced or repositioned items are sent through UpdataItemPositionState, which maps an
 * item's unit position to a grid cell and a visual position. Toggling NormalizePosition clears
 * every visual cell and then places all items again. ColorSetIndex selects a palette, and Zone
 * uses that palette to highlight the chosen zone shape.
 */
using Avalonia;
using Avalonia.Media;
using ReactiveUI;
using Pelberia.Baseball.App.Test.Windows;
using Pelberia.Baseball.Controls.HeatMap;
using Pelberia.Baseball.DataBuilders;
using Pelberia.Common;
using Pelberia.Core.HeatMap;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Input;
using Avalonia.Threading;
using Avalonia.Controls;
using Pelberia.Baseball.DataContracts.Baseball;
using Pelberia.Baseball.UIModel.HeatMap;

namespace Pelberia.Baseball.App.Test
{
public class HMGridTestViewModel : ViewModelBase
{
	/// <summary>
	/// Change tracking is switched on in the constructor so that item property changes reach
	/// ItemChanged.
	/// </summary>
	private ReactiveList<DataItem> _items = new();
	private HMGrid _possitionGrid;
	private static IBrush[] _colorSet1;
	private static IBrush[] _colorSet2;
	private IBrush[] _brushes;
	private int _colorSetIndex;
	private bool _normalizePosition = true;
	private bool _showPositionGrid = true;
	private DataItem _selectedItem;
	private UIZoneLayer _zoneGroup;
	private UIZoneDefinition _zone;

	/// <summary>
	/// Builds the palettes once, before any instance exists, because the ColorSets initializer
	/// reads these static arrays.
	/// </summary>
	static HMGridTestViewModel()
	{
		_colorSet1 = new[]
		{
			Colors.Red,
			Colors.Orange,
			Colors.Yellow,
			Colors.YellowGreen,
			Colors.Green,
		}.Select(FromColor).ToArray();

		_colorSet2 = new[]
		{
			Colors.AliceBlue,
			Colors.LightBlue,
			Colors.Blue,
			Colors.BlueViolet,
			Colors.DarkBlue,
		}.Select(FromColor).ToArray();
	}

	public ReactiveList<DataItem> Items
	{
		get => _items;
		set => _items = value;
	}

	public HMGrid HMGrid => _possitionGrid;

	public int[] SizeIndexesDimensions { get; } = { 10, 12, 14, 16, 20 };

	public IBrush[] Brushes
	{
		get => _brushes;
		set => this.RaiseAndSetIfChanged(ref _brushes, value);
	}

	/// <summary>
	/// ColorSetIndex resolves its index with ElementAt over this dictionary's enumeration.
	/// </summary>
	public Dictionary<string, IBrush[]> ColorSets { get; } = new Dictionary<string, IBrush[]>
	{
		{ "Colors Green ot Red", _colorSet1 },
		{ "Blue colors", _colorSet2 },
	};

	public int ColorSetIndex
	{
		get => _colorSetIndex;
		set
		{
			// The setter assigns Brushes even when the index does not change, so setting 0 in the
			// constructor still fills Brushes. An index outside 0..1 makes ElementAt throw
			// ArgumentOutOfRangeException.
			this.RaiseAndSetIfChanged(ref _colorSetIndex, value);
			var colorSet = ColorSets.ElementAt(ColorSetIndex).Value;
			Brushes = colorSet;
		}
	}

	private static IBrush FromColor(Color c)
	{
		return new SolidColorBrush(c, 1);
	}

	public int[] SizeIndexes { get; } = Enumerable.Range(0, 5).ToArray();

	public int[] TypeIndexes { get; } = Enumerable.Range(0, 5).ToArray();

	public bool NormalizePosition
	{
		get => _normalizePosition;
		set => this.RaiseAndSetIfChanged(ref _normalizePosition, value);
	}

	public bool ShowPossitionGrid
	{
		get => _showPositionGrid;
		set => this.RaiseAndSetIfChanged(ref _showPositionGrid, value);
	}

	public ICommand DeleteCommand { get; }

	public ICommand AddCommand { get; }

	public HMGridTestViewModel()
	{
		// The grid must exist first, because the seed data and createP4p read its rows and unit
		// conversions.
		_possitionGrid = new HMGrid
		{
			InputSettings = HMGridFactory.CreateDefaultSettings(new Rect(0, 0, 300, 300)),
		};

		DeleteCommand = ReactiveCommand.Create<object>(o =>
		{
			Stopwatch sw = new Stopwatch();
			sw.Start();

			// A string parameter such as "3" sets the count. Any other parameter, or text that
			// does not parse, gives 1.
			if (!(o is string s && int.TryParse(s, out int cnt)))
			{
				cnt = 1;
			}

			int ind = Items.IndexOf(SelectedItem);
			// If the run from the selected item would pass the end, removal restarts at 0 and the
			// count is clamped. With 5 items, selection at index 3 and cnt 4, the sum 7 is greater
			// than 5, so the first four items go.
			if (ind + cnt > Items.Count)
			{
				ind = 0;
				if (cnt > Items.Count)
				{
					cnt = Items.Count;
				}
			}

			if (Items.Count > 0)
			{
				Items.RemoveRange(ind, cnt);
				SelectedItem = Items.FirstOrDefault();
				// Remaining items are placed again so that visual cells freed by the removal can
				// be claimed.
				foreach (var item in Items)
				{
					UpdataItemPositionState(item);
				}
			}

			SelectedItem = Items.FirstOrDefault();

			// Stopping the timer inside the posted action makes the elapsed time last until the UI
			// thread runs it. Status is a plain property, so its change is raised by hand.
			Dispatcher.UIThread.InvokeAsync(() =>
			{
				sw.Stop();
				if (Items.Count == 0)
				{
					GC.Collect();
				}

				Status = $"Items {cnt} deleted for {sw.Elapsed}";
				this.RaisePropertyChanged(nameof(Status));
			});
		}, this.WhenAnyValue(t => t.SelectedItem, selector: v => v != null));

		AddCommand = ReactiveCommand.Create(
						(object o) =>
						{
							int cnt;
							if (!(o is string s && int.TryParse(s, out cnt)))
							{
								cnt = 1;
							}

							var sw = new Stopwatch();
							sw.Start();

							for (int i = 0; i < cnt; i++)
							{
								var newItem = new DataItem(this)
								{
									TypeIndex = 0,
									SizeIndex = 0,
									Position = new Point(0, 0),
								};

								// Only the last new item becomes selected, so every copy takes the
								// type, size and position of the selection as it was before the
								// command ran.
								if (SelectedItem != null)
								{
									newItem.TypeIndex = SelectedItem.TypeIndex;
									newItem.SizeIndex = SelectedItem.SizeIndex;
									newItem.Position = SelectedItem.Position;
								}

								Items.Add(newItem);

								if (i == cnt - 1)
								{
									SelectedItem = newItem;
								}
							}

							Dispatcher.UIThread.InvokeAsync(
								() =>
								{
									sw.Stop();
									Status = $"Items {cnt} build for {sw.Elapsed}";
									this.RaisePropertyChanged(nameof(Status));
								});
						}
		);

		ColorSetIndex = 0;

		Items.ChangeTrackingEnabled = true;
		Items.ItemChanged.Subscribe(
			v =>
			{
				// Changes to properties other than Position are ignored inside
				// UpdataItemPositionState.
				UpdataItemPositionState(v.Sender, v.PropertyName);
			});

		Items.ItemsAdded.Subscribe(
			v =>
			{
				UpdataItemPositionState(v);
			});

		Items.Changed.Subscribe(
			v =>
			{
				var items = v.NewItems?.Cast<DataItem>();
				// A reset or replace places the whole list again. Added items are also handled by
				// ItemsAdded, so they get placed twice.
				if (v.Action is NotifyCollectionChangedAction.Reset or NotifyCollectionChangedAction.Replace)
				{
					items = Items;
				}

				if (items != null)
				{
					foreach (var item in items)
					{
						UpdataItemPositionState(item);
					}
				}
			});

		Items.ShouldReset.Subscribe(v =>
		{
		});

		this.ObservableForProperty(v => v.NormalizePosition)
			.Subscribe(v =>
			{
				// Visual cells are cleared first so that the occupancy check in FindClosestCell
				// does not see cells left over from the previous mode.
				foreach (var item in Items)
				{
					item.VisualCell = null;
				}

				foreach (var item in Items)
				{
					UpdataItemPositionState(item);
				}
			});

		// Create data
		GameBuilderBase.BuildPitchPositionFunctions(out var getX, out var getY);

		Func<int, int, string, Pelberia.Baseball.DataContracts.Baseball.PitchEvent> createP4p = (int x, int y, string d) =>
		{
			// Takes the middle of row x, cell y and converts it to units. Only Description is used
			// later, as the item title.
			var cellPos = _possitionGrid.Rows[x].Cells[y].Middle;
			var position = _possitionGrid.FromPixelsToUnits(cellPos);
			return new Pelberia.Baseball.DataContracts.Baseball.PitchEvent { Px = position.X, Pz = position.Y, Description = d };
		};
		var cellsPitches = new[]
		{
			createP4p(4, 4, "z1"),
			createP4p(4, 5, "z2"),
			createP4p(4, 6, "z3"),

			createP4p(5, 4, "z4"),
			createP4p(5, 5, "z5"),
			createP4p(5, 6, "z6"),

			createP4p(6, 4, "z7"),
			createP4p(6, 5, "z8"),
			createP4p(6, 6, "z9"),

			createP4p(3, 5, "z10"),
			createP4p(7, 5, "z11"),

			createP4p(5, 3, "z12"),
			createP4p(5, 7, "z13"),
		};

		// Negates x and uses a fixed strike-zone top and bottom.
		Func<double, double, string, Pelberia.Baseball.DataContracts.Baseball.PitchEvent> createP = (double x, double y, string d) =>
			{
				return new Pelberia.Baseball.DataContracts.Baseball.PitchEvent
				{
					SzTop = 3.5,
					SzBot = 1.5,
					Px = -x,
					Pz = y,
					Description = d,
				};
			};

		// These entries line up by index with cellsPitches, so item i takes its title from
		// cellsPitches[i] and its position from cellsPxPz[i].
		var cellsPxPz = new[]
		{
			createP(-0.468, 3.16, "z1"),	// Z1: (-0.468; 3.16), 
			createP(0, 3.16, "z2"),
			createP(0.468, 3.16, "z3"),

			createP(-0.468, 2.5, "z4"),
			createP(0, 2.5, "z5"),
			createP(0.468, 2.5, "z6"),

			createP(-0.468, 1.84, "z7"),
			createP(0, 1.84, "z8"),
			createP(0.468, 1.84, "z9"),

			createP(0, 3.82, "z10"),
			createP(0, 1.18, "z11"),

			createP(-0.936, 2.5, "z12"),
			createP(0.936, 2.5, "z13"),
		};

		var dataToAdd =
			Enumerable.Range(0, cellsPitches.Length)
				.Select(
					i => new DataItem(this)
					{
						TypeIndex = 0,
						SizeIndex = 0,
						Title = $"{cellsPitches[i].Description}",
						Position = new Point(
							Math.Round(getX(cellsPxPz[i]), 2),
							Math.Round(getY(cellsPxPz[i]), 2))
					}).ToArray();

		Items.AddRange(dataToAdd);

		GenerateZonesCommand = ReactiveCommand.Create(GenerateZones);
	}

	/// <summary>
	/// Needs ZoneGroup to be set. Every integer unit point in the bounds, edges included, is sorted
	/// by whether the zone container finds a zone for it. The container is then serialized and
	/// compared with the serialized resource container of the same name.
	/// </summary>
	private void GenerateZones()
	{
		var zonesContainers = ZoneGroup.CreateZonesContainer();
		var bounds = _possitionGrid.InputSettings.BoundsInUnits;
		// The casts truncate toward zero.
		int minX = (int)bounds.X;
		int maxX = (int)bounds.Right;
		int minY = (int)bounds.Y;
		int maxY = (int)bounds.Bottom;

		// Split the cells into those outside and inside the zones
		List<Point> notExistCells = new List<Point>();
		List<Point> existCells = new List<Point>();
		for (int x = minX; x <= maxX; x++)
		{
			for (int y = minY; y <= maxY; y++)
			{
				var cell = new Point(x, y);
				if (zonesContainers.Find(zonesContainers.Settings, cell) == null)
				{
					notExistCells.Add(cell);
				}
				else
				{
					existCells.Add(cell);
				}
			}
		}

		foreach (var item in notExistCells)
		{
			var point = _possitionGrid.FromUnitsToPixels(item);
			var cell = _possitionGrid.GetCellForPoint(point);
		}

		var fileContent = ZonesSerializer.Serialize(zonesContainers);
		var oCont = ZonesSerializer.GetFromResources(zonesContainers.Name);
		var fileContent2 = ZonesSerializer.Serialize(oCont);

		var not = fileContent != fileContent2;
	}

	public string Status { get; set; }

	/// <summary>
	/// A null property name means a full recompute. The method converts the position to pixels,
	/// finds the cell under it, and then looks for the closest cell that no other item uses as its
	/// VisualCell.
	/// </summary>
	private void UpdataItemPositionState(DataItem item, string propertyChangedName = null)
	{
		if (!(propertyChangedName == null || propertyChangedName == nameof(DataItem.Position)))
		{
			return;
		}

		var position = _possitionGrid.FromUnitsToPixels(item.Position);
		item.Cell = _possitionGrid.GetCellForPoint(position);

		item.VisualCell = _possitionGrid.FindClosestCell(item.Cell,
			(c) =>
			{
				if (Items.Any(it => it != item && it.VisualCell == c))
				{
					return false;
				}

				return true;
			});

		Point resultPos;
		if (!NormalizePosition)
		{
			resultPos = position;
		}
		else
		{
			// With normalization on, a free cell gives its middle. If no cell is free, the item
			// shares its own cell and is offset from the cell's top-left corner.
			if (item.VisualCell != null)
			{
				resultPos = item.VisualCell.Middle;
			}
			else
			{
				item.VisualCell = item.Cell;

				// Index counts the other items in the same cell, minus one. With no others it is
				// -1: itemIndex -1, rowingIndex 1, offset (0,0). With 3 others it is 2, giving an
				// offset of (0,-5). With 10 others it is 9: itemIndex 1, rowingIndex 2, offset
				// (-10,0).
				var index = Items.Count(it => item != it && it.VisualCell == item.VisualCell);
				index--;
				const int maxInlineItems = 8;
				const int step = 5;
				int itemIndex = index < maxInlineItems ? index : index % maxInlineItems;
				int rowingIndex = index / maxInlineItems + 1;
				int xIndex = itemIndex switch
				{
					0 or 4 or 6 => 1,
					1 or 5 or 7 => -1,
					_ => 0
				};

				int yIndex = itemIndex switch
				{
					2 or 6 => -1,
					3 or 4 or 5 => 1,
					7 => -1,
					_ => 0
				};

				resultPos = item.VisualCell.Bounds.TopLeft + new Point(xIndex * rowingIndex * step, yIndex * rowingIndex * step);
			}
		}

		// The visual position is in absolute pixel units.
		item.VisualPosition = new RelativePoint(resultPos, RelativeUnit.Absolute);
	}

	public DataItem SelectedItem
	{
		get => _selectedItem;
		set => _ = this.RaiseAndSetIfChanged(ref _selectedItem, value);
	}

	public ICommand GenerateZonesCommand { get; }

	public UIZoneLayer ZoneGroup
	{
		get => _zoneGroup;
		set => this.RaiseAndSetIfChanged(ref _zoneGroup, value);
	}

	public UIZoneDefinition Zone
	{
		get => _zone;
		set
		{
			// The previous zone is dimmed and the new one gets stroke Brushes[0] and fill
			// Brushes[1]. Both palettes hold five brushes.
			if (_zone != null)
			{
				_zone.ZoneShape.StrokeThickness = 0;
				_zone.ZoneShape.Stroke = null;
				_zone.ZoneShape.Opacity = .1;
			}

			this.RaiseAndSetIfChanged(ref _zone, value);

			if (_zone != null)
			{
				_zone.ZoneShape.Stroke = Brushes[0];
				_zone.ZoneShape.StrokeThickness = 1;
				_zone.ZoneShape.Fill = Brushes[1];
				_zone.ZoneShape.Opacity = 1;
			}
		}
	}
}
}
