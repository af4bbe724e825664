/*
 * Base for layers that shade a chosen subset of heat map cells with translucent rectangles on a
 * canvas of their own. Subclasses choose the cells through IsCellNeedToBeDrawn. DrawGridCellsUI()
 * runs from InitializeUI, when the layer is visible and has a brush, and each time the layer
 * becomes visible. It creates the canvas on first use, clears it and refills it through
 * DrawGridCellsUI(Canvas), CreateCellElement and PossitionCellElement.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Layout;
using Avalonia.Media;
using Pelberia.Controls.HeatMap.Contracts;
using System.Linq;

namespace TelvaRia.Controls.HeatMap;

public abstract class SpecificCellsDrawLayer : HeatMapLayerControl
{
    public SpecificCellsDrawLayer()
    {
        DrawCells = true;
    }
    public static readonly StyledProperty<bool> DrawCellsProperty =
        AvaloniaProperty.Register<SpecificCellsDrawLayer, bool>(nameof(DrawCells));
    /// <summary>
    /// Created lazily on the first draw with DrawCells on, then kept as a child of this layer.
    /// </summary>
    protected Canvas _cellsCanvas;

    public IBrush CellFillBrush { get; set; }

    public IBrush CellStrokeBrush { get; set; }

    public bool DrawCells
    {
        get => GetValue(DrawCellsProperty);
        set => SetValue(DrawCellsProperty, value);
    }


    protected override void OnIsVisibleChanged(bool oldValue, bool newValue)
    {
        if (newValue == true)
        {
           DrawGridCellsUI();
        }
    }
    public override void InitializeUI()
    {
        base.InitializeUI();

        if (IsVisible == true)
        {
            if (CellFillBrush != null || (CellStrokeBrush != null))
            {
                DrawGridCellsUI();
            }
        }
    }

    protected virtual Control CreateCellElement(double width,double height)
    {
        var cell = new Rectangle();
        cell.Width = width;
        cell.Height = height;
        cell.Fill = CellFillBrush;
        cell.Stroke = CellStrokeBrush;
        // The outline takes no space when no stroke brush is set.
        cell.StrokeThickness = CellStrokeBrush == null ? 0 : 1;
        cell.Opacity = 0.3;
        return cell;
    }
    protected virtual Control CreateCellElement(HeatMapPossitionGridCell cell, double width, double height)
    {
        return CreateCellElement(width, height);
    }
    protected virtual void PossitionCellElement(Control cellElement,double x, double y)
    {
        Canvas.SetLeft(cellElement, x);
        Canvas.SetTop(cellElement, y);
        // Always adds to _cellsCanvas, not to the canvas passed to DrawGridCellsUI, so that canvas
        // must exist first.
        _cellsCanvas.Children.Add(cellElement);
    }
    protected virtual void DrawGridCellsUI()
    {
        if (Host == null)
        {
            return;
        }
        // With DrawCells off, an existing canvas is emptied and no new canvas is created.
        if(!DrawCells)
        {
            if (_cellsCanvas!=null)
            {
                _cellsCanvas.Children.Clear();
            }
            DrawGridCellsUI(_cellsCanvas);
            return;
        }
        if (_cellsCanvas == null)
        {
            _cellsCanvas = new Canvas();
            Children.Add(_cellsCanvas);
        }
        // Clearing first keeps repeated draws from stacking duplicate rectangles.
        _cellsCanvas.Children.Clear();
        DrawGridCellsUI(_cellsCanvas);
    }
    protected virtual void DrawGridCellsUI(Canvas canvas)
    {
        if (Host == null || DrawCells == false)
        {
            return;
        }
        // Each matching cell gets one rectangle the size of its Rect, placed at the Rect's
        // top-left corner.
        foreach (var cell in PossitionGrid.AllCells.Where(IsCellNeedToBeDrawn).ToArray())
        {
            var ctrl = CreateCellElement(cell,cell.Rect.Width, cell.Rect.Height);
            PossitionCellElement(ctrl, cell.Rect.X,cell.Rect.Y);
        }
    }
    protected abstract bool IsCellNeedToBeDrawn(HeatMapPossitionGridCell cell);



}
