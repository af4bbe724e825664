/*
 * Holds the formatting and text state of an editable text box as reactive properties. Each setter
 * goes through RaiseAndSetIfChanged, so bindings are notified only when a value actually changes.
 * TextColorTransparency has no field of its own; it reads and rewrites the alpha channel of Color.
 * A subscription on Color in each constructor keeps its notifications in step. ResetToDefaults
 * copies one default configuration onto a set of shapes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ReactiveUI;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Skia.ViewModels.Helpers;
using Pelberia.Client.Controls.Skia.ViewModels.Serialization;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes;
using Pelberia.Client.Skia.Shapes.Interfaces;
using SkiaSharp;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels;

[TextOverlayTypeId("EditableTextBoxShapeConfiguration")]
public class EditableTextBoxShapeConfiguration
    : TextOverlayShapeConfiguration, IEditableTextBoxConfiguration
{
    /// <summary>
    /// The copy constructor writes these backing fields directly, so copying raises no change
    /// notifications for them.
    /// </summary>
    private SKTextAlign _horizontalAlignment;
    private VerticalAlignment _verticalAlignment;
    private bool _isBold;
    private bool _isItalic;
    private bool _isUnderline;
    private bool _isStroked;
    private SKColor _color;
    private string _text;
    private ushort _fontSize;
    private string _familyName;
    private bool _wrapText;
    private bool _autoShrinkText;
    private SKPoint? _controlPoint;

    /// <summary>
    /// Fields keep their type defaults here: text and family name null, font size 0, color
    /// all-zero.
    /// </summary>
    public EditableTextBoxShapeConfiguration()
    {
        // TextColorTransparency is computed from Color, so it is announced only through this
        // subscription. WhenAnyValue also emits the current value on subscribe, so one
        // notification fires at construction.
        this.WhenAnyValue(x => x.Color)
            .Subscribe(_ => ReactiveExtensions.RaisePropertyChanged(this, nameof(TextColorTransparency)));
    }

    /// <summary>
    /// The base constructor copies the shared border, fill and timing state before the
    /// text-specific fields below.
    /// </summary>
    public EditableTextBoxShapeConfiguration(IEditableTextBoxConfiguration other)
        : base(other)
    {
        _horizontalAlignment = other.HorizontalAlignment;
        _verticalAlignment = other.VerticalAlignment;
        _isBold = other.IsBold;
        _isItalic = other.IsItalic;
        _isUnderline = other.IsUnderline;
        _isStroked = other.IsStroked;
        _color = other.Color;
        _text = other.Text;
        _fontSize = other.FontSize;
        _familyName = other.FamilyName;
        _wrapText = other.WrapText;
        _autoShrinkText = other.AutoShrinkText;
        _controlPoint = other.ControlPoint;

        // This is registered after the fields are filled, so its first emission reflects the
        // copied color.
        this.WhenAnyValue(x => x.Color)
            .Subscribe(_ => ReactiveExtensions.RaisePropertyChanged(this, nameof(TextColorTransparency)));
    }

    /// <summary>
    /// Virtual, so a derived configuration can turn text editing off.
    /// </summary>
    public virtual bool IsTextEditable => true;
    
    [DataMember]
    public SKTextAlign HorizontalAlignment
    {
        get => _horizontalAlignment;
        set => this.RaiseAndSetIfChanged(ref _horizontalAlignment, value);
    }
    
    [DataMember] 
    public VerticalAlignment VerticalAlignment
    {
        get => _verticalAlignment;
        set => this.RaiseAndSetIfChanged(ref _verticalAlignment, value);
    }
    
    [DataMember]
    public bool IsBold
    {
        get => _isBold;
        set => this.RaiseAndSetIfChanged(ref _isBold, value);
    }
    
    [DataMember] 
    public bool IsItalic
    {
        get => _isItalic;
        set => this.RaiseAndSetIfChanged(ref _isItalic, value);
    }
    
    [DataMember]
    public bool IsUnderline
    {
        get => _isUnderline;
        set => this.RaiseAndSetIfChanged(ref _isUnderline, value);
    }
    
    [DataMember]
    public bool IsStroked
    {
        get => _isStroked;
        set => this.RaiseAndSetIfChanged(ref _isStroked, value);
    }
    
    [DataMember]
    public SKColor Color
    {
        get => _color;
        set => this.RaiseAndSetIfChanged(ref _color, value);
    }

    [DataMember]
    public float TextColorTransparency
    {
        // The value depends only on the alpha byte; red, green and blue play no part.
        get => TransparencyConverter.FromAlpha(Color.Alpha);
        set
        {
            var alpha = TransparencyConverter.ToAlpha(value);
            // The red, green and blue channels are kept and only the alpha is replaced. For
            // example, with color (255, 0, 0, 128) the result is (255, 0, 0, ToAlpha(value)).
            // Assigning Color raises its change, and the subscription then announces
            // TextColorTransparency.
            Color = new SKColor(Color.Red, Color.Green, Color.Blue, alpha);
        }
    }

    /// <summary>
    /// A plain auto-property: it raises no change notification and carries no DataMember attribute.
    /// IsStrokeEditable reads it.
    /// </summary>
    public bool IsSubtitle { get; set; }

    [DataMember]
    public string? Text
    {
        get => _text;
        set =>  this.RaiseAndSetIfChanged(ref _text, value);
    }

    [DataMember] 
    public ushort FontSize
    {
        get => _fontSize;
        set => this.RaiseAndSetIfChanged(ref _fontSize, value);
    }

    [DataMember]
    public string FamilyName
    {
        get => _familyName;
        set => this.RaiseAndSetIfChanged(ref _familyName, value);
    }

    [DataMember]
    public bool WrapText
    {
        get => _wrapText;
        set => this.RaiseAndSetIfChanged(ref _wrapText, value);
    }

    [DataMember]
    public bool AutoShrinkText
    {
        get => _autoShrinkText;
        set => this.RaiseAndSetIfChanged(ref _autoShrinkText, value);
    }

    [DataMember]
    public SKPoint? ControlPoint
    {
        get => _controlPoint;
        set => this.RaiseAndSetIfChanged(ref _controlPoint, value);
    }

    /// <summary>
    /// Recomputed on each read with no notification of its own, so it follows IsSubtitle only when
    /// read again.
    /// </summary>
    public virtual bool IsStrokeEditable => !IsSubtitle;

    /// <summary>
    /// Shapes in an empty sequence leave nothing changed, although the default configuration is
    /// still requested. Text and AutoShrinkText are not among the values copied, so a shape keeps
    /// its own content.
    /// </summary>
    public void ResetToDefaults(IEnumerable<IShape> shapes, Func<ShapeType, IShapeConfiguration> getDefaultConfiguration)
    {
        // The cast throws InvalidCastException if the delegate returns a configuration that does
        // not implement IEditableTextBoxConfiguration.
        var defaultConfiguration = (IEditableTextBoxConfiguration)getDefaultConfiguration(ShapeType.EditableTextBox);
        
        foreach (var shape in shapes)
        {
            // Each shape's configuration must also implement this interface, or the loop throws at
            // that shape. Shapes before it have already been reset.
            var configuration = (IEditableTextBoxConfiguration)shape.Configuration;
            configuration.BorderThickness = defaultConfiguration.BorderThickness;
            configuration.BorderColor = defaultConfiguration.BorderColor;
            configuration.Fill = defaultConfiguration.Fill;
            configuration.FillStyle = defaultConfiguration.FillStyle;

            // The whole color is copied, alpha included, so text transparency returns to the
            // default as well.
            configuration.Color = defaultConfiguration.Color;
            configuration.HorizontalAlignment = defaultConfiguration.HorizontalAlignment;
            configuration.VerticalAlignment = defaultConfiguration.VerticalAlignment;
            configuration.FamilyName = defaultConfiguration.FamilyName;
            configuration.FontSize = defaultConfiguration.FontSize;
            configuration.WrapText = defaultConfiguration.WrapText;
            configuration.IsBold = defaultConfiguration.IsBold;
            configuration.IsItalic = defaultConfiguration.IsItalic;
            configuration.IsUnderline = defaultConfiguration.IsUnderline;
            configuration.IsStroked = defaultConfiguration.IsStroked;
            configuration.ElementRotationAngle = defaultConfiguration.ElementRotationAngle;
            configuration.TimingMode = defaultConfiguration.TimingMode;

            // A null default control point is copied as null.
            configuration.ControlPoint = defaultConfiguration.ControlPoint;
        }
    }
}
