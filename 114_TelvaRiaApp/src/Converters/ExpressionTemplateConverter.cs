/*
 * Picks the DataTemplate that renders an expression-builder view model, choosing from four
 * settable templates with one for each view model kind.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml.Templates;
using TelvaRia.Core.ViewModels.Tags.ExpressionBuilder;

namespace TelvaRia.App.Converters;

public class ExpressionTemplateConverter : IValueConverter
{
    /// <summary>
    /// Any template left unset makes its matching view model convert to null.
    /// </summary>
    public DataTemplate? SimpleExpressionTemplate { get; set; }

    public DataTemplate? CompositeExpressionTemplate { get; set; }

    public DataTemplate? EmptyExpressionPlaceholderTemplate { get; set; }

    public DataTemplate? NewExpressionPlaceholderTemplate { get; set; }

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value == null)
        {
            return null;
        }

        // The checks compare exact runtime types. A subclass of any of these view models matches
        // none of them and gets null, as does any unrelated type.
        var type = value.GetType();


        if (type == typeof(SimpleExpressionViewModel))
        {
            return SimpleExpressionTemplate;
        }

        if (type == typeof(CompositeExpressionViewModel))
        {
            return CompositeExpressionTemplate;
        }

        if (type == typeof(EmptyExpressionPlaceholderViewModel))
        {
            return EmptyExpressionPlaceholderTemplate;
        }

        if (type == typeof(NewExpressionPlaceholderViewModel))
        {
            return NewExpressionPlaceholderTemplate;
        }

        return null;
    }

    /// <summary>
    /// Templates cannot be mapped back to view models, so this throws if it is called.
    /// </summary>
    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
