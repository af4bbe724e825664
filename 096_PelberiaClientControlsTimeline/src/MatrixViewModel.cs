/*
 * A timeline variant that lays incidents out as a matrix of columns and rows under a tilted column
 * header. The constructor fixes the scale mode, enables alternate selection, sets right-side
 * incident borders and seeds the extra header space. It also wires two derived properties that
 * multiply header size by CanvasScale. Column activation, selection and sort changes are reported
 * through argument-less events rather than property notifications. Every change to the Columns
 * collection renumbers the column indexes, and disposal detaches that handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData.Binding;
using ReactiveUI;
using SkiaSharp;
using Pelberia;
using Pelberia.Client.Controls.Timeline.Primitives;
using Pelberia.Client.Controls.Timeline.ViewModels;
using Pelberia.Client.Skia;
using Pelberia.Client.Skia.Layout;
using static Pelberia.Client.Controls.Timeline.Styles.Style;

namespace Pelberia.Client.Controls.Timeline
{
    public class MatrixViewModel : BaseTimelineViewModel
    {
        private ushort _headerVerticalSpace;
        protected MatrixColumnViewModel _activatedColumn;
        #region Helper properties

        /// <summary>
        /// Extra height above MatrixHeaderMinHeight. MatrixHeaderHeight adds it to the minimum, and
        /// through that it feeds HeaderColumnLength.
        /// </summary>
        internal ushort HeaderExtraVerticalSpace
        {
            get { return _headerVerticalSpace; }
            set { this.RaiseAndSetIfChanged(ref _headerVerticalSpace, value); }
        }

        internal bool IsSelectAllActive { get; set; }

        /// <summary>
        /// Evaluated lazily on each enumeration, so it reflects the IsSelected flags at that
        /// moment.
        /// </summary>
        public IEnumerable<MatrixColumnViewModel> SelectedColumns => Columns.Where(r => r.IsSelected);

        public override bool ShowPlaybackIndicator => false;
        internal override bool ShowRowNumberColumn => false;
        internal override bool ShowClipsCountColumn => false;

        /// <summary>
        /// Horizontal run of the tilted header: the usable height (MatrixHeaderHeight minus
        /// splitter width and row spacing) divided by tan of the tilt angle. For example, a usable
        /// height of 100 at the default 60 degrees gives about 57.7. A vertical header at 90
        /// degrees short-circuits to exactly 0.
        /// </summary>
        public float HeaderColumnLength
        {
            get
            {
                // Using the tan derivative function (pos/sin) would require a static horizontal height for the whole side header. So tan is here to stay.
                return HeaderTiltAngleInDegrees.NearEqualTo(90) ?
                    0 :
                    (MatrixHeaderHeight - Sizing.Composition.SplitterColumnWidth - Sizing.Content.RowSpacing) / (float)System.Math.Tan(MathHelpers.DegreesToRadians(HeaderTiltAngleInDegrees));
            }
        }

        public float MatrixHeaderHeight => Sizing.Composition.MatrixHeaderMinHeight + HeaderExtraVerticalSpace;

        private float _canvasScale = 1f;
        public float CanvasScale
        {
            get { return _canvasScale; }
            set { this.RaiseAndSetIfChanged(ref _canvasScale, value); }
        }
        /// <summary>
        /// These events carry no arguments, so handlers read the relevant state from this view
        /// model.
        /// </summary>
        public event Action ColumnActivated;
        public event Action ColumnSelectionChanged;
        public event Action SortByColumnValuesToggled;

        /// <summary>
        /// Only one column is flagged through this setter at a time: the previous column is cleared
        /// before the new one is marked. ColumnActivated fires on every set, even when the same
        /// column or null is assigned again.
        /// </summary>
        public MatrixColumnViewModel ActivatedColumn
        {
            get { return _activatedColumn; }
            set
            {
                if (_activatedColumn != value)
                {
                    if (_activatedColumn != null)
                    {
                        _activatedColumn.IsActivated = false;
                    }
                    _activatedColumn = value;
                    if (_activatedColumn != null)
                    {
                        _activatedColumn.IsActivated = true;
                    }
                }

                ColumnActivated?.Invoke();
            }
        }

        private bool _isFilterActive;
        public bool IsFilterActive
        {
            get { return _isFilterActive; }
            set { this.RaiseAndSetIfChanged(ref _isFilterActive, value); }
        }

        /// <summary>
        /// An active filter takes precedence. Otherwise NoDataText is chosen when any rows or
        /// columns exist, and EmptyText when both are empty.
        /// </summary>
        public string EmptyStateText
        {
            get
            {
                if (IsFilterActive)
                {
                    return NoMatchingDataText;
                }

                return Rows.Any() || Columns.Any() ? NoDataText : EmptyText;
            }
        }
        #endregion

        #region ColumnsCollection

        /// <summary>
        /// Created once per view model. Its CollectionChanged handler is attached in the
        /// constructor and removed in Dispose.
        /// </summary>
        public IContentCollection<MatrixColumnViewModel> Columns { get; } = new ObservableCollectionExtendedEx<MatrixColumnViewModel>();
        #endregion

        #region Properties

        public string EmptyText { get; set; } = "Empty";
        public string NoDataText { get; set; } = "No data";
        public string NoMatchingDataText { get; set; } = "No matching data";
        public float HeaderTiltAngleInDegrees { get; set; } = 60f;
        #endregion

        private readonly ObservableAsPropertyHelper<double> _headerWidthScaledHelper;
        private readonly ObservableAsPropertyHelper<double> _headerHeightScaledHelper;
        public double HeaderWidthScaled => _headerWidthScaledHelper.Value;
        public double HeaderHeightScaled => _headerHeightScaledHelper.Value;
        /// <summary>
        /// Convert.ToUInt16 throws OverflowException if the initial header height is below the
        /// minimum or the gap exceeds the ushort range.
        /// </summary>
        public MatrixViewModel(ISchedulerProvider schedulerProvider) : base(schedulerProvider)
        {
            HasAltSelection = true;

            Timing.ScaleMode = ScaleMode.Fixed;

            IncidentBorders = BorderSides.Right;

            HeaderExtraVerticalSpace = Convert.ToUInt16(Sizing.Composition.MatrixHeaderInitialHeight - Sizing.Composition.MatrixHeaderMinHeight);

            Columns.CollectionChanged += OnColumnsCollectionChanged;

            // Recomputed whenever HeaderHeight or CanvasScale changes; for example, 40 × 1.5 gives
            // 60. The subscription is disposed with Disposables, and the width helper below works
            // the same way.
            _headerHeightScaledHelper = this.WhenAny(x => x.HeaderHeight, y => y.CanvasScale, (x, y) => x.Value * y.Value)
               .ToProperty(this, x => x.HeaderHeightScaled)
               .DisposeWith(Disposables);

            _headerWidthScaledHelper = this.WhenAny(x => x.HeaderWidth, y => y.CanvasScale, (x, y) => x.Value * y.Value)
               .ToProperty(this, x => x.HeaderWidthScaled)
               .DisposeWith(Disposables);
        }

        /// <summary>
        /// Only one column keeps a sort descriptor, because all are cleared after the clicked
        /// column's previous descriptor is captured. A new descriptor is set when the column was
        /// unsorted or the direction differs. Asking again for the current direction leaves it
        /// cleared, turning sorting off. The event fires in every case.
        /// </summary>
        public void ToggleSorting(MatrixColumnViewModel column, bool toggleAscending)
        {
            OrderByValuesDescriptor cSorter = column.OrderByValuesDescriptor;

            Columns.ForEach(c => c.OrderByValuesDescriptor = null);

            if (cSorter == null)
            {
                column.OrderByValuesDescriptor = new OrderByValuesDescriptor(toggleAscending);
            }
            //Toggle only ascending
            else if (cSorter.IsAscending != toggleAscending)
            {
                column.OrderByValuesDescriptor = new OrderByValuesDescriptor(toggleAscending);
            }

            SortByColumnValuesToggled?.Invoke();
        }

        /// <summary>
        /// Renumbers all columns from 0 in collection order after any change. For example, removing
        /// the second of three columns leaves indexes 0 and 1.
        /// </summary>
        private void OnColumnsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            uint cIndex = 0;
            Columns.ForEach(c => c.Index = cIndex++);
        }

        /// <summary>
        /// Selection changes are surfaced to listeners as ColumnSelectionChanged.
        /// </summary>
        protected override void OnSelectionChanged()
        {
            ColumnSelectionChanged?.Invoke();
        }

        /// <summary>
        /// Base disposal runs first, and the Columns handler is detached only on explicit disposal.
        /// </summary>
        protected override void Dispose(bool isDisposing)
        {
            base.Dispose(isDisposing);

            if (isDisposing)
            {
                Columns.CollectionChanged -= OnColumnsCollectionChanged;
            }
        }
    }
}
