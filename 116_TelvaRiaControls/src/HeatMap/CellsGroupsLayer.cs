/*
 * Colours a heat-map grid by cell group. Each cell's key (its group or subgroup, chosen by
 * CellKey) collects the keys of neighbouring cells, every key found gets a colour from a repeating
 * palette, and then the base layer draws all cells filled with their key's colour. A small red dot
 * is then placed at each key's zone point. DrawGridCellsUI must fill the shared dictionaries
 * before the base drawing runs, because CreateCellElement reads the colour map while each cell is
 * built.
 */
using System.Collections.Generic;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Media;
using Pelberia.Controls.HeatMap.Contracts;

namespace TelvaRia.Controls.HeatMap {
    public class CellsGroupsLayer : SpecificCellsDrawLayer {
        /// <summary>
        /// Palette handed out by GetNextColor; with nine entries, the tenth key reuses a colour.
        /// </summary>
        private Color[] _availableColors = { Colors.Yellow, Colors.Red,  Colors.Blue, Colors.Green, Colors.Cyan, Colors.Orange, Colors.Magenta, Colors.White, Colors.DarkGray };
        /// <summary>
        /// Maps each key to the keys of its cells' neighbours; a key is in its own set only when a
        /// neighbouring cell shares that key.
        /// </summary>
        private Dictionary<string, HashSet<string>> _cellNeighbours = new Dictionary<string, HashSet<string>>();
        private Dictionary<string, Color> _cellBrushes = new Dictionary<string, Color>();
        /// <summary>
        /// Pops in reverse order of _availableColors, so the first key gets DarkGray and the ninth
        /// gets Yellow.
        /// </summary>
        private Stack<Color> _stackColors = new Stack<Color>();

        public CellsGroupsLayer() {
            CellFillBrush = new SolidColorBrush(Colors.Red, 1);
            CellKey = "CellGroup";
        }
        
        public string CellKey { get; set; }

        public virtual string GetCellKey(HeatMapPossitionGridCell cell) {
            // Any other CellKey value yields the empty string, so every cell falls into one group
            // with one colour.
            switch (CellKey) {
                case "CellGroup": return cell.CellGroup;
                case "CellSubGroup": return cell.CellSubGroup;
            }

            return "";
        }

        protected override void DrawGridCellsUI() {
            if (Host == null)
                return;

            //First define all neighbours
            _cellNeighbours.Clear();
            // Clearing the stack restarts the palette, so the same keys in the same enumeration
            // order get the same colours on each redraw.
            _cellBrushes.Clear();
            _stackColors.Clear();
            
            foreach (var c in Host.PossitionGrid.AllCells) {
                var neighbours = Host.PossitionGrid.GetCellsNeighbours(c);
                var key = GetCellKey(c);
                if (!_cellNeighbours.TryGetValue(key, out var hashSet)) {
                    hashSet = new HashSet<string>();
                    _cellNeighbours.Add(key, hashSet);
                }

                foreach (var n in neighbours) {
                    key = GetCellKey(n);
                    if (!hashSet.Contains(key))
                        hashSet.Add(key);
                }
            }

            //Now do first merge of brush groups
            var visitedNodes = new HashSet<string>();

            // Adds each key, its neighbour keys and their neighbours' keys; since every key is
            // visited, the set ends up with every key and every neighbour key.
            foreach (var cn in _cellNeighbours) {
                foreach (var node in new string[] {cn.Key}.Union(cn.Value)) {
                    if (!visitedNodes.Contains(node))
                        visitedNodes.Add(node);
                }

                foreach (var cnn in cn.Value) {
                    if (_cellNeighbours.TryGetValue(cnn, out var cnnHashSet)) {
                        foreach (var node in cnnHashSet) {
                            if (!visitedNodes.Contains(node))
                                visitedNodes.Add(node);
                        }
                    }
                }
            }

            foreach (var vn in visitedNodes) {
                if (!_cellBrushes.ContainsKey(vn))
                    _cellBrushes.Add(vn, GetNextColor());
            }

            // Must run after _cellBrushes is filled: CreateCellElement indexes it by key and would
            // throw for a key without a colour.
            base.DrawGridCellsUI();

            foreach (var vn in visitedNodes) {
                var p = new Ellipse() {
                    Width = 5,
                    Height = 5,
                    Fill = Brushes.Red
                };

                var pointToDraw = ShootingZonesLayer.GetShootingZonePoint(vn, CellKey, Host);
                var point = Host.LogicalToElementPoint(pointToDraw);
                // Subtracting half the 5-unit size centres the dot, e.g. a point at X 100 gives
                // Left 97.5.
                Canvas.SetTop(p, point.Y - (p.Height/2));
                Canvas.SetLeft(p, point.X - (p.Width / 2));
                _cellsCanvas.Children.Add(p);
            }
        }

        private Color GetNextColor() {
            if (!_stackColors.Any()) {
                _stackColors = new Stack<Color>(_availableColors);
            }

            return _stackColors.Pop();
        }

        protected override bool IsCellNeedToBeDrawn(HeatMapPossitionGridCell cell) {
            return true;
        }

        protected override Control CreateCellElement(HeatMapPossitionGridCell cell, double width, double height) {
            var e = base.CreateCellElement(cell, width, height) as Shape;
            e.Fill = new SolidColorBrush(_cellBrushes[GetCellKey(cell)], 1);
            return e;
        }
    }
}
