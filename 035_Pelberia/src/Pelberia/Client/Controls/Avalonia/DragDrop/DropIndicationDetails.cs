/*
 * Reactive view state for drop indication: the item under the pointer, the drop position, the
 * dragged items, and whether a drop is allowed. The derived properties have no setters, so the
 * constructor raises their change notifications whenever their source properties change.
 */
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;

namespace Pelberia.Client.Controls.Avalonia.DragDrop;

#nullable enable

public class DropIndicationDetails : ReactiveObject
{
    private IDraggableContent? _currentDraggedOverItem;
    private DropPosition _currentDropPosition;
    /// <summary>
    /// Starts null. CurrentDraggedItems must be assigned before CurrentDraggedItem or
    /// ItemsDescription is read.
    /// </summary>
    private IEnumerable<IDraggableContent> _currentDraggedItems = null!;
    private string? _itemsDescription;
    private bool _canDrop;

    public IDraggableContent? CurrentDraggedOverItem
    {
        get => _currentDraggedOverItem;
        set => this.RaiseAndSetIfChanged(ref _currentDraggedOverItem, value);
    }
    public bool HasDraggedOverItem => _currentDraggedOverItem is not null;
    /// <summary>
    /// A plain property that raises no change notification.
    /// </summary>
    public int DropIndex { get; set; }
    public DropPosition CurrentDropPosition
    {
        get => _currentDropPosition;
        set => this.RaiseAndSetIfChanged(ref _currentDropPosition, value);
    }
    public IDraggableContent CurrentDraggedItem => CurrentDraggedItems.FirstOrDefault()!;
    public IEnumerable<IDraggableContent> CurrentDraggedItems
    {
        get => _currentDraggedItems;
        set => this.RaiseAndSetIfChanged(ref _currentDraggedItems, value);
    }
    public string ItemsDescription
    {
        // Appends "s" when more than one item is dragged. With a description of "shape" and two
        // items, it reads "shapes".
        get => _itemsDescription + (CurrentDraggedItems.Count() > 1 ? "s" : string.Empty);
        set => this.RaiseAndSetIfChanged(ref _itemsDescription, value);
    }
    public bool CanDrop
    {
        get => _canDrop;
        set => this.RaiseAndSetIfChanged(ref _canDrop, value);
    }

    public DropIndicationDetails()
    {
        // WhenAnyValue also emits the current value on subscription, so the derived notifications
        // fire once at construction.
        this.WhenAnyValue(x => x.CurrentDraggedItems)
            .Subscribe((_) =>
            {
                this.RaisePropertyChanged("CurrentDraggedItem");
                this.RaisePropertyChanged("ItemsDescription");
            });
        this.WhenAnyValue(x => x.CurrentDraggedOverItem)
            .Subscribe((_) =>
            {
                this.RaisePropertyChanged("HasDraggedOverItem");
            });
    }
}
