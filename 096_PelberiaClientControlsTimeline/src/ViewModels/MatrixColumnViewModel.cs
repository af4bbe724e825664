/*
 * One column of a matrix built from the owning MatrixViewModel's rows. The column's incidents are
 * not stored: each access takes the Index-th incident of every row. Hover and selection setters
 * push their state onto those incidents at the moment of setting. The column also tracks hover
 * over its ascending and descending order icons, holds a sort descriptor, and starts at the
 * style's column width.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using SkiaSharp;
using Pelberia.Client.Controls.Timeline.Primitives;
using Pelberia.Client.Controls.Timeline.Styles;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Primitives;
using DynamicData;
using Style = Pelberia.Client.Controls.Timeline.Styles.Style;

namespace Pelberia.Client.Controls.Timeline.ViewModels;

public class MatrixColumnViewModel: TimelineItemViewModel
{
    private readonly MatrixViewModel _dataContext;
    private bool _isMouseOver;
    private bool _isSelected;

    public virtual string? Title { get; set; }
    public string? Tooltip { get; protected set; }
    public bool IsTitleBold { get; set; }

    /// <summary>
    /// Re-evaluated on every enumeration. Rows too short for Index, and null entries, are dropped.
    /// For example, rows with 3, 1 and 5 incidents and Index 2 yield the third incident of the
    /// first and last rows.
    /// </summary>
    public IEnumerable<IncidentViewModel> Incidents =>
        _dataContext.Rows
            .Select(row => row.Incidents.Skip((int)Index).FirstOrDefault())
            .Where(i => i != null);

    public uint Index { get; internal set; }

    public bool IsMouseOver
    {
        get { return _isMouseOver;}
        private set
        {
            _isMouseOver = value;
            // Reaches only incidents that implement IMatrixIncidentViewModel. Incidents added
            // afterwards keep their previous hover state.
            Incidents.OfType<IMatrixIncidentViewModel>().ForEach(x => x.IsMouseOverColumn = value);
        }
    }

    public bool IsMouseOverAscendingOrderIcon { get; private set; }
    
    public bool IsMouseOverDescendingOrderIcon { get; private set; }
    
    public override bool IsSelected
    {
        get { return _isSelected; }
        set
        {
            _isSelected = value;
            // Applied to the column's current incidents only.
            Incidents.ForEach(x => x.IsSelected = value);
        }
    }

    public OrderByValuesDescriptor OrderByValuesDescriptor { get; set; }

    /// <summary>
    /// Counts the non-null incidents at this column's index. Subclasses may return another total.
    /// </summary>
    public virtual decimal? TotalCount => Incidents.Count();

    public int Width { get; set; } = Style.Sizing.Matrix.ColumnWidth;

    public MatrixColumnViewModel(MatrixViewModel dataContext, uint index)
    {
        _dataContext = dataContext;
        Index = index;
    }

    public virtual string TotalCountToString()
    {
        // A null TotalCount formats as an empty string.
        return TotalCount.ToString()!;
    }

    /// <summary>
    /// Marks the whole column hovered on every call, which pushes the hover state to its incidents
    /// again.
    /// </summary>
    public void SetIsMouseOver(bool isOverAscendingIcon, bool isOverDescendingIcon)
    {
        IsMouseOver = true;
        IsMouseOverAscendingOrderIcon = isOverAscendingIcon;
        IsMouseOverDescendingOrderIcon = isOverDescendingIcon;
    }

    public void ResetIsMouseOver()
    {
        // The assignment runs right to left, so all three become false and the column setter
        // clears hover on its incidents.
        IsMouseOver = IsMouseOverAscendingOrderIcon = IsMouseOverDescendingOrderIcon = false;
    }
    
    /// <summary>
    /// Builds a new list on every access.
    /// </summary>
    public virtual IList<string> MultilineDescription =>

        new List<string>()
        {
            $"Column: {Tooltip}",
        };
}
