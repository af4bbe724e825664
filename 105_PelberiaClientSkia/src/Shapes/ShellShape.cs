using System;
using System.Collections.ObjectModel;
using SkiaSharp;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Shapes.Abstraction.Link;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.Utilities;

namespace Pelberia.Client.Skia.Shapes
{
    /// <summary>
    /// A container button: shapes dropped or created inside it become its children. Its label is
    /// not drawn inside it but on a header row above its top edge, with an 'add' button at the
    /// row's right end (shown while editing, when the shell is large enough) that opens the menu
    /// for adding several buttons at once.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Shell:{Configuration?.Text}")]
    public class ShellShape : ShapeWithImage<IExtendedShapeConfiguration>, IShapeParent, ILinkableShape
    {
        private const float AddButtonSize = 16;
        private const float AddButtonGap = 4;
        private const int MinLabelFontSize = 6;

        public ShellShape(IExtendedShapeConfiguration config, Guid id, SKRect? bounds = null)
            : base(config ?? throw new ArgumentNullException(nameof(config)), id, ShapeType.Shell)
        {
            Bounds = bounds ?? Bounds;
            ConnectionPoints = new ObservableCollection<LinkConnectionPoint>();
            Links = new ObservableCollection<ILinkShape>();
        }

        public override SKSize MinSize => new SKSize(20, 20);

        public ObservableCollection<LinkConnectionPoint> ConnectionPoints { get; }

        public ObservableCollection<ILinkShape> Links { get; }

        public bool IsLinkingEnabled => Configuration is ILinkableShapeConfiguration;

        public override float BorderRounding => State.BorderRounding;

        public override Abstraction.Thickness Padding => State.Padding;

        /// <summary>
        /// A shell acts as a label: pressing it runs its links and tags, not a clip action.
        /// </summary>
        protected override void SetState(ShapeType type)
        {
            State = new ButtonShapeState(this);
        }

        /// <summary>
        /// The label is one line; longer text is cut off at the header row's width.
        /// </summary>
        public TextWrapping TextWrap => TextWrapping.NoWrap;

        /// <summary>
        /// The add button shows only on a shell that can hold a button: at least two button sizes
        /// wide and tall.
        /// </summary>
        public static bool ShouldAddButtonBeVisible(SKRect bounds) =>
            bounds.Width >= 2 * AddButtonSize && bounds.Height >= 2 * AddButtonSize;

        /// <summary>
        /// Lays out the header row above <paramref name="bounds"/>: the label from the left padding
        /// up to the add button (or the right padding), and the add button at the right. The row
        /// is as high as the taller of the two, so the label's Top is negative for bounds at the
        /// origin. With <paramref name="autoShrinkText"/> the paint's text size shrinks until the
        /// label fits the row width.
        /// </summary>
        public static (SKRect LabelBounds, SKRect AddButtonBounds) GetLabelAndAddButtonBounds(
            SKPaint paint,
            bool shouldAddButtonBeVisible,
            bool autoShrinkText,
            string? text,
            TextWrapping textWrap,
            SKRect bounds,
            Thickness padding,
            SKTextAlign horizontalAlignment,
            VerticalAlignment verticalAlignment,
            bool isUnderline,
            bool isBold,
            bool isItalic)
        {
            var buttonSpace = shouldAddButtonBeVisible ? AddButtonSize + AddButtonGap : 0;
            var labelWidth = Math.Max(0, bounds.Width - padding.Left - padding.Right - buttonSpace);
            var wrap = textWrap == TextWrapping.Wrap;

            var labelHeight = 0f;
            if (!string.IsNullOrEmpty(text))
            {
                if (autoShrinkText)
                {
                    SkiaTextUtils.AutoShrink(text, new SKSize(labelWidth, SkiaTextUtils.GetLineHeight(paint)), paint,
                        MinLabelFontSize, (int)paint.TextSize, wrap, false, isUnderline, isBold, isItalic);
                }

                labelHeight = CreateLabelText(paint, text, labelWidth, wrap, horizontalAlignment, isUnderline, isBold, isItalic)
                    .MeasuredHeight;
            }

            var rowHeight = Math.Max(labelHeight, shouldAddButtonBeVisible ? AddButtonSize : 0);
            var rowTop = bounds.Top - rowHeight;

            var labelTop = verticalAlignment switch
            {
                VerticalAlignment.Center => rowTop + (rowHeight - labelHeight) / 2,
                VerticalAlignment.Bottom => bounds.Top - labelHeight,
                _ => rowTop
            };
            var labelBounds = SKRect.Create(bounds.Left + padding.Left, labelTop, labelWidth, labelHeight);

            var addButtonBounds = shouldAddButtonBeVisible
                ? SKRect.Create(bounds.Right - padding.Right - AddButtonSize, rowTop + (rowHeight - AddButtonSize) / 2,
                    AddButtonSize, AddButtonSize)
                : SKRect.Empty;

            return (labelBounds, addButtonBounds);
        }

        /// <summary>
        /// Whether the location is on the add button; false when the button is not shown.
        /// </summary>
        public bool HitTestAddButton(SKPoint location)
        {
            var addButtonBounds = GetHeaderLayout(out _).AddButtonBounds;
            return !addButtonBounds.IsEmpty && addButtonBounds.Contains(location);
        }

        protected override ShapePartHit ContentHitTest(SKPoint location)
        {
            // The add button lies above the bounds but belongs to the shell.
            return HitTestAddButton(location) ? ShapePartHit.Inside : base.ContentHitTest(location);
        }

        public override void DrawContent(SKCanvas canvas, SKPaint paint, bool isEditing)
        {
            base.DrawContent(canvas, paint, isEditing);
            State.DrawContent(canvas, paint, isEditing);

            var (labelBounds, addButtonBounds) = GetHeaderLayout(out var labelPaint);
            using (labelPaint)
            {
                if (!string.IsNullOrEmpty(Configuration.Text))
                {
                    CreateLabelText(labelPaint, Configuration.Text, labelBounds.Width, TextWrap == TextWrapping.Wrap,
                            Configuration.HorizontalAlignment, Configuration.IsUnderline, Configuration.IsBold,
                            Configuration.IsItalic)
                        .Paint(canvas, labelBounds.Location);
                }
            }

            if (isEditing && !addButtonBounds.IsEmpty)
            {
                DrawAddButton(canvas, addButtonBounds);
            }
        }

        private (SKRect LabelBounds, SKRect AddButtonBounds) GetHeaderLayout(out SKPaint labelPaint)
        {
            labelPaint = SKFontGenerator.CreateSKPaintForText(Configuration);
            return GetLabelAndAddButtonBounds(labelPaint, ShouldAddButtonBeVisible(Bounds), Configuration.AutoShrinkText,
                Configuration.Text, TextWrap, Bounds, Padding, Configuration.HorizontalAlignment,
                Configuration.VerticalAlignment, Configuration.IsUnderline, Configuration.IsBold, Configuration.IsItalic);
        }

        private static Topten.RichTextKit.RichString CreateLabelText(SKPaint paint, string text, float width, bool wrap,
            SKTextAlign horizontalAlignment, bool isUnderline, bool isBold, bool isItalic) =>
            SkiaTextUtils.CreateRichText(text, paint, new SKRect(0, 0, width, 0), wrap, false, horizontalAlignment,
                false, isUnderline, isBold, isItalic);

        private static void DrawAddButton(SKCanvas canvas, SKRect bounds)
        {
            using var fill = new SKPaint { Color = SKColors.White, IsAntialias = true, Style = SKPaintStyle.Fill };
            using var stroke = new SKPaint { Color = SKColors.DimGray, IsAntialias = true, Style = SKPaintStyle.Stroke, StrokeWidth = 1.5f };

            var radius = bounds.Width / 2;
            canvas.DrawCircle(bounds.MidX, bounds.MidY, radius, fill);
            canvas.DrawCircle(bounds.MidX, bounds.MidY, radius, stroke);

            var arm = radius / 2;
            canvas.DrawLine(bounds.MidX - arm, bounds.MidY, bounds.MidX + arm, bounds.MidY, stroke);
            canvas.DrawLine(bounds.MidX, bounds.MidY - arm, bounds.MidX, bounds.MidY + arm, stroke);
        }
    }
}
