/*
 * Holds the persisted settings for one bulk text overlay shape, which is a text box shape with
 * extra column, header, visibility and width data. Members marked DataMember are serialized and
 * those marked IgnoreDataMember are not. IsVisible and DirectTextEditEnabled raise ReactiveUI
 * change notifications when their values change. The class enforces two rules: LogicalWidth must
 * lie between 0 and 1, and TimingMode is fixed. ResetToDefaults copies style values from a default
 * configuration onto a set of shapes. ShouldBeVisible decides whether a hidden overlay should be
 * shown for a given text.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ReactiveUI;
using Pelberia.Client.Controls.Skia.ViewModels.Serialization;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Enums;
using Pelberia.Client.Skia.Shapes.Interfaces;
using SkiaSharp;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels
{
    [TextOverlayTypeId(nameof(BulkTextOverlayShapeConfiguration))]
    public class BulkTextOverlayShapeConfiguration : EditableTextBoxShapeConfiguration, IBulkTextOverlayConfiguration, IResettableConfiguration
    {
        private bool _isVisible;
        private float _logicalWidth;

        [DataMember]
        public string ColumnId { get; set; }

        [DataMember]
        public string Header { get; set; }

        [IgnoreDataMember]
        public string DisplayTextHeaderPrefix { get; set; }

        [IgnoreDataMember]
        private bool _directTextEditEnabled;

        /// <summary>
        /// Not persisted, and it drives IsTextEditable, so the text is editable only while this
        /// flag is set.
        /// </summary>
        [IgnoreDataMember]
        public bool DirectTextEditEnabled
        {
            get { return _directTextEditEnabled; }
            set { this.RaiseAndSetIfChanged(ref _directTextEditEnabled, value); }
        }

        public override bool IsTextEditable => DirectTextEditEnabled;

        /// <summary>
        /// Nullable, so null stands for "no order assigned", which is distinct from 0.
        /// </summary>
        [DataMember]
        public uint? BulkTextOverlayPlacementOrder { get; set; }

        [DataMember]
        public bool IsInitialized { get; set; }

        [DataMember]
        public bool IsStacked { get; set; }

        [DataMember]
        public bool WasHiddenByUser { get; set; }

        [DataMember]
        public bool IsVisibleWhenHasData { get; set; }

        [DataMember]
        public bool IsIgnoringHeader { get; set; }

        [DataMember]
        public bool IsVisible
        {
            get { return _isVisible; }
            set { this.RaiseAndSetIfChanged(ref _isVisible, value); }
        }

        /// <summary>
        /// The value is a fraction between 0 and 1 inclusive. For example, 0.5 is stored, while 1.2
        /// or -0.1 throws and leaves the previous value in place. Unlike IsVisible, the setter
        /// raises no change notification.
        /// </summary>
        [DataMember]
        public float LogicalWidth
        {
            get { return _logicalWidth; }
            set
            {
                if (value < 0.0f || value > 1.0f)
                {
                    throw new System.ArgumentOutOfRangeException(nameof(LogicalWidth), "Valid range is 0.0 - 1.0");
                }

                _logicalWidth = value;
            }
        }

        /// <summary>
        /// The getter always returns DisplayForFullClip whatever was assigned. Assigning that same
        /// value is accepted and does nothing, and assigning any other mode throws
        /// InvalidOperationException.
        /// </summary>
        public override TimingMode TimingMode
        {
            get => TimingMode.DisplayForFullClip;
            set
            {
                if (value != TimingMode.DisplayForFullClip)
                {
                    throw new System.InvalidOperationException("BulkTextOverlayShapeConfiguration: TimingMode is always DisplayForFullClip");
                }
            }
        }

        /// <summary>
        /// The method works only on the shapes passed in and never touches this instance's own
        /// fields. Each shape's Configuration, and the default from the factory, is cast to
        /// IBulkTextOverlayConfiguration, so any other configuration type throws
        /// InvalidCastException. Sixteen style and position values are copied, but column, header,
        /// visibility and width data are kept. If a target is this class, copying a TimingMode
        /// other than DisplayForFullClip throws, and the shapes already updated keep their new
        /// values.
        /// </summary>
        public void ResetToDefaults(IEnumerable<IShape> shapes, System.Func<ShapeType, IShapeConfiguration> getDefaultConfiguration)
        {
            var defaultConfiguration = (IBulkTextOverlayConfiguration)getDefaultConfiguration(ShapeType.BulkTextOverlay);

            foreach (var shape in shapes)
            {
                var dataConfiguration = (IBulkTextOverlayConfiguration)shape.Configuration;

                dataConfiguration.BorderThickness = defaultConfiguration.BorderThickness;
                dataConfiguration.BorderColor = defaultConfiguration.BorderColor;
                dataConfiguration.Fill = defaultConfiguration.Fill;
                dataConfiguration.FillStyle = defaultConfiguration.FillStyle;
                dataConfiguration.Color = defaultConfiguration.Color;
                dataConfiguration.HorizontalAlignment = defaultConfiguration.HorizontalAlignment;
                dataConfiguration.VerticalAlignment = defaultConfiguration.VerticalAlignment;
                dataConfiguration.FamilyName = defaultConfiguration.FamilyName;
                dataConfiguration.FontSize = defaultConfiguration.FontSize;
                dataConfiguration.WrapText = defaultConfiguration.WrapText;
                dataConfiguration.IsBold = defaultConfiguration.IsBold;
                dataConfiguration.IsItalic = defaultConfiguration.IsItalic;
                dataConfiguration.IsUnderline = defaultConfiguration.IsUnderline;
                dataConfiguration.ElementRotationAngle = defaultConfiguration.ElementRotationAngle;
                dataConfiguration.ControlPoint = defaultConfiguration.ControlPoint;
                dataConfiguration.TimingMode = defaultConfiguration.TimingMode;
            }
        }

        /// <summary>
        /// Returns true only when all four conditions hold. For example, with IsVisibleWhenHasData
        /// true, text "abc", IsVisible false and WasHiddenByUser false, the result is true. If the
        /// text is null or empty, or the overlay is already visible, or the user hid it, the result
        /// is false.
        /// </summary>
        public bool ShouldBeVisible(string text)
        {
            return IsVisibleWhenHasData
                && !string.IsNullOrEmpty(text)
                && !IsVisible
                && !WasHiddenByUser;
        }

        /// <summary>
        /// Always false, so the stroke cannot be edited on this shape type.
        /// </summary>
        public override bool IsStrokeEditable
        {
            get { return false; }
        }

        /// <summary>
        /// These explicit interface members forward to the base class, so code that holds the shape
        /// through one of these interfaces, such as ResetToDefaults, reads and writes the same
        /// stored values as the base properties.
        /// </summary>
        SKColor IShapeConfigurationWithBorder.BorderColor
        {
            get => base.BorderColor;
            set => base.BorderColor = value;
        }
        
        float IShapeConfigurationWithBorder.BorderColorTransparency
        {
            get => base.BorderColorTransparency;
            set => base.BorderColorTransparency = value;
        }
        
        ushort IShapeConfigurationWithBorderThickness.BorderThickness
        {
            get => base.BorderThickness;
            set => base.BorderThickness = value;
        }
        
        float IShapeConfigurationWithFill.FillTransparency
        {
            get => base.FillTransparency;
            set => base.FillTransparency = value;
        }
        
        FillStyle IShapeConfigurationWithFillStyle.FillStyle
        {
            get => base.FillStyle;
            set => base.FillStyle = value;
        }
    }
}
