/*
 * A generic spray-chart list control that keeps a reference to a pitch presenter and passes its
 * own state down to it. Direct properties hold visibility flags, scale, offset, shift and line
 * thickness. Thickness is pushed straight to the presenter; Scale and Offset changes recompute the
 * presenter's zoom matrix, and Scale changes also force a redraw. Once the template is applied,
 * selection changes from the presenter are raised again as this control's PitchSelectionChanged
 * event, followed by a redraw. A subclass must assign the presenter field before the template is
 * applied, because OnApplyTemplate uses it without a null check.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Data;
using Avalonia.Styling;
using Pelberia.Baseball.Core.UIModel;
using Pelberia.Baseball.Model.MultiGame;
using System;
using Avalonia.Controls.Primitives;

namespace Pelberia.Baseball.Controls.HeatMap;

public class SprayChartControlBase<TPitch, TPitchGroup> : HMPositionListBox
    where TPitch : IAtBatEventWrapperBase
    where TPitchGroup : PitchGroupBase<TPitch>
{
    /// <summary>
    /// Starts false, so scattered pitches are hidden until this is set, while zone pitches start
    /// visible.
    /// </summary>
    private bool _isScatterPitchesVisible = false;
    public bool IsVisiblePitches
    {
        get => _isScatterPitchesVisible;
        set => SetAndRaise(IsVisiblePitchesProperty, ref _isScatterPitchesVisible, value);
    }
    public static readonly DirectProperty<SprayChartControlBase<TPitch, TPitchGroup>, bool> IsVisiblePitchesProperty =
        AvaloniaProperty.RegisterDirect<SprayChartControlBase<TPitch, TPitchGroup>, bool>(
            nameof(IsVisiblePitches),
            c => c.IsVisiblePitches,
            (c, v) => c.IsVisiblePitches = v
        );
    private bool _isZonePitchesVisible = true;
    public bool IsVisibleZonePitches
    {
        get => _isZonePitchesVisible;
        set => SetAndRaise(IsVisibleZonePitchesProperty, ref _isZonePitchesVisible, value);
    }
    public static readonly DirectProperty<SprayChartControlBase<TPitch, TPitchGroup>, bool> IsVisibleZonePitchesProperty =
        AvaloniaProperty.RegisterDirect<SprayChartControlBase<TPitch, TPitchGroup>, bool>(
            nameof(IsVisibleZonePitches),
            c => c.IsVisibleZonePitches,
            (c, v) => c.IsVisibleZonePitches = v
        );

    /// <summary>
    /// Not created in this class, so every member except OnApplyTemplate checks it for null.
    /// </summary>
    protected PitchesPresenterBase<TPitch, TPitchGroup> _sprayPresenter;

    private double _scale = 1;
    public double Scale
    {
        get => _scale;
        set => SetAndRaise(ScaleProperty, ref _scale, value);
    }
    public static readonly DirectProperty<SprayChartControlBase<TPitch, TPitchGroup>, double> ScaleProperty =
        AvaloniaProperty.RegisterDirect<SprayChartControlBase<TPitch, TPitchGroup>, double>(
            nameof(Scale),
            c => c.Scale,
            (c, v) => c.Scale = v
        );

    private Vector _offset = new Vector(0, 0);
    public Vector Offset
    {
        get => _offset;
        set => SetAndRaise(OffsetProperty, ref _offset, value);
    }
    public static readonly DirectProperty<SprayChartControlBase<TPitch, TPitchGroup>, Vector> OffsetProperty =
        AvaloniaProperty.RegisterDirect<SprayChartControlBase<TPitch, TPitchGroup>, Vector>(
            nameof(Offset),
            c => c.Offset,
            (c, v) => c.Offset = v
        );

    private double _shift = 0;
    public double Shift
    {
        get => _shift;
        set => SetAndRaise(ShiftProperty, ref _shift, value);
    }
    public static readonly DirectProperty<SprayChartControlBase<TPitch, TPitchGroup>, double> ShiftProperty =
        AvaloniaProperty.RegisterDirect<SprayChartControlBase<TPitch, TPitchGroup>, double>(
            nameof(Shift),
            c => c.Shift,
            (c, v) => c.Shift = v
        );

    private double _thickness = 1;
    public double Thickness
    {
        get => _thickness;
        set
        {
            // SetAndRaise raises a change only when the value differs, but the presenter is
            // updated on every set. A value set before the presenter exists is not passed on later
            // by this class.
            SetAndRaise(ThicknessProperty, ref _thickness, value);
            if (_sprayPresenter != null)
                _sprayPresenter.Thickness = value;
        }
    }
    public static readonly DirectProperty<SprayChartControlBase<TPitch, TPitchGroup>, double> ThicknessProperty =
        AvaloniaProperty.RegisterDirect<SprayChartControlBase<TPitch, TPitchGroup>, double>(
            nameof(Thickness),
            c => c.Thickness,
            (c, v) => c.Thickness = v
        );

    public static IValueConverter DisabledToOpacityConverter { get; }

    public static IValueConverter DisabledToStrokeThicknessConverter { get; }

    static SprayChartControlBase()
    {
        // A static constructor runs once for each closed generic type, so each TPitch/TPitchGroup
        // pairing registers its own handler. This handler only forces a redraw; the matrix itself
        // is recomputed by the subscriptions in OnApplyTemplate.
        SprayChartControlBase<TPitch, TPitchGroup>.ScaleProperty.Changed.AddClassHandler<SprayChartControlBase<TPitch, TPitchGroup>>((sender, b) =>
        {
                sender._sprayPresenter?.InvalidateRenderer();
        });
        // True maps to 0.3 opacity and false to 1.0; for stroke thickness, true maps to 0 and
        // false to 1.
        SprayChartControlBase<TPitch, TPitchGroup>.DisabledToOpacityConverter = new FuncValueConverter<bool, double>(b => b ? 0.3 : 1.0);
        SprayChartControlBase<TPitch, TPitchGroup>.DisabledToStrokeThicknessConverter = new FuncValueConverter<bool, double>(b => b ? 0 : 1);
    }

    public void NotifyPitchSelectionChanged(PitchSelectionEventArgs<TPitch, TPitchGroup> e)
    {
        if (_sprayPresenter != null)
            _sprayPresenter.InvalidateRenderer();
    }

    public void CleanAreaSelection()
    {
        if (_sprayPresenter == null)
            return;
        // The area is cleared first and the presenter is then invalidated, so the removed
        // selection disappears from the drawing.
        _sprayPresenter.CleanSelectionArea();
        _sprayPresenter.InvalidateRenderer();
    }

    public void GetSavedAreaSelection()
    {
        if (_sprayPresenter == null)
            return;
        _sprayPresenter.GetSavedSelectionsArea();
    }

    public event EventHandler<PitchSelectionEventArgs<TPitch, TPitchGroup>> PitchSelectionChanged;

    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        base.OnApplyTemplate(e);
        _sprayPresenter.PitchSelectionChanged += ChildControlPitchSelectionChanged;
        TransformMatrix();
        // GetObservable emits the current value on subscribe, so the matrix is recomputed once
        // more for each of these subscriptions.
        this.GetObservable(ScaleProperty).Subscribe(_ => TransformMatrix());
        this.GetObservable(OffsetProperty).Subscribe(_ => TransformMatrix());
    }

    private void TransformMatrix()
    {
        if (_sprayPresenter != null)
            _sprayPresenter.ZoomMatrix = this.TransformToVisual(_sprayPresenter) ?? Matrix.Identity;
    }

    private void ChildControlPitchSelectionChanged(object sender, PitchSelectionEventArgs<TPitch, TPitchGroup> e)
    {
        // Builds new arguments from the same old and new pitches, so listeners receive this
        // control as the sender.
        RaisePitchSelectionChanged(new PitchSelectionEventArgs<TPitch, TPitchGroup>(e.OldPitches, e.NewPitches));
    }

    protected void RaisePitchSelectionChanged(PitchSelectionEventArgs<TPitch, TPitchGroup> e)
    {
        // Subscribers are notified before the presenter is redrawn.
        PitchSelectionChanged?.Invoke(this, e);
        NotifyPitchSelectionChanged(e);
    }

    public Rect GetAreaSelection()
    {
        // Returns an empty Rect with all fields zero when no presenter exists.
        return _sprayPresenter?.GetAreaSelection() ?? default;
    }

}
