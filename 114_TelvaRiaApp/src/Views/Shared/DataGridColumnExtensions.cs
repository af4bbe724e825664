/*
 * Attached properties that let a DataGridColumn's visibility and sortability, plus two extra
 * string values, be set on the column through bindings or styles. The static constructor
 * subscribes to changes of IsVisible and CanUserSort and copies each new value onto the column's
 * own property of the same name. Key and SortMemberBasePath are only stored and read back, with
 * nothing forwarded to the column.
 */
using Avalonia;
using Avalonia.Controls;

namespace TelvaRia.App.Views.Shared;

public class DataGridColumnExtensions : AvaloniaObject
{
    /// <summary>
    /// Defaults to true. The column is only updated when the value changes, so leaving the property
    /// unset keeps the column's own IsVisible as it is.
    /// </summary>
    public static readonly AttachedProperty<bool> IsVisibleProperty = AvaloniaProperty.RegisterAttached<DataGridColumnExtensions, DataGridColumn, bool>(
        "IsVisible", true);

    public static readonly AttachedProperty<bool> CanUserSortProperty = AvaloniaProperty.RegisterAttached<DataGridColumnExtensions, DataGridColumn, bool>(
        "CanUserSort", true);

    /// <summary>
    /// No default value is given, so an unset Key reads as null.
    /// </summary>
    public static readonly AttachedProperty<string> KeyProperty = AvaloniaProperty.RegisterAttached<DataGridColumnExtensions, DataGridColumn, string>("Key");

    public static readonly AttachedProperty<string> SortMemberBasePathProperty =
        AvaloniaProperty.RegisterAttached<DataGridColumnExtensions, DataGridColumn, string>("SortMemberBasePath");

    static DataGridColumnExtensions()
    {
        // Runs once for the type, so every column is covered. The handlers cast Sender to
        // DataGridColumn, which is the owner type given when the properties were registered.
        IsVisibleProperty.Changed.Subscribe(v => OnIsVisibleChanged(v));
        CanUserSortProperty.Changed.Subscribe(v => OnCanUserSortChanged(v));
    }

    public static bool GetIsVisible(DataGridColumn obj)
    {
        return obj.GetValue(IsVisibleProperty);
    }

    public static void SetIsVisible(DataGridColumn obj, bool value)
    {
        obj.SetValue(IsVisibleProperty, value);
    }

    private static void OnIsVisibleChanged(AvaloniaPropertyChangedEventArgs args)
    {
        ((DataGridColumn)args.Sender).IsVisible = (bool)args.NewValue!;
    }

    public static bool GetCanUserSort(DataGridColumn obj)
    {
        return obj.GetValue(CanUserSortProperty);
    }

    public static void SetCanUserSort(DataGridColumn obj, bool value)
    {
        obj.SetValue(CanUserSortProperty, value);
    }

    private static void OnCanUserSortChanged(AvaloniaPropertyChangedEventArgs args)
    {
        ((DataGridColumn)args.Sender).CanUserSort = (bool)args.NewValue!;
    }

    public static string GetKey(DataGridColumn obj)
    {
        return obj.GetValue(KeyProperty);
    }

    public static void SetKey(DataGridColumn obj, string value)
    {
        obj.SetValue(KeyProperty, value);
    }

    public static string? GetSortMemberBasePath(DataGridColumn obj)
    {
        return obj.GetValue(SortMemberBasePathProperty);
    }

    public static void SetSortMemberBasePath(DataGridColumn obj, string? value)
    {
        obj.SetValue(SortMemberBasePathProperty, value);
    }
}
