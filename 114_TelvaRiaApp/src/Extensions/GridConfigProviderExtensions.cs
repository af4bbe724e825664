/*
 * Keeps a host property holding the display order of a DataGrid's keyed columns up to date,
 * optionally bound to a view-model property. SetupColumnsOrderInfoSync hooks the host's
 * DataContextChanged, AttachedToLogicalTree and DetachedFromLogicalTree events, which share one
 * subscription variable: the first two dispose it and build a fresh one, and the last disposes it.
 * Each subscription writes the current key order once when created and again on every
 * ColumnReordered event.
 */
using Pelberia;
using System.Reactive.Disposables;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using TelvaRia.App.Views.Shared;
using System.Reactive.Linq;
using Avalonia.LogicalTree;

namespace TelvaRia.App.Extensions;

public static class GridConfigProviderExtensions
{
    public static void SetupColumnsOrderInfoSync(this StyledElement host, AvaloniaProperty orderedColumnKeysProperty, DataGrid dataGrid, string vmPropertyName)
    {
        SetupColumnsOrderInfoSyncBase(host, orderedColumnKeysProperty, dataGrid, vmPropertyName);
    }

    public static void SetupColumnsOrderInfoSync(this StyledElement host, AvaloniaProperty orderedColumnKeysProperty, DataGrid dataGrid)
    {
        SetupColumnsOrderInfoSyncBase(host, orderedColumnKeysProperty, dataGrid, null);
    }

    private static void SetupColumnsOrderInfoSyncBase(StyledElement host, AvaloniaProperty orderedColumnKeysProperty, DataGrid dataGrid, string? vmPropertyName)
    {
        // Captured by all three handlers below; since each rebuild disposes the old subscription
        // first, at most one synchronization is alive per setup call.
        IDisposable? bindingSubscription = null;

        void HandleContextChange()
        {
            bindingSubscription?.Dispose();

            bindingSubscription = vmPropertyName != null
                ? host.SynchronizeColumnsOrderInfo(orderedColumnKeysProperty, dataGrid, vmPropertyName)
                : host.SynchronizeColumnsOrderInfo(orderedColumnKeysProperty, dataGrid);
        }

        host.DataContextChanged += (_, _) =>
        {
            HandleContextChange();
        };

        host.AttachedToLogicalTree += (_, _) =>
        {
            HandleContextChange();
        };

        host.DetachedFromLogicalTree += (_, _) =>
        {
            bindingSubscription?.Dispose();
            bindingSubscription = null;
        };
    }

    private static IDisposable SynchronizeColumnsOrderInfo(this AvaloniaObject provider, AvaloniaProperty orderedColumnKeysProperty, DataGrid dataGrid, string vmPropertyName)
    {
        // The binding to vmPropertyName is created before the reorder subscription, so the initial
        // key write lands on an already bound property; disposing the composite removes both.
        IDisposable bindingDisposable = provider.Bind(orderedColumnKeysProperty, new Binding(vmPropertyName, BindingMode.Default), null);
        IDisposable updatingDisposable = provider.SynchronizeColumnsOrderInfoBase(orderedColumnKeysProperty, dataGrid);

        CompositeDisposable cd = new();
        cd.Add(bindingDisposable);
        cd.Add(updatingDisposable);
        return cd;
    }

    private static IDisposable SynchronizeColumnsOrderInfo(this AvaloniaObject provider, AvaloniaProperty orderedColumnKeysProperty, DataGrid dataGrid)
    {
        return provider.SynchronizeColumnsOrderInfoBase(orderedColumnKeysProperty, dataGrid);
    }

    private static IDisposable SynchronizeColumnsOrderInfoBase(this AvaloniaObject provider, AvaloniaProperty orderedColumnKeysProperty, DataGrid dataGrid)
    {
        return Observable.FromEventPattern<DataGridColumnEventArgs>(
                h => dataGrid.ColumnReordered += h,
                h => dataGrid.ColumnReordered -= h)
            .StartWithDefault()
            .Subscribe(_ =>
            {
                UpdateOrderedColumnKeys(provider, dataGrid, orderedColumnKeysProperty);
            });
    }

    private static void UpdateOrderedColumnKeys(AvaloniaObject gridInfo, DataGrid dataGrid, AvaloniaProperty orderedColumnKeysProperty)
    {
        // Keys follow DisplayIndex, not collection order, and unkeyed columns are skipped: columns
        // with DisplayIndex 2 key a, DisplayIndex 0 no key and DisplayIndex 1 key c give [c, a].
        string?[] orderedKeys = dataGrid.Columns
            .OrderBy(c => c.DisplayIndex)
            .Where(c => DataGridColumnExtensions.GetKey(c) != null)
            .Select(c => DataGridColumnExtensions.GetKey(c))
            .ToArray();

        gridInfo.SetValue(orderedColumnKeysProperty, orderedKeys);
    }
}
