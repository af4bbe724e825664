/*
 * Extends the actionable shape configuration with an overridable reactive Fill and a derived
 * FillIsCustomColor flag that bindings are told to re-read whenever Fill changes. It also forwards
 * the border, fill transparency and fill style interface members to the base-class properties, so
 * both access routes share one state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DynamicData.Kernel;
using ReactiveUI;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Skia.ViewModels.Serialization;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.Shapes.ViewModels;
using SkiaSharp;

namespace Pelberia.Client.Controls.Tagging.ViewModels;

[TextOverlayTypeId("ExtendedShapeConfiguration")]
public class ExtendedShapeConfigurationViewModel :
    ActionableShapeConfigurationViewModel,
    IExtendedShapeConfiguration
{
    /// <summary>
    /// Colours in this list are never reported as custom by FillIsCustomColor, whether or not
    /// VariantsViewModel lists them.
    /// </summary>
    public IEnumerable<SKColor> DefaultColors = [SKColors.White, SKColors.Black];

    public ExtendedShapeConfigurationViewModel()
    {
        // WhenAnyValue also emits once on subscription, so FillIsCustomColor is announced as soon
        // as the object is built.
        this.WhenAnyValue(x => x.Fill).Subscribe(_ => this.RaisePropertyChanged(nameof(FillIsCustomColor)));
    }

    public ExtendedShapeConfigurationViewModel(ExtendedShapeConfigurationViewModel other) : base(other)
    {
        // FillIsCustomColor is computed from Fill, so bindings are told it changed whenever Fill
        // changes. Both constructors set this up.
        this.WhenAnyValue(x => x.Fill).Subscribe(_ => this.RaisePropertyChanged(nameof(FillIsCustomColor)));
    }

    public override SKColor Fill
    {
        get => _fill;
        // RaiseAndSetIfChanged raises nothing when the value is equal, so FillIsCustomColor is
        // only re-announced on a real change.
        set => this.RaiseAndSetIfChanged(ref _fill, value);
    }

    /// <summary>
    /// False when Fill matches a default colour or a colour that
    /// VariantsViewModel.IsPredefinedColor accepts, true otherwise. Example: White returns false
    /// from the first check without consulting VariantsViewModel.
    /// </summary>
    public bool FillIsCustomColor
    {
        get
        {
            if (DefaultColors.Any(x => x.Equals(Fill)))
            {
                return false;
            }
            return !VariantsViewModel.IsPredefinedColor(Fill);
        }
    }

    SKColor IShapeConfigurationWithBorder.BorderColor { get => base.BorderColor; set => base.BorderColor = value; }
    float IShapeConfigurationWithBorder.BorderColorTransparency { get => base.BorderColorTransparency; set => base.BorderColorTransparency = value; }

    ushort IShapeConfigurationWithBorderThickness.BorderThickness { get => base.BorderThickness; set => base.BorderThickness = value; }
    float IShapeConfigurationWithFill.FillTransparency { get => base.FillTransparency; set => base.FillTransparency = value; }

    FillStyle IShapeConfigurationWithFillStyle.FillStyle { get => base.FillStyle; set => base.FillStyle = value; }
}
