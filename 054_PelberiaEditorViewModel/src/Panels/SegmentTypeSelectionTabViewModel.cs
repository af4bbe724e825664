/*
 * Manages a single-select list of segment types. It loads them from the data provider and creates,
 * archives and deletes them through the data aggregator. Every loaded or created item is
 * subscribed for Color and Name changes, so any edit is saved and then reported through
 * TimelineSegmentTypeUpdated. The color command and selection changes keep SelectedColor in step
 * with the selected item. Writing a new color into that item goes through the same save path.
 */
using System;        
using System.Linq;                              
using System.Threading.Tasks;
using Pelberia.Editor.ViewModel.Dialogs;
using System.Windows.Input;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.ViewModel.Dialogs.Selection;
using Pelberia.Client.Controls.Tagging.ViewModels;
using Pelberia.Data.Commands;
using Pelberia.Editor.ViewModel.Resources;
using SkiaSharp;
using System.Reactive.Linq;
using System.ComponentModel;
using System.Reactive;
using System.Reactive.Disposables;
using Serilog;
using System.Collections.Generic;
using ReactiveUI;
using Pelberia.Data;
using Pelberia.Data.Queries;
using LanvaLix.Editor;

namespace Pelberia.Editor.ViewModel.Panels;

public class SegmentTypeSelectionTabViewModel : SelectionTabViewModel<TimelineSegmentTypeViewModel, string>
{
    /// <summary>
    /// Holds the color of the current selection, or null when the selected item's color string
    /// cannot be parsed.
    /// </summary>
    private SKColor? _selectedColor;
    private readonly IDataAggregator _dataAggregator;
    private readonly IDataProvider _dataProvider;

    public override string PluralName => "Segments";
    public override string SingularName => "Segment";
    public override bool CanAddNewItems => true;
    public override string AddNewItemDescription => Strings.AddNewSegmentTypeDescription;
    public override bool IsSelectionHeaderVisible => false;

    public ICommand SetColorCommand { get; }
   
    public event Action<TimelineSegmentTypeViewModel>? TimelineSegmentTypeUpdated;

    public SKColor? SelectedColor
    {
        get => _selectedColor;
        set => this.RaiseAndSetIfChanged(ref _selectedColor, value);
    }

    public SegmentTypeSelectionTabViewModel(AppBroker appBroker, InfrastructureBroker infrastructureBroker, ContextBroker contextBroker, IDataAggregator dataAggregator, IDataProvider dataProvider): base(appBroker, infrastructureBroker, contextBroker)
    {
        _dataAggregator = dataAggregator;
        _dataProvider = dataProvider;
        SetColorCommand = infrastructureBroker.MvvmManager.CreateCommand<SKColor>(DoSetColor);

        // Each selection change re-derives SelectedColor from the newly selected item's color
        // string.
        AllAvailableItems.SelectionChanged += AllAvailableItems_SelectionChanged;
    }

    private void AllAvailableItems_SelectionChanged()
    {
        // A failed parse clears the color instead of keeping the one from the previous selection.
        if (SKColor.TryParse(AllAvailableItems?.SelectedItem?.Color, out var color))
        {
            SelectedColor = color;
        }
        else
        {
            SelectedColor = null;
        }
    }

    public override bool IsTransferEnabled => false;
    /// <summary>
    /// Setting Color on the selected item raises its property change, which the subscription from
    /// InitializeSegmentType turns into a save and a TimelineSegmentTypeUpdated event.
    /// </summary>
    private void DoSetColor(SKColor color)
    {
        SelectedColor = color;
        if (AllAvailableItems.SelectedItem != null)
        {
            AllAvailableItems.SelectedItem.Color = color.ToString();
        }
    }

    private void InitializeSegmentType(TimelineSegmentTypeViewModel item)
    {
        // Only Color and Name changes pass the filter. The subscription is held in _disposables
        // and ends when that collection is disposed.
        item.ObservePropertyChanged()
            .Where(p => p.EventArgs.PropertyName == nameof(item.Color) ||
                        p.EventArgs.PropertyName == nameof(item.Name))
            .Subscribe(SegmentType_ColorOrNameChanged)
            .DisposeWith(_disposables);
    }

    private void SegmentType_ColorOrNameChanged(EventPattern<PropertyChangedEventArgs> obj)
    {
        // Senders that are not segment type view models are ignored.
        if (obj?.Sender is not TimelineSegmentTypeViewModel item)
        {
            return;
        }
        // The updated event is raised only after the save completes; failures are logged.
        UpdateSegmentType(item).Forget(ex => Log.Error(ex, "Segment type update failed"));
    }

    /// <summary>
    /// Saves the whole model data, not just the changed property. If Update throws, the updated
    /// event is not raised.
    /// </summary>
    private async Task UpdateSegmentType(TimelineSegmentTypeViewModel item)
    {
        await _dataAggregator.GenericItems.Update(item.Model.Data);
        TimelineSegmentTypeUpdated?.Invoke(item);
    }

    /// <summary>
    /// The selected item's color wins, then SelectedColor, then the first hue of the first hue set.
    /// For example, with no selection and no picked color, a new type gets the first hue. The model
    /// is saved before subscriptions are attached, so creation does not trigger an update save.
    /// </summary>
    protected override async Task<TimelineSegmentTypeViewModel> CreateNewItem(string name)
    {
        var selectedItemColor = AllAvailableItems.SelectedItem?.Color;
        var color = selectedItemColor ?? GetSelectedColorOrDefault(VariantsViewModel.HueSets.First().First());

        var createdItem = new TimelineSegmentTypeViewModel(await SaveNewSegmentType(name, color));
        InitializeSegmentType(createdItem);
        return createdItem;
    }

    private string GetSelectedColorOrDefault(string defaultColor)
    {
        // Formats through SKColor.ToString, the same text form DoSetColor writes into items.
        return SelectedColor == null ? defaultColor : SelectedColor.Value.ToString();
    }

    private async Task<SegmentTypeGenericModel> SaveNewSegmentType(string name, string color)
    {
        // New types start unarchived, with LastUsedDate set to the current UTC time, and are
        // persisted by Create on their Data.
        var segmentType = new SegmentTypeGenericModel
        {
            Name = name,
            Color = color,
            IsArchived = false,
            LastUsedDate = DateTime.UtcNow
        };
        await _dataAggregator.GenericItems.Create(segmentType.Data);
        return segmentType;
    }

    /// <summary>
    /// Matches a lower-cased substring, so "seg" matches "Segment A". A blank filter shows
    /// everything, and items with a null name are hidden by any non-blank filter.
    /// </summary>
    protected override bool FilterItem(string filterText, TimelineSegmentTypeViewModel item)
    {
        if (string.IsNullOrWhiteSpace(filterText))
        {
            return true;
        }
        
        return item.Name?.ToLower().Contains(filterText.ToLower()) ?? false;
    }


    protected override async Task<IEnumerable<TimelineSegmentTypeViewModel>> GetAllAvailableItems()
    {
        var result = new List<TimelineSegmentTypeViewModel>();
        var segments = await _dataProvider.GenericItems.GetAllByType(GenericItemType.SegmentType);
        foreach (var foundItem in segments)
        {
            var item = new TimelineSegmentTypeViewModel(new SegmentTypeGenericModel(foundItem));
            InitializeSegmentType(item);
            result.Add(item);
        }
        return result;
    }

    protected override string? GetDisplayText(TimelineSegmentTypeViewModel? item)
    {
        return item?.Name;
    }

    protected override string GetSortingFieldName()
    {
        return nameof(TimelineSegmentTypeViewModel.Name);
    }

    protected override string GetEditValue(TimelineSegmentTypeViewModel item)
    {
        return item.Name;
    }

    protected override void SetEditedValue(TimelineSegmentTypeViewModel item, string newValue)
    {
        item.Name = newValue;
    }

    /// <summary>
    /// Uses an exact, case-sensitive name match that includes archived items and returns the first
    /// hit.
    /// </summary>
    protected override TimelineSegmentTypeViewModel? GetExistingItem(string newName)
    {
        return AllAvailableItems.Items.FirstOrDefault(i => i.Name == newName);
    }

    /// <summary>
    /// Blank names are "Required". Otherwise the trimmed value must not equal the name of another
    /// non-archived item. For example, renaming to " B " is rejected while an unarchived "B"
    /// exists, but an archived "B" does not block it.
    /// </summary>
    protected override string? GetValidationError(string newValue, TimelineSegmentTypeViewModel editingItem)
    {
        if (string.IsNullOrWhiteSpace(newValue))
        {
            return "Required";
        }

        return AllAvailableItems.Items.Any(i => i.Name == newValue.Trim() &&
                                                editingItem?.Model.Id != i.Model.Id &&
                                                i.Model.IsArchived == false) ? "This name is already used!" : null;
    }

    protected override bool GetIsItemArchived(TimelineSegmentTypeViewModel item)
    {
        return item.Model.IsArchived;
    }

    /// <summary>
    /// Updates each model's state in memory and then sends all of them to the aggregator in a
    /// single Update call.
    /// </summary>
    protected override async Task UpdateItems(IEnumerable<TimelineSegmentTypeViewModel> items, bool newIsArchivedState, DateTime newLastUsedDate)
    {
        foreach (var item in items)
        {
            item.Model.IsArchived = newIsArchivedState;
            item.Model.LastUsedDate = newLastUsedDate;
        }
        await _dataAggregator.GenericItems.Update(items.Select(i => i.Model.Data));
    }

    protected override async Task DeleteItem(TimelineSegmentTypeViewModel item)
    {
        await _dataAggregator.GenericItems.Delete(item.Model.Id);
    }

    public override bool IsEditable => true;

    public override bool IsArchivingEnabled => true;

    protected override void OnAvailableSelectedItemsSelectionChanged()
    {
        base.OnAvailableSelectedItemsSelectionChanged();
        OnSelectionChanged();
    }

    protected override void OnResultSelectedItemsSelectionChanged()
    {
        base.OnAvailableSelectedItemsSelectionChanged();
        OnSelectionChanged();
    }

    /// <summary>
    /// Accepting an archived selection restores it by unarchiving it and stamping LastUsedDate. The
    /// call is fire-and-forget, and its errors are only logged.
    /// </summary>
    public void OnAccepted()
    {
        if (AllAvailableItems.SelectedItem?.Model.IsArchived == true)
        {  
            UpdateItems([AllAvailableItems.SelectedItem], false, DateTime.UtcNow).Forget(ex => Log.Error(ex, "UpdateItems failed"));
        }
    }

    public override CommonSelectionMode SelectionMode => CommonSelectionMode.Single;
}
