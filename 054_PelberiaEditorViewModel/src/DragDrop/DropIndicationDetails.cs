using ReactiveUI;
using Pelberia.Editor.ViewModel.Interfaces;
using System.Collections.Generic;

namespace Pelberia.Editor.ViewModel.DragDrop;

public class DropIndicationDetails : ReactiveObject
{
    private IDraggableContent? _currentDraggedOverItem;
    private DropPosition _currentDropPosition;
    /// <summary>
    /// Must be set before CurrentDraggedItem or ItemsDescription is read, because both enumerate
    /// it.
    /// </summary>
    private IEnumerable<IDraggableContent> _currentDraggedItems;
    private string? _itemsDescription;
    private bool _canDrop;

    /// <summary>
    /// Gets or sets dragged over item.
    /// </summary>
    public IDraggableContent? CurrentDraggedOverItem
    {
        get => _currentDraggedOverItem;
        set => this.RaiseAndSetIfChanged(ref _currentDraggedOverItem, value);
    }

    /// <summary>
    /// Gets a flag if DraggedOverItem contains an item.
    /// </summary>
    public bool HasDraggedOverItem => _currentDraggedOverItem != null;

    /// <summary>
    /// Gets or sets drop index.
    /// </summary>
    public int DropIndex { get; set; }

    public DropPosition CurrentDropPosition
    {
        get => _currentDropPosition; 
        set => this.RaiseAndSetIfChanged(ref _currentDropPosition, value); 
    }

    /// <summary>
    /// Gets a dragged item.
    /// The first item in the dragged data.
    /// </summary>
    public IDraggableContent? CurrentDraggedItem => CurrentDraggedItems.FirstOrDefault();

    /// <summary>
    /// Gets or sets dragged items, e.g., group of video assets to be dragged.
    /// </summary>
    public IEnumerable<IDraggableContent> CurrentDraggedItems
    {
        get => _currentDraggedItems;
        set => this.RaiseAndSetIfChanged(ref _currentDraggedItems, value);
    }

    public string ItemsDescription
    {
        // Adds a plural "s" when more than one item is dragged, so "clip" with three items reads
        // "clips". The items are counted on every read.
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
        // CurrentDraggedItem and HasDraggedOverItem are computed, so their change notifications
        // are raised whenever the properties they depend on change.
        this.WhenAnyValue(x => x.CurrentDraggedItems)
            .Subscribe(_ =>
            {
                this.RaisePropertyChanged(nameof (CurrentDraggedItem));
                this.RaisePropertyChanged(nameof (ItemsDescription));
            });

        this.WhenAnyValue(x => x.CurrentDraggedOverItem)
            .Subscribe(_ => this.RaisePropertyChanged(nameof (HasDraggedOverItem)));
    }

}
