/*
 * Chooses a brush for an expression-builder view model from bindable brush properties, falling
 * back to DefaultBrush. Deriving from AvaloniaObject and registering direct properties lets each
 * brush be bound or styled. Each setter goes through SetAndRaise, so bound targets see the change.
 * Convert compares the value's exact runtime type against three view model kinds and returns that
 * kind's brush, or DefaultBrush when that brush is unset or the type is unknown.
 */
using System;
using System.Globalization;
using Avalonia;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Media;
using TelvaRia.Core.ViewModels.Tags.ExpressionBuilder;

namespace TelvaRia.App.Converters;

public class ExpressionToBrushConverter : AvaloniaObject, IValueConverter
{
    /// <summary>
    /// Registered with getter and setter lambdas that call the CLR properties below, so the
    /// property system reads and writes the backing fields directly.
    /// </summary>
    public static readonly DirectProperty<ExpressionToBrushConverter, IBrush?> SimpleExpressionBrushProperty =
            AvaloniaProperty.RegisterDirect<ExpressionToBrushConverter, IBrush?>(
                nameof(SimpleExpressionBrush),
                c => c.SimpleExpressionBrush,
                (c, v) => c.SimpleExpressionBrush = v);

    public static readonly DirectProperty<ExpressionToBrushConverter, IBrush?> CompositeExpressionBrushProperty =
            AvaloniaProperty.RegisterDirect<ExpressionToBrushConverter, IBrush?>(
                nameof(CompositeExpressionBrush),
                c => c.CompositeExpressionBrush,
                (c, v) => c.CompositeExpressionBrush = v);

    public static readonly DirectProperty<ExpressionToBrushConverter, IBrush?> NewExpressionPlaceholderBrushProperty =
            AvaloniaProperty.RegisterDirect<ExpressionToBrushConverter, IBrush?>(
                nameof(NewExpressionPlaceholderBrush),
                c => c.NewExpressionPlaceholderBrush,
                (c, v) => c.NewExpressionPlaceholderBrush = v);

    public static readonly DirectProperty<ExpressionToBrushConverter, IBrush?> DefaultBrushProperty =
            AvaloniaProperty.RegisterDirect<ExpressionToBrushConverter, IBrush?>(
                nameof(DefaultBrush),
                c => c.DefaultBrush,
                (c, v) => c.DefaultBrush = v);

    /// <summary>
    /// Backing fields, written through SetAndRaise by the property setters.
    /// </summary>
    private IBrush? _simpleExpressionBrush;
    private IBrush? _compositeExpressionBrush;
    private IBrush? _newExpressionPlaceholderBrush;
    private IBrush? _defaultBrush;

    public IBrush? SimpleExpressionBrush
    {
        get => _simpleExpressionBrush;
        set => SetAndRaise(SimpleExpressionBrushProperty, ref _simpleExpressionBrush, value);
    }

    public IBrush? CompositeExpressionBrush
    {
        get => _compositeExpressionBrush;
        set => SetAndRaise(CompositeExpressionBrushProperty, ref _compositeExpressionBrush, value);
    }

    public IBrush? NewExpressionPlaceholderBrush
    {
        get => _newExpressionPlaceholderBrush;
        set => SetAndRaise(NewExpressionPlaceholderBrushProperty, ref _newExpressionPlaceholderBrush, value);
    }

    public IBrush? DefaultBrush
    {
        get => _defaultBrush;
        set => SetAndRaise(DefaultBrushProperty, ref _defaultBrush, value);
    }

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // A null value returns null, not DefaultBrush.
        if (value == null)
        {
            return null;
        }

        var type = value.GetType();

        // These are exact type checks, so a subclass falls through to DefaultBrush. Example: when
        // only DefaultBrush is set, a CompositeExpressionViewModel gets DefaultBrush.
        if (type == typeof(SimpleExpressionViewModel))
        {
            return SimpleExpressionBrush ?? DefaultBrush;
        }

        if (type == typeof(CompositeExpressionViewModel))
        {
            return CompositeExpressionBrush ?? DefaultBrush;
        }

        if (type == typeof(NewExpressionPlaceholderViewModel))
        {
            return NewExpressionPlaceholderBrush ?? DefaultBrush;
        }

        // EmptyExpressionPlaceholderViewModel has no brush property of its own, so it lands here
        // together with any unknown type.
        return DefaultBrush;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
