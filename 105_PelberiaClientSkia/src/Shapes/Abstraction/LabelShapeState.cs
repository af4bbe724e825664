/*
 * Base state for shapes that draw a text label and run an action when executed. The constructor
 * subscribes to shape bounds and configuration changes to drop one cached text layout, which
 * DrawText rebuilds lazily through the render cache on the next paint. ExecuteCommand builds a
 * ShapeActionData, lets taggable configurations up the parent chain enrich it, then fires the
 * configured link commands and the shape's own action command. When reached through an activation
 * link that carries root data, it skips its own command, and it also skips links if the shape
 * already appears in that chain.
 */
using System;
using DynamicData;
using ReactiveUI;
using SkiaSharp;
using System.Reactive;
using System.Reactive.Linq;
using System.Linq;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.Utilities;
using Pelberia.Client.Skia.ViewModels;

namespace Pelberia.Client.Skia.Shapes.Abstraction
{
    public abstract class LabelShapeState : BaseShapeState
    {
        /// <summary>
        /// One key holds the whole label layout, so any invalidation throws away both the text
        /// layout and its position together.
        /// </summary>
        private const string LabelTextCacheKey = "LabelTextCacheKey";
        private readonly RenderCache _renderCache = new();

        protected LabelShapeState(IActionableShape shape) : base(shape)
        {
            // Skip(1) drops the current value that WhenAnyValue emits on subscription, so only
            // later bounds changes clear the cache.
            Shape.WhenAnyValue(x => x.Bounds).Skip(1).Subscribe(_ => InvalidateLabelTextCache());
            Shape.Configuration.ObservePropertyChanged().Subscribe(_ => InvalidateLabelTextCache());
        }

        public override float BorderRounding => 4;
        public override Thickness Padding => new(7);
        public override bool IsEnabled => !Configuration.EnforceDisabled;

        public IActionableShapeConfiguration Configuration => (IActionableShapeConfiguration)Shape.Configuration;
        protected virtual bool CanDrawStroke => Configuration.IsStroked;

        public override void DrawContent(SKCanvas canvas, SKPaint paint, bool isEditing)
        {
            DrawText(canvas);
        }

        public void DrawText(SKCanvas canvas)
        {
            var displayText = GetDisplayText();
            if (string.IsNullOrEmpty(displayText)) return;

            var area = Shape.Bounds;
            // The text area is the bounds shrunk by padding; with bounds (0,0,100,40) and padding
            // 7 on every side it becomes (7,7,93,33).
            area = new SKRect(area.Left + Shape.Padding.Left, area.Top + Shape.Padding.Top,
                area.Right - Shape.Padding.Right, area.Bottom - Shape.Padding.Bottom);

            // Once an entry exists it is returned regardless of the text and area passed here; a
            // new layout is built only after the constructor's subscriptions have invalidated the
            // key.
            var cachedText = GetCachedLabelText(displayText, area);

            canvas.Save();

            // Clipping uses Bounds rather than the padded area, so text may reach into the padding
            // but is not painted outside the shape.
            canvas.ClipRect(Bounds);

            cachedText.RichText.Paint(canvas, cachedText.TextPosition);

            canvas.Restore();
        }

        public override void ExecuteCommand(ExecuteShapeCommandArgs executionArgs)
        {
            var actionData = new ShapeActionData(Shape.Id, ShapeActionData.ActionState.Default, string.Empty,
                Configuration.LagTime, Configuration.LeadTime, Configuration.Fill.ToString(), Shape, executionArgs.LinkSource);

            EnrichData(actionData);

            var executeCommand = true;
            var skipProcessLinks = false;
            // Only activation-link executions with root data reach this branch, and they never run
            // this shape's own command.
            if (executionArgs.ExecutionSource == ShapeExecutionSource.ActivationLink && executionArgs.ActivationLinkRootData != null)
            {
                // if one of activations source is equal to the current link shape
                // then we need to break a chain of activations because it will be a loop
                executeCommand = false;
                var rootData = executionArgs.ActivationLinkRootData;
                // If this shape is already one of the root's actions, its links are skipped to
                // stop a loop; otherwise it is recorded as an activation so later links in the
                // chain can detect it.
                if (rootData.GetAllActions().Any(a => a.ShapeSource == actionData.ShapeSource))
                {
                    skipProcessLinks = true;
                }
                else
                {
                    // rootData parameter doesn't have to be activation
                    executionArgs.ActivationLinkRootData.Activations.Add(actionData);
                }
            }

            if (!skipProcessLinks)
            {
                TryExecuteLinks(actionData, executionArgs);
            }

            if (executeCommand)
            {
                Configuration.ElementActionCommand.Execute(actionData);
            }
            
            // This is set on every path, even when neither links nor the command ran.
            LastExecuteTime = DateTime.Now;
        }

        protected void TryExecuteLinks(ShapeActionData fromActionData, ExecuteShapeCommandArgs executionArgs)
        {
            // Each link kind runs only when the configuration implements its interface and both
            // its ids and its command are non-null; the three are checked independently, in the
            // order exclusive, activation, deactivation.
            if (Configuration is IExclusiveLinkableShapeConfiguration exclusiveLinks && exclusiveLinks.ExclusiveLinkIds != null && exclusiveLinks.ExclusiveLinkActionCommand != null)
            {
                exclusiveLinks.ExclusiveLinkActionCommand.Execute(new ExecuteLinkCommandArgs(Shape, fromActionData));
            }

            if (Configuration is IActivationLinkableShapeConfiguration activationLinks && activationLinks.ActivationLinkIds != null && activationLinks.ActivationLinkActionCommand != null)
            {
                // A chain that starts here uses this action as its root, so the loop check in
                // ExecuteCommand can find this shape further down.
                activationLinks.ActivationLinkActionCommand.Execute(new ActivateLinkCommandArgs(Shape, fromActionData, executionArgs.ActivationLinkRootData ?? fromActionData));
            }
            
            if (Configuration is IDeactivationSourceLinkableShapeConfiguration deactivationLinks && deactivationLinks.DeactivationLinkIds != null && deactivationLinks.DeactivationLinkActionCommand != null)
            {
                deactivationLinks.DeactivationLinkActionCommand.Execute(new ExecuteLinkCommandArgs(Shape, fromActionData));
            }
        }

        protected void EnrichData(ShapeActionData shapeActionData)
        {
            // Walks from this shape up through parents, enriching the data from the innermost
            // configuration outward, and stops at the first configuration that is not taggable or
            // at a shape without a parent.
            IShape? parentShape = Shape;
            while (true)
            {
                if (parentShape?.Configuration is not ITaggableTextBoxConfiguration taggable)
                    break;

                taggable.EnrichActionData(shapeActionData);

                parentShape = (parentShape as IShapeWithParent)?.Parent;
            }
        }

        private void InvalidateLabelTextCache()
        {
            _renderCache.InvalidateItem(LabelTextCacheKey);
        }

        private string GetDisplayText()
        {
            // Shell shapes never show their configured text.
            string? label = !string.IsNullOrWhiteSpace(Configuration.Text) && Shape.ShapeType != ShapeType.Shell
                ? Configuration.Text
                : null;

            string? hotkey = Configuration.ShowHotkey && Configuration.Hotkey != HotKey.None
                ? $"({Configuration.Hotkey})"
                : null;

            if (label == null)
            {
                return hotkey ?? string.Empty;
            }

            // For text "Start" with hotkey F5 shown this gives "Start", a newline, then "(F5)";
            // with no text only "(F5)"; with neither an empty string, which makes DrawText return
            // early.
            return hotkey == null
                ? label
                : label + Environment.NewLine + hotkey;
        }

        private CachedLabelText GetCachedLabelText(string displayText, SKRect area)
        {
            return _renderCache.GetOrCreateItem(LabelTextCacheKey,
                () => CreateCachedLabelText(displayText, area));
        }

        private CachedLabelText CreateCachedLabelText(string displayText, SKRect area)
        {
            var skPaint = SKFontGenerator.CreateSKPaintForText(Configuration);

            // When auto-shrink is on, truncation is turned off so that the shrunk text is laid out
            // in full.
            var singleLineHeightLimit = Configuration.AutoShrinkText;
            if (Configuration.AutoShrinkText)
            {
                // The paint is passed with a size range from 6 up to its current text size, with
                // wrapping allowed, before the layout is created from that same paint.
                SkiaTextUtils.AutoShrink(displayText, area.Size, skPaint,
                    6, (int)skPaint.TextSize, canWrap: true,
                    isStroked: CanDrawStroke, Configuration.IsUnderline, Configuration.IsBold, Configuration.IsItalic);
            }

            var richText = SkiaTextUtils.CreateRichText(displayText, skPaint, area, true,
                canTruncate: !singleLineHeightLimit,
                Configuration.HorizontalAlignment, isStroked: CanDrawStroke, Configuration.IsUnderline,
                Configuration.IsBold, Configuration.IsItalic);

            // True when the laid-out text is shorter than the area, and passed to CalculateTopLeft
            // together with the vertical alignment.
            var autoShrink = richText.MeasuredHeight < area.Height;

            var textDrawingPositionPoint = SkiaTextUtils.CalculateTopLeft(area,
                richText.MeasuredHeight, autoShrink, Configuration.VerticalAlignment);

            return new CachedLabelText
            {
                RichText = richText,
                TextPosition = textDrawingPositionPoint
            };
        }
        
        /// <summary>
        /// Holds the layout together with its top-left point, so repeated paints skip both
        /// measurement and positioning.
        /// </summary>
        private sealed class CachedLabelText
        {
            public required Topten.RichTextKit.RichString RichText { get; init; }
            public required SKPoint TextPosition { get; init; }
        }
    }
}
