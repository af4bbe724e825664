/*
 * An incident used as one matrix cell, with plain flags for pointer hover over its column or row.
 * Its duration starts at the matrix column width, so at scale 1 its length equals one column.
 */
using System;
using ReactiveUI;
using SkiaSharp;
using Pelberia;
using Pelberia.Client.Skia.ViewModels;
using static Pelberia.Client.Controls.Timeline.Styles.Style;

namespace Pelberia.Client.Controls.Timeline
{
    public class MatrixCellViewModel : IncidentViewModel, IMatrixIncidentViewModel
    {
        public bool IsMouseOverColumn { get; set; }
        public bool IsMouseOverRow { get; set; }

        public MatrixCellViewModel(Func<IncidentViewModel, ToolTipBaseViewModel> tooltipFactory = null) : base(tooltipFactory)
        {
            Duration = Sizing.Matrix.ColumnWidth;
        }
    }
}
