/*
 * Fluent helpers for PrintGridBuilder<T>. When lets a conditional configuration step stay inside a
 * builder chain. The column overloads pass their arguments straight to the builder's own AddColumn
 * and AddFpColumn, so callers can use the parameter names that the grid data factories use.
 */
using TelvaRia.App.Services.Printing;

namespace TelvaRia.App.Extensions;

public static class PrintGridBuilderExtensions
{
    public static PrintGridBuilder<T> When<T>(
        this PrintGridBuilder<T> builder,
        bool condition,
        Func<PrintGridBuilder<T>, PrintGridBuilder<T>> callback) 
    {
        // The callback receives and must return the builder; when the condition is false the
        // callback is not called and the builder passes through untouched.
        return condition ? callback(builder) : builder;
    }
    // The column calls of the grid data factories, which name a column's key columnKey (or
    // propertyName), its width columnWidth and a frozen column frozen.

    public static PrintGridBuilder<T> AddColumn<T>(
        this PrintGridBuilder<T> builder,
        string header,
        Func<T, object> propertyGetter,
        Func<T, bool> isVisibleGetter = null,
        Func<T, string, Avalonia.Controls.Control> cellFactory = null,
        bool frozen = false,
        string columnKey = null,
        double width = double.NaN)
    {
        return builder.AddColumn(header, propertyGetter, isVisibleGetter, cellFactory, frozen, columnKey, width);
    }

    public static PrintGridBuilder<T> AddColumn<T>(
        this PrintGridBuilder<T> builder,
        string header,
        Func<T, object> propertyGetter,
        Avalonia.Data.Converters.IValueConverter converter,
        object converterParameter = null,
        double width = double.NaN,
        string columnKey = null)
    {
        return builder.AddColumn(header, propertyGetter, converter, converterParameter, width, columnKey);
    }

    public static PrintGridBuilder<T> AddColumn<T>(
        this PrintGridBuilder<T> builder,
        string header,
        Func<T, object> propertyGetter,
        string propertyName,
        double columnWidth = double.NaN)
    {
        // propertyName becomes the column key and columnWidth its width; no visibility getter,
        // cell factory or frozen flag is passed.
        return builder.AddColumn(header, propertyGetter, key: propertyName, width: columnWidth);
    }

    /// <summary>
    /// The format defaults to the builder's DefaultFpFormat constant, and the width defaults to
    /// NaN, as in the other overloads.
    /// </summary>
    public static PrintGridBuilder<T> AddFpColumn<T>(
        this PrintGridBuilder<T> builder,
        string header,
        Func<T, object> propertyGetter,
        string format = PrintGridBuilder<T>.DefaultFpFormat,
        double width = double.NaN,
        string columnKey = null)
    {
        return builder.AddFpColumn(header, propertyGetter, format, width, columnKey);
    }
}
