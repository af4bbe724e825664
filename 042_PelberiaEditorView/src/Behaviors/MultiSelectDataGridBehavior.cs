/*
 * Keeps the grid's selection and a bound SelectedItems list in two-way sync. Each time the
 * SelectedItems property changes, the previous list subscription is disposed. An observable list
 * is then subscribed to and reconciled at once through a synthetic Reset. List changes are applied
 * to the grid item by item, and grid SelectionChanged events are written back into the list. A
 * non-observable list still receives grid changes but is never watched.
 */
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Xaml.Interactivity;
using DynamicData.Binding;
using ReactiveUI;
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using Avalonia.Controls.Primitives;
using Avalonia.Threading;
using Pelberia.Client;
using Pelberia.Themes.Avalonia.Controls;

namespace Pelberia.Editor.View.Behaviors;

public class MultiSelectDataGridBehavior : Behavior<GridView>
{
	public static readonly StyledProperty<IList?> SelectedItemsProperty =
		AvaloniaProperty.Register<MultiSelectDataGridBehavior, IList?>(
			nameof(SelectedItems));

	/// <summary>
	/// Subscription to the current list's collection changes; replaced whenever SelectedItems
	/// changes.
	/// </summary>
	private IDisposable? _selectedItemsBinding;
	/// <summary>
	/// Subscription to the SelectedItems property itself.
	/// </summary>
	private IDisposable? _selectedItemsPropertySubscription;

	public IList? SelectedItems
	{
		get => GetValue<IList?>(SelectedItemsProperty);
		set => SetValue<IList?>(SelectedItemsProperty, value);
	}

	protected override void OnAttached()
	{
		this.AssociatedObject!.SelectionChanged += AssociatedObjectOnSelectionChanged;
		base.OnAttached();

		// WhenAnyValue emits the current value immediately, so a list already set is bound on
		// attach.
		_selectedItemsPropertySubscription = this.WhenAnyValue(x => x.SelectedItems).Subscribe(BindToSelectedItems);
	}

	private void BindToSelectedItems(IList? selectedItems)
	{
		_selectedItemsBinding?.Dispose();
		_selectedItemsBinding = null;

		// A null or non-observable list gets no subscription, so only the grid-to-list direction
		// works.
		if (selectedItems is not INotifyCollectionChanged observableCollection)
			return;

		_selectedItemsBinding = Pelberia.Client.ObservableExtensions.ObserveCollectionChanged(observableCollection)
			.Subscribe(e => OnCollectionChanged(e.EventArgs));

		// Reconciles the grid with the new list's current contents.
		OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
	}

	protected override void OnDetaching()
	{
		this.AssociatedObject!.SelectionChanged -= AssociatedObjectOnSelectionChanged;
		_selectedItemsPropertySubscription?.Dispose();
		_selectedItemsPropertySubscription = null;
		_selectedItemsBinding?.Dispose();
		_selectedItemsBinding = null;
		base.OnDetaching();
	}

	private void OnCollectionChanged(NotifyCollectionChangedEventArgs args)
	{
		if (AssociatedObject == null)
			return;

		// Example: grid {A,B} and list {B,C}. A is removed and C is added, leaving the grid with
		// {B,C}.
		if (args.Action == NotifyCollectionChangedAction.Reset)
		{
			ArrayList toRemove = new ArrayList();

			// Removals are collected first so the grid's collection is not changed while it is
			// being enumerated.
			foreach (object? dataItem in AssociatedObject?.SelectedItems)
			{
				if (SelectedItems.Contains(dataItem) == false)
					toRemove.Add(dataItem);
			}

			foreach (object? item in toRemove)
			{
				AssociatedObject?.SelectedItems.Remove(item);
			}

			foreach (object? dataItem in SelectedItems)
			{
				if (AssociatedObject?.SelectedItems.Contains(dataItem) == false)
				{
					AssociatedObject?.SelectedItems.Add(dataItem);
				}
			}
		}
		else
		{
			// Old items are removed before new ones are added, so a Replace swaps the item in the
			// grid.
			if (args.OldItems != null)
			{
				foreach (object item in args.OldItems)
				{
					AssociatedObject?.SelectedItems.Remove(item);
				}
			}

			if (args.NewItems != null)
			{
				foreach (object item in args.NewItems)
				{
					// The check avoids adding an item the grid already holds.
					if (AssociatedObject?.SelectedItems.Contains(item) == false)
						AssociatedObject?.SelectedItems.Add(item);
				}
			}
		}
	}

	private void AssociatedObjectOnSelectionChanged(object? sender, SelectionChangedEventArgs e)
	{
		// Without a list, grid changes are not mirrored anywhere.
		if (SelectedItems == null)
			return;

		IDisposable? suspension = null;
		try
		{
			// When the list supports suspension, its notifications are suspended during these
			// updates. The finally block resumes them by disposing the token.
			if (SelectedItems is INotifyCollectionChangedSuspender suspender)
			{
				suspension = suspender.SuspendNotifications();
			}

			foreach (object? item in e.RemovedItems)
			{
				SelectedItems.Remove(item);
			}

			foreach (object? item in e.AddedItems)
			{
				// The check keeps the list free of duplicates when the grid reports an item
				// already present.
				if (!SelectedItems.Contains(item))
				{
					SelectedItems.Add(item);
				}
			}
		}
		finally
		{
			suspension?.Dispose();
		}
	}
}
