/*
 * Turns a shape into a button that sends on or off action data and shows its state on the canvas.
 * ExecuteCommand picks the action state, builds the action data, then either queues it into link
 * data or sends it through the configuration's command, toggling IsPlaying for toggle-style
 * buttons. Drawing adds a corner indicator, which is an A or M glyph or a small circle for text
 * boxes, plus a gradient sweep whose position comes from the one animation in the storyboard.
 * GetStoryboard refreshes that animation from the current bounds, so it must be called before the
 * sweep can move sensibly.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Pelberia.Client.Skia.Animations;
using Pelberia.Client.Skia.Extensions;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.ViewModels;
using Serilog;
using SkiaSharp;

namespace Pelberia.Client.Skia.Shapes.Abstraction;

public class ButtonShapeState : LabelShapeState, IAnimatableShapeState
{
    #region Constants

    private static readonly SKColor WhiteWithAlpha = SKColors.White.WithAlpha(128);
    private static readonly SKColor BlackWithAlpha = SKColors.Black.WithAlpha(128);

    private static readonly SKColor ClipIndicatorFillColor = SKColors.White.WithAlpha(128);
    private static readonly SKColor ClipIndicatorOutlineColor = SKColors.Black.WithAlpha(128);
    private static readonly SKFont ClipIndicatorFont = new(SKTypeface.Default, 10, 1, 0) { Embolden = true };

    private static readonly SKColor LabelIndicatorShadowColor = SKColors.DimGray.WithAlpha(192);
    private static readonly SKColor SustainedLabelDisarmedColor = new(200, 45, 45); // Red
    private static readonly SKColor SustainedLabelArmedColor = new(40, 170, 55); // Green
    private static readonly SKPaint LabelIndicatorPaint = new() { Color = LabelIndicatorShadowColor, IsStroke = true, StrokeWidth = 0.75f, IsAntialias = true };

    private static readonly SKPaint SustainedLabelDisarmedPaint = new()
    {
        Color = SustainedLabelDisarmedColor,
        IsAntialias = true,
        Style = SKPaintStyle.Fill
    };

    private static readonly SKPaint SustainedLabelArmedPaint = new()
    {
        Color = SustainedLabelArmedColor,
        IsAntialias = true,
        Style = SKPaintStyle.Fill
    };

    #endregion

    #region Constructors

    /// <summary>
    /// The storyboard holds only this one animation, and it is reconfigured rather than replaced.
    /// </summary>
    public ButtonShapeState(IActionableShape shape) : base(shape)
    {
        _storyboard.Animations.Add(_animation);
    }

    #endregion

    #region Properties

    public override Thickness Padding
    {
        get
        {
            // Border plus two, so a border of 3 gives a padding of 5.
            ushort padding = (ushort)(Configuration.BorderThickness + 2);

            // Leave room for the indicator in the shape corner.
            if (Shape.ShapeType is ShapeType.TextBox or ShapeType.AutoClip or ShapeType.ManualClip)
            {
                // Clip and text box shapes add the 5-unit indicator width left and right only, so
                // padding 5 becomes 10 horizontally and stays 5 vertically.
                ushort horizontalPadding = Math.Max(
                    padding,
                    (ushort)(padding + ClipIndicatorApproxWidth));
                return new(horizontalPadding, padding, horizontalPadding, padding);
            }

            return new(padding);
        }
    }

    /// <summary>
    /// A non-label with zero lead and lag time is a staged action: each click toggles it on or off
    /// instead of firing once.
    /// </summary>
    protected bool IsStagedAction => !IsActingAsLabel() && Configuration.LeadTime == 0 && Configuration.LagTime == 0;
    protected bool IsSustainedLabel => Shape?.ShapeType == ShapeType.TextBox && Configuration.IsSustained;
    protected bool UsesToggleAnimation => IsStagedAction || IsSustainedLabel;

    public bool IsPlaying { get; private set; }

    /// <summary>
    /// Ignored for one-shot buttons, so their IsPlaying never changes from outside.
    /// </summary>
    public void SetIsPlaying(bool isPlaying)
    {
        if (UsesToggleAnimation)
            IsPlaying = isPlaying;
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Its duration is overwritten by RefreshAnimationConfig before each run.
    /// </summary>
    private readonly DoubleAnimation _animation = new() { Duration = 1000, IsRevert = true };
    private const ushort ClipIndicatorMargin = 2;
    private const ushort ClipIndicatorApproxWidth = 5; // AutoClip/ManualClip indicators are single glyphs with a centered origin.
    private const ushort LabelIndicatorCenterOffset = 10;
    private const ushort LabelIndicatorRadius = 4;
    private const int SustainedLabelAnimationDurationMs = 1500;

    // This guid is used to keep track of the current PLAY 
    // operation. It is used to determine which PLAY/STOP
    // command is to be sent to the device.
    private Guid _currentOperationId = Guid.Empty;

    private readonly Storyboard _storyboard = new();
    /// <summary>
    /// Starts as half-transparent white; CalcIndicatorColor replaces it only for manual clips and
    /// sustained labels.
    /// </summary>
    private SKColor _animatedClipIndicatorColor = new(255, 255, 255, 128);

    #endregion

    #region Draw Methods

    /// <summary>
    /// Indicator and sweep are drawn after the base content so they sit on top; the sweep is
    /// suppressed while editing.
    /// </summary>
    public override void DrawContent(SKCanvas canvas, SKPaint paint, bool isEditing)
    {
        base.DrawContent(canvas, paint, isEditing);

        // The colour is skipped only while editing with an unfinished animation.
        if (ShouldDrawAnimation(isEditing) || ShouldDrawIndicator())
            CalcIndicatorColor();

        DrawIndicator(canvas);
        if (ShouldDrawAnimation(isEditing))
            DrawAnimation(canvas, Bounds);
    }

    /// <summary>
    /// For text boxes, a radius-4 circle is added 10 units in from the top-left corner; with
    /// even-odd filling, the part of the background it overlaps is left unfilled, so the indicator
    /// circle shows through a hole.
    /// </summary>
    public void OnDrawingBackground(SKPath backgroundPath)
    {
        if (Shape.ShapeType == ShapeType.TextBox)
        {
            backgroundPath.AddCircle(Bounds.Location.X + LabelIndicatorCenterOffset, Bounds.Location.Y + LabelIndicatorCenterOffset, LabelIndicatorRadius);
            backgroundPath.FillType = SKPathFillType.EvenOdd;
        }
    }

    public bool ShouldDrawAnimation(bool isEditing)
    {
        return !isEditing && !_animation.IsCompleted;
    }

    private bool ShouldDrawIndicator()
    {
        return _animation.IsCompleted;
    }

    /// <summary>
    /// If the fill's brightness differs from white's by more than 15, white is used, otherwise
    /// black. A fill of (240,240,240) has brightness 240, a distance of 15, so it gets black.
    /// </summary>
    private void CalcIndicatorColor()
    {
        if (Shape.ShapeType == ShapeType.ManualClip || IsSustainedLabel)
        {
            // Now calculate the animation color

            double colorDistance = GetColorDistance(Configuration.Fill, SKColors.White);

            _animatedClipIndicatorColor = colorDistance > 15 ? WhiteWithAlpha : BlackWithAlpha;
        }
    }

    #endregion

    /// <summary>
    /// With width 100 and border 2, the strip is 44 wide and 4 shorter than the bounds, and starts
    /// at left + 2 + Target. Target runs from -50 to 96 per RefreshAnimationConfig, so the strip
    /// enters from outside the left edge.
    /// </summary>
    public void DrawAnimation(SKCanvas canvas, SKRect bounds)
    {
        // Calculate the width of the animation
        float width = bounds.Width / 2 - Configuration.BorderThickness * 2;

        SKRect animationRect = SKRect.Create(
            bounds.Location + new SKPoint(Configuration.BorderThickness + (float)_animation.Target, Configuration.BorderThickness),
            new SKSize(width - Configuration.BorderThickness, bounds.Height - 2 * Configuration.BorderThickness));

        // Save and Restore confine the clip to this sweep so later drawing on the canvas is not
        // clipped.
        canvas.Save();

        // Set the clipping to the shape's bounding rectangle
        canvas.ClipRect(bounds, SKClipOperation.Intersect);

        SKColor transparentColor = _animatedClipIndicatorColor.WithAlpha(0);
        SKColor colorToFlash = _animatedClipIndicatorColor;
        // The colour order is swapped while the animation reverts, so the visible edge changes
        // side on the return pass.
        SKColor[] colors = _animation.IsReverting ?
                     new[] { colorToFlash, transparentColor } :
                     new[] { transparentColor, colorToFlash };

        // Draw the animation rectangle with no border
        canvas.DrawLinearGradient(animationRect, colors);

        canvas.Restore();
    }

    private void DrawIndicator(SKCanvas canvas)
    {
        switch (Shape.ShapeType)
        {
            case ShapeType.AutoClip:
                DrawClipIndicator(canvas, "A");
                break;
            case ShapeType.ManualClip:
                DrawClipIndicator(canvas, "M");
                break;
            // Sustained labels get a filled state dot; other text boxes get only an outlined
            // circle.
            case ShapeType.TextBox:
                if (IsSustainedLabel)
                    DrawSustainedLabelIndicator(canvas);
                else if (!IsSustainedLabel)
                    DrawLabelIndicatorShadow(canvas);
                break;
        }
    }

    /// <summary>
    /// The glyph sits border + 2 from the left, with its baseline 7 lower again; a border of 2
    /// gives x = left + 4 and y = top + 11.
    /// </summary>
    private void DrawClipIndicator(SKCanvas canvas, string text)
    {
        int padding = Configuration.BorderThickness + ClipIndicatorMargin;
        float x = Bounds.Location.X + padding;
        float y = Bounds.Location.Y + padding + 7;

        DrawTextWithOutline(canvas, text, x, y, ClipIndicatorFont, ClipIndicatorFillColor, ClipIndicatorOutlineColor);
    }

    // Method to draw text with outline
    private void DrawTextWithOutline(SKCanvas canvas, string text, float x, float y, SKFont font, SKColor fillColor, SKColor outlineColor)
    {
        // Draw outline first
        using SKPaint outlinePaint = new SKPaint
        {
            Color = outlineColor,
            StrokeWidth = 1,
            Style = SKPaintStyle.Stroke
        };
        // The outline is drawn first so the fill covers its inner half, leaving a thin dark edge
        // around the letter.
        canvas.DrawText(text, x, y, font, outlinePaint);

        // Draw fill text
        using SKPaint fillPaint = new SKPaint
        {
            Color = fillColor,
            Style = SKPaintStyle.Fill
        };
        canvas.DrawText(text, x, y, font, fillPaint);
    }

    private void DrawLabelIndicatorShadow(SKCanvas canvas)
    {
        canvas.DrawCircle(Bounds.Location.X + LabelIndicatorCenterOffset, Bounds.Location.Y + LabelIndicatorCenterOffset, LabelIndicatorRadius,
            LabelIndicatorPaint);
    }

    private void DrawSustainedLabelIndicator(SKCanvas canvas)
    {
        float centerX = Bounds.Location.X + LabelIndicatorCenterOffset;
        float centerY = Bounds.Location.Y + LabelIndicatorCenterOffset;

        // Green while playing, red otherwise; the radius of 3.5 keeps the dot inside the radius-4
        // hole cut in the background.
        SKPaint indicatorPaint = IsPlaying ? SustainedLabelArmedPaint : SustainedLabelDisarmedPaint;

        canvas.DrawCircle(centerX, centerY, LabelIndicatorRadius - 0.5f, indicatorPaint);
    }

    /// <summary>
    /// Sustained labels always report their shape id. Other buttons report the current operation
    /// id, which stays empty until a staged action first turns on.
    /// </summary>
    public override string CurrentRequestorId => IsSustainedLabel
        ? Shape.Id.ToString()
        : _currentOperationId.ToString();

    public override void ExecuteCommand(ExecuteShapeCommandArgs executionArgs)
    {
        // A cancel forces a sustained label off and a user click toggles it. Any other source goes
        // to the label base and stops there if the label is playing; when it is not playing, the
        // time is recorded and nothing else runs.
        if (IsSustainedLabel)
        {
            if (executionArgs.IsCancel)
            {
                IsPlaying = false;
            }
            else if (executionArgs.ExecutionSource == ShapeExecutionSource.UserClick)
            {
                IsPlaying = !IsPlaying;
            }
            else
            {
                base.ExecuteCommand(executionArgs);
                if (IsPlaying)
                    return;
            }

            if (!IsPlaying)
            {
                LastExecuteTime = DateTime.Now;
                return;
            }
        }

        // Forced labels, text boxes and shells use label behaviour and send nothing from here; a
        // sustained label that is playing also ends here.
        if (IsActingAsLabel())
        {
            base.ExecuteCommand(executionArgs);
            return;
        }

        ShapeActionData.ActionState actionState = ShapeActionData.ActionState.On;

        // A new id is made only when turning on, so the following off reuses it: the first click
        // sends On with id G, and the second sends Off with G.
        if (IsStagedAction)
        {
            IsPlaying = !IsPlaying;

            actionState = IsPlaying ? ShapeActionData.ActionState.On : ShapeActionData.ActionState.Off;

            if (actionState == ShapeActionData.ActionState.On)
                _currentOperationId = Guid.NewGuid();
        }

        // Manual clips always send zero lag and lead time.
        ushort lagTime = Shape.ShapeType == ShapeType.ManualClip ? (ushort)0 : Configuration.LagTime;
        ushort leadTime = Shape.ShapeType == ShapeType.ManualClip ? (ushort)0 : Configuration.LeadTime;

        ShapeActionData shapeActionData = new(
            Shape.Id,
            actionState,
            CurrentRequestorId,
            lagTime,
            leadTime,
            Configuration.Fill.ToString(),
            Shape,
            executionArgs.LinkSource);

        EnrichData(shapeActionData);


        // A cancel never sends. A deactivation link queues the data on its source instead of
        // sending it.
        bool shouldSendCommand = !executionArgs.IsCancel;
        if (executionArgs.ExecutionSource == ShapeExecutionSource.DeactivationLink)
        {
            executionArgs.LinkSourceData.Deactivations.Add(shapeActionData);
            shouldSendCommand = false;
        }

        // Links run for one-shot buttons, or for staged ones only when turning on.
        if (!IsStagedAction || IsPlaying)
        {
            bool stopExecution = false;
            // Under an activation root, the data is queued on the root, not sent. If the root
            // already holds an action from this shape, link execution stops, so the shape is not
            // added twice.
            if (executionArgs.ExecutionSource == ShapeExecutionSource.ActivationLink && executionArgs.ActivationLinkRootData != null)
            {
                shouldSendCommand = false;

                if (executionArgs.ActivationLinkRootData.GetAllActions().Any(a => a.ShapeSource == shapeActionData.ShapeSource))
                    stopExecution = true;
                else
                    executionArgs.ActivationLinkRootData.Activations.Add(shapeActionData);
            }

            if (!stopExecution)
                TryExecuteLinks(shapeActionData, executionArgs);
        }

        // Send command
        if (shouldSendCommand)
            Configuration.ElementActionCommand.Execute(shapeActionData);
    }

    #region Animation Methods

    public StoryboardEvent GetStoryboard()
    {
        return GetStoryboard(Bounds);
    }

    /// <summary>
    /// One-shot buttons always Begin; toggle buttons Begin while playing and Pause otherwise.
    /// </summary>
    public StoryboardEvent GetStoryboard(SKRect bounds)
    {
        RefreshAnimationConfig(bounds);
        StoryboardEvent.EventType eventType = StoryboardEvent.EventType.Begin;

        if (UsesToggleAnimation)
        {
            eventType = IsPlaying ? StoryboardEvent.EventType.Begin : StoryboardEvent.EventType.Pause;
        }

        return new()
        {
            Storyboard = _storyboard,
            Type = eventType
        };
    }

    /// <summary>
    /// Reuses the storyboard as it is, without refreshing it from the bounds.
    /// </summary>
    public StoryboardEvent GetCurrentlyRunningStoryboard()
    {
        StoryboardEvent.EventType eventType = StoryboardEvent.EventType.Continue;

        return new()
        {
            Storyboard = _storyboard,
            Type = eventType
        };
    }

    /// <summary>
    /// Toggle animations repeat. For width 100 and border 2 the animation runs from -50 to 96,
    /// matching the strip offset in DrawAnimation.
    /// </summary>
    private void RefreshAnimationConfig(SKRect bounds)
    {
        _animation.IsRepeat = UsesToggleAnimation;
        _animation.Duration = GetAnimationDurationMs();
        _animation.From = -(bounds.Width / 2f);
        _animation.To = bounds.Width - 2 * Configuration.BorderThickness;
    }

    /// <summary>
    /// 1500 ms for sustained labels, 1000 ms for staged actions, and 500 ms for one-shot buttons.
    /// </summary>
    private int GetAnimationDurationMs()
    {
        if (IsSustainedLabel)
            return SustainedLabelAnimationDurationMs;

        return UsesToggleAnimation ? 1000 : 500;
    }

    #endregion

    /// <summary>
    /// Weighted brightness is sqrt(0.241 R² + 0.691 G² + 0.068 B²). The weights sum to 1, so white
    /// scores 255 and black 0.
    /// </summary>
    private double GetColorDistance(SKColor col1, SKColor col2)
    {
        // Compare the perceived brightness of both colors
        // (https://www.w3.org/TR/AERT/#color-contrast)
        // (https://gamedev.stackexchange.com/a/38562)
        double col1Dist = Math.Sqrt((col1.Red * col1.Red * 0.241) + (col1.Green * col1.Green * 0.691) + (col1.Blue * col1.Blue * 0.068));
        double col2Dist = Math.Sqrt((col2.Red * col2.Red * 0.241) + (col2.Green * col2.Green * 0.691) + (col2.Blue * col2.Blue * 0.068));

        return Math.Abs(col1Dist - col2Dist);
    }

    /// <summary>
    /// Any one of these three conditions is enough to treat the button as a label.
    /// </summary>
    private bool IsActingAsLabel() => 
        Configuration.EnforceLabelBehavior ||
                                      Shape?.ShapeType == ShapeType.TextBox ||
                                      Shape?.ShapeType == ShapeType.Shell;
}
