/*
 * Backs a dialog that edits a title, description, duration, copy count and text overlay for one or
 * several items, and lets the user pick a saved slide layout template. The constructor seeds these
 * values and then wires reactive pipelines. Copy text is validated and, when it parses, pushed
 * into Copies. Templates from the repository become item view models with a thumbnail and a
 * confirm-then-delete command, sorted by most recent use and bound for the UI thread. All
 * subscriptions are added to Disposables.
 */
namespace Pelberia.Editor.ViewModel.Dialogs;

using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Reactive.Disposables;
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using ReactiveUI.Validation.Extensions;
using ReactiveUI.Validation.States;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Resources;

public sealed partial class AutoTitleDialogViewModel : DialogValidationViewModel
{
    [Reactive] private string _contentTitle;

    [Reactive] private bool _contentTitleChanged;

    public bool ShowContentTitleChanged => IsMultipleItems;

    [Reactive] private string _description;

    [Reactive] private bool _descriptionChanged;

    public bool ShowDescriptionChanged => IsMultipleItems;

    [Reactive] private ulong _duration;

    [Reactive] private bool _durationChanged;

    public bool ShowDuration { get; }

    /// <summary>
    /// The duration change flag is shown only when editing several items and the duration field
    /// itself is visible.
    /// </summary>
    public bool ShowDurationChanged => IsMultipleItems && ShowDuration;

    [Reactive] private uint _copies;

    /// <summary>
    /// Holds the raw text the user types; Copies follows it only when the text parses, so "abc"
    /// leaves Copies at its last good value.
    /// </summary>
    [Reactive] private string _copiesText;

    public uint CopiesMinValue => 1;

    public uint CopiesMaxValue => 20;

    public bool ShowCopies { get; }

    [Reactive] private string _simpleTextOverlay;

    [Reactive] private bool _simpleTextOverlayChanged;

    public bool ShowSimpleTextOverlay { get; set; }

    public bool ShowSimpleTextOverlayChanged => IsMultipleItems && ShowSimpleTextOverlay;

    public ReadOnlyObservableCollection<SlideLayoutTemplateItemViewModel> SlideLayoutTemplates { get; }

    [Reactive] private SlideLayoutTemplateItemViewModel? _selectedSlideLayoutTemplate;

    public bool CanPickSlideLayoutTemplate { get; }

    private bool IsMultipleItems { get; }
    public ulong RangeDurationMin { get; }

    public AutoTitleDialogViewModel(
        InfrastructureBroker infrastructureBroker,
        AppBroker appBroker,
        ISlideLayoutTemplatesRepository slideLayoutTemplatesRepository,
        ISlideLayoutThumbnailImageService thumbnailImageService,
        string contentTitle,
        string description,
        ulong? duration = null,
        ulong rangeDurationMin = 0,
        bool showDuration = false,
        string? dialogTitle = null,
        bool showCopies = false,
        string? simpleTextOverlay = null,
        bool showSimpleTextOverlay = false,
        bool isMultipleItems = false,
        bool canPickSlideLayoutTemplate = false,
        bool preselectSlideLayoutTemplate = false)
        : base(infrastructureBroker, appBroker)
    {
        this.ContentTitle = contentTitle;
        this.Description = description;
        this.Title = dialogTitle ?? "Auto Title";
        this.Duration = duration ?? 0;
        this.RangeDurationMin = rangeDurationMin;
        this.ShowDuration = showDuration;
        this.ShowCopies = showCopies;
        this.SimpleTextOverlay = simpleTextOverlay;
        this.ShowSimpleTextOverlay = showSimpleTextOverlay;
        this.IsMultipleItems = isMultipleItems;
        this.CanPickSlideLayoutTemplate = canPickSlideLayoutTemplate;

        // With a single item every field counts as edited, so the flags start true; with several
        // items they stay false until the user sets them.
        if (!isMultipleItems)
        {
            this.ContentTitleChanged = true;
            this.DescriptionChanged = true;
            this.SimpleTextOverlayChanged = true;
            this.DurationChanged = true;
        }

        this.Copies = 1;
        // Seeding the text as "1" makes the copies validation start in a valid state.
        this.CopiesText = this.Copies.ToString(CultureInfo.InvariantCulture);

        this.ValidationRule(
                vm => vm.CopiesText,
                this.WhenAnyValue(vm => vm.CopiesText)
                    .Select(this.GetCopiesValidationState))
            .DisposeWith(this.Disposables);

        // Any text that parses is stored, even out of range: "25" sets Copies to 25 while the
        // validation rule still reports the range error.
        this.WhenAnyValue(vm => vm.CopiesText)
            .Select(text => TryParseCopies(text, out var copies) ? copies : (uint?)null)
            .Where(copies => copies.HasValue)
            .Subscribe(copies => this.Copies = copies!.Value)
            .DisposeWith(this.Disposables);

        // TransformAsync awaits a thumbnail for each template before it reaches the list. Bind's
        // threshold of 25 means a change set larger than that is applied as a collection reset.
        slideLayoutTemplatesRepository.Connect()
            .TransformAsync(async template =>
            {
                var item = new SlideLayoutTemplateItemViewModel
                {
                    SlideLayoutTemplateItem = template,
                    ThumbnailPath = await thumbnailImageService.GetOrCreate(template.SlideId, template.TemplateDataJson),
                    RemoveCommand = ReactiveCommand.CreateFromTask(async () =>
                    {
                        // The template is removed only after the user confirms; cancelling leaves
                        // the repository unchanged.
                        if (await this.DialogService.ConfirmDialogAsync(Strings.DeleteTemplateConfirmTitle, Strings.DeleteTemplateConfirmMessage, this))
                        {
                            await slideLayoutTemplatesRepository.Remove(template.SlideId);
                        }
                    })
                };

                return item;
            })
            .Sort(SortExpressionComparer<SlideLayoutTemplateItemViewModel>.Descending(t => t.SlideLayoutTemplateItem.LastUsedTimestampUtc))
            .ObserveOnUI()
            .Bind(out var slideLayoutTemplates, 25)
            .DisposeMany()
            .Subscribe(_ =>
            {
                // Only an empty selection is filled, so a later change set never overrides the
                // user's pick. The first item is the most recently used template; if the list is
                // still empty, FirstOrDefault gives null and the next change set tries again.
                if (preselectSlideLayoutTemplate && this.CanPickSlideLayoutTemplate && this.SelectedSlideLayoutTemplate == null)
                {
                    this.SelectedSlideLayoutTemplate = slideLayoutTemplates.FirstOrDefault();
                }
            })
            .DisposeWith(this.Disposables);

        this.SlideLayoutTemplates = slideLayoutTemplates;
    }

    /// <summary>
    /// NumberStyles.None rejects signs, whitespace and group separators, so "+3", " 3" and "1,000"
    /// fail, as do null and "".
    /// </summary>
    private static bool TryParseCopies(string? text, out uint copies) => uint.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out copies);

    /// <summary>
    /// "abc" gives the number-required message; "0" parses but is below the minimum of 1, so it
    /// gives the range message; "5" is valid.
    /// </summary>
    private IValidationState GetCopiesValidationState(string? text)
    {
        if (!TryParseCopies(text, out uint copies))
        {
            return new ValidationState(false, Strings.NumberRequiredErrorMessage);
        }

        if (copies < this.CopiesMinValue || copies > this.CopiesMaxValue)
        {
            return new ValidationState(false, string.Format(Strings.NumberRangeErrorMessage, this.CopiesMinValue, this.CopiesMaxValue));
        }

        return ValidationState.Valid;
    }
}
