/*
 * Holds the editable settings of a bordered, clickable shape: text styling, alignment, image,
 * hotkey, timing and activation-link ids, each raising ReactiveUI change notifications. The
 * displayed Text follows the attached tags unless CustomTextApplied is set. Assigning Tags,
 * toggling CustomTextApplied and an EditableSubtagChanged event from any subscribed tag all lead
 * to ApplyTextFromTags. EnrichActionData appends the tags' resolved TagData to outgoing action
 * data. SwapTaggingContentWith exchanges text, custom-text state and tags between two instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ReactiveUI;
using SkiaSharp;
using Pelberia.Client.Controls.Tagging.ViewModels;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.Shapes.ViewModels;
using Pelberia.Client.Skia.ViewModels;
using Pelberia.Client.Controls.Skia.ViewModels.Serialization;
using Pelberia.Client.Skia.Services;
using System.Windows.Input;

namespace Pelberia.Client.Controls.Skia.ViewModels;

[TextOverlayTypeId(ModelTypeIds.BorderedTextShapeConfiguration)]
public class ActionableShapeConfigurationViewModel : BorderedShapeConfigurationViewModel,
    IActionableShapeConfiguration, ITaggableTextBoxConfiguration, IShapeTagConfiguration, IShapeTextCustomText, IActivationLinkableShapeConfiguration
{
    /// <summary>
    /// Shown when there are no tags, and also the initial value of Text.
    /// </summary>
    private const string UntaggedText = "Untagged";
    public bool IsTextEditable { get; } = true;
    public bool IsStrokeEditable { get; } = false;

    #region Custom text overlays
    private SKTextAlign _horizontalAlignment;
    public SKTextAlign HorizontalAlignment
    {
        get => _horizontalAlignment;
        set => this.RaiseAndSetIfChanged(ref _horizontalAlignment, value);
    }

    private VerticalAlignment _verticalAlignment;
    public VerticalAlignment VerticalAlignment
    {
        get => _verticalAlignment;
        set => this.RaiseAndSetIfChanged(ref _verticalAlignment, value);
    }

    private bool _autoShrinkText = true;
    public bool AutoShrinkText
    {
        get => _autoShrinkText;
        set => this.RaiseAndSetIfChanged(ref _autoShrinkText, value);
    }

    private bool _showHotkey;
    public bool ShowHotkey
    {
        get => _showHotkey;
        set => this.RaiseAndSetIfChanged(ref _showHotkey, value);
    }

    private ushort _leadTime;
    public ushort LeadTime
    {
        get => _leadTime;
        set => this.RaiseAndSetIfChanged(ref _leadTime, value);
    }

    private ushort _lagTime;
    public ushort LagTime
    {
        get => _lagTime;
        set => this.RaiseAndSetIfChanged(ref _lagTime, value);
    }

    /// <summary>
    /// Consulted by the Hotkey setter; while null, every hotkey is accepted.
    /// </summary>
    public IDataValidator<HotKey>? HotkeyValidator { get; set; }

    private bool _enforceLabelBehavior;
    public bool EnforceLabelBehavior
    {
        get => _enforceLabelBehavior;
        set => this.RaiseAndSetIfChanged(ref _enforceLabelBehavior, value);
    }

    private bool _isSustained;
    public bool IsSustained
    {
        get => _isSustained;
        set => this.RaiseAndSetIfChanged(ref _isSustained, value);
    }

    private bool _enforceDisabled;
    public bool EnforceDisabled
    {
        get => _enforceDisabled;
        set => this.RaiseAndSetIfChanged(ref _enforceDisabled, value);
    }

    [Obsolete("Should be always true, but we cannot remove this for backward compatibility")]
    public bool ShowTypeIndicator => true;



    private HotKey _hotkey = HotKey.None;

    public HotKey Hotkey
    {
        get => _hotkey;
        set
        {
            // A rejected hotkey is dropped without notice: the previous value stays, no change is
            // raised and the error from the validator is not used.
            if (HotkeyValidator is null || HotkeyValidator.Validate(value, out var error))
            {
                this.RaiseAndSetIfChanged(ref _hotkey, value);
            }
        }
    }

    public ICommand? ElementActionCommand { get; set; }
    #endregion

    #region Text styling and rendering
    private bool _isBold;
    public bool IsBold
    {
        get => _isBold;
        set => this.RaiseAndSetIfChanged(ref _isBold, value);
    }

    private bool _isItalic;
    public bool IsItalic
    {
        get => _isItalic;
        set => this.RaiseAndSetIfChanged(ref _isItalic, value);
    }

    private bool _isUnderline;
    public bool IsUnderline
    {
        get => _isUnderline;
        set => this.RaiseAndSetIfChanged(ref _isUnderline, value);
    }

    private bool _isStroked;
    public bool IsStroked
    {
        get => _isStroked;
        set => this.RaiseAndSetIfChanged(ref _isStroked, value);
    }

    private SKColor _color;
    public SKColor Color
    {
        get => _color;
        set => this.RaiseAndSetIfChanged(ref _color, value);
    }

    private string _text = UntaggedText;
    public string Text
    {
        get => _text;
        set => this.RaiseAndSetIfChanged(ref _text, value);
    }

    private bool _customTextApplied;
    public bool CustomTextApplied
    {
        get => _customTextApplied;
        set
        {
            // Text is re-derived after every assignment, even an unchanged one. Turning custom
            // text off restores the tag-derived name; turning it on leaves the current Text as it
            // is.
            this.RaiseAndSetIfChanged(ref _customTextApplied, value);
            ApplyTextFromTags();
        }
    }

    private ushort _fontSize;
    public ushort FontSize
    {
        get => _fontSize;
        set => this.RaiseAndSetIfChanged(ref _fontSize, value);
    }

    private string? _familyName;
    public string? FamilyName
    {
        get => _familyName;
        set => this.RaiseAndSetIfChanged(ref _familyName, value);
    }

    private string? _imagePath;
    public string? ImagePath
    {
        get => _imagePath;
        set => this.RaiseAndSetIfChanged(ref _imagePath, value);
    }

    private byte[]? _imageData;
    public byte[]? ImageData
    {
        get => _imageData;
        set => this.RaiseAndSetIfChanged(ref _imageData, value);
    }

    private Alignment _imageAlignment;
    public Alignment ImageAlignment
    {
        get => _imageAlignment;
        set => this.RaiseAndSetIfChanged(ref _imageAlignment, value);
    }

    private VerticalAlignment _imageVerticalAlignment;
    public VerticalAlignment ImageVerticalAlignment
    {
        get => _imageVerticalAlignment;
        set => this.RaiseAndSetIfChanged(ref _imageVerticalAlignment, value);
    }

    [Obsolete("Should be always true, but we cannot remove this for backward compatibility")]
    public bool ShowName => true;
    #endregion

    public IEnumerable<TagDefinitionViewModel>? Tags
    {
        get => field;
        set
        {
            // Snapshot of the old tags is taken before the field is replaced, so their handlers
            // can still be detached after the swap.
            IEnumerable<TagDefinitionViewModel> currentTags = [.. field ?? Enumerable.Empty<TagDefinitionViewModel>()];

            // Only proceed if the reference has actually changed
            if (this.TrySetAndRaiseIfChanged(ref field, value))
            {
                foreach (var tag in currentTags)
                {
                    tag.EditableSubtagChanged -= Tag_EditableSubtagChanged;
                }

                foreach (var tag in value ?? [])
                {
                    // Detaching before attaching means a tag present in both the old and new sets,
                    // or listed twice in value, ends up subscribed exactly once.
                    tag.EditableSubtagChanged -= Tag_EditableSubtagChanged;
                    tag.EditableSubtagChanged += Tag_EditableSubtagChanged;
                }
                ApplyTextFromTags();
                // HasTags is computed from Tags, so its change has to be raised by hand here.
                this.RaisePropertyChanged(nameof(HasTags));
            }
        }
    }

    private void ApplyTextFromTags()
    {
        if (CustomTextApplied)
        {
            return;
        }

        Text = GetDisplayNameFromTagsOrDefault();
    }

    public string GetDisplayNameFromTagsOrDefault()
    {
        // Null or empty Tags gives "Untagged". Tags that all lack a ButtonNameIndex make
        // GetDisplayNameFromTags return null, which becomes an empty string.
        var text = Tags?.Any() == true ? GetDisplayNameFromTags() : UntaggedText;
        return text ?? string.Empty;
    }

    private string? GetDisplayNameFromTags()
    {
        // Tags is known to be non-null here because the only caller checks Any first. Tags without
        // a ButtonNameIndex are ignored. The lowest index wins and ties go to the highest
        // Model.Level. Example: (index 2, level 1), (index 1, level 0) and (index 1, level 3)
        // select the last one.
        var resultTag = Tags!
            .Where(t => t.ButtonNameIndex != null)
            .OrderBy(t => t.ButtonNameIndex)
            .ThenByDescending(t => t.Model.Level)
            .FirstOrDefault();

        // A non-empty EditableSubTag takes priority over TagPanelDisplayName.
        return !string.IsNullOrEmpty(resultTag?.EditableSubTag)
            ? resultTag.EditableSubTag
            : resultTag?.TagPanelDisplayName;
    }

    private void Tag_EditableSubtagChanged(object? sender, EditableSubtagChangedEventArgs e)
    {
        ApplyTextFromTags();
    }

    public ActionableShapeConfigurationViewModel()
    {

    }

    /// <summary>
    /// Fields are assigned directly, so no change notifications fire and the CustomTextApplied
    /// setter does not recalculate text. Array values such as ImageData and the link ids are shared
    /// references with other.
    /// </summary>
    public ActionableShapeConfigurationViewModel(ActionableShapeConfigurationViewModel other) : base(other)
    {
        _horizontalAlignment = other.HorizontalAlignment;
        _verticalAlignment = other.VerticalAlignment;
        _autoShrinkText = other.AutoShrinkText;
        _isBold = other.IsBold;
        _isItalic = other.IsItalic;
        _isUnderline = other.IsUnderline;
        _isStroked = other.IsStroked;
        _color = other.Color;
        _text = other.Text;
        _customTextApplied = other.CustomTextApplied;
        _fontSize = other.FontSize;
        _familyName = other.FamilyName;
        _imagePath = other.ImagePath;
        _imageData = other.ImageData;
        _imageAlignment = other.ImageAlignment;
        _imageVerticalAlignment = other.ImageVerticalAlignment;
        _leadTime = other.LeadTime;
        _lagTime = other.LagTime;
        _hotkey = other.Hotkey;
        _showHotkey = other.ShowHotkey;
        _isSustained = other.IsSustained;
        _enforceLabelBehavior = other.EnforceLabelBehavior;
        _enforceDisabled = other.EnforceDisabled;
        _isPlaying = other.IsPlaying;
        _activationLinkIds = other.ActivationLinkIds;
        _deactivationLinkIds = other.DeactivationLinkIds;
        // Tags is assigned last through the property. This subscribes this instance to the newly
        // created tag copies. Unless the copied CustomTextApplied is true, it also re-derives Text
        // from them, replacing the copied _text.
        Tags = other.Tags?
            .Select(x => new TagDefinitionViewModel(x))
            .ToList();
    }

    public ShapeActionData EnrichActionData(ShapeActionData data)
    {
        // Even without tags, a null data.Tags is replaced with an empty sequence. The passed
        // object is mutated and returned, not copied.
        if (Tags is null || !Tags.Any())
        {
            data.Tags = data.Tags ?? Enumerable.Empty<TagData>();
            return data;
        }

        // Resolved tags are appended after any tags already on data. ToList resolves them
        // immediately, while the Concat itself stays lazy over the earlier data.Tags.
        data.Tags = (data.Tags ?? Enumerable.Empty<TagData>()).Concat(Tags.SelectMany(t => t.ResolveTags()).ToList());

        return data;
    }

    /// <summary>
    /// Text and CustomTextApplied are swapped before Tags. The Tags setter then re-derives text
    /// only for a side whose swapped CustomTextApplied is false, so custom text survives. ToArray
    /// hands each side a fresh array, so the setter sees a new reference and rewires handlers.
    /// </summary>
    public void SwapTaggingContentWith(ITaggableTextBoxConfiguration other)
    {
        if (other is not ActionableShapeConfigurationViewModel otherViewModel)
        {
            throw new InvalidOperationException("Cannot swap with non ActionableShapeConfigurationViewModel");
        }

        (Text, otherViewModel.Text) = (otherViewModel.Text, Text);
        (CustomTextApplied, otherViewModel.CustomTextApplied) = (otherViewModel.CustomTextApplied, CustomTextApplied);
        (Tags, otherViewModel.Tags) = (otherViewModel.Tags?.ToArray(), Tags?.ToArray());
    }

    /// <summary>
    /// Raised manually from the Tags setter, since it has no backing field of its own.
    /// </summary>
    public bool HasTags => Tags?.Any() == true;

    private bool _isPlaying;
    public bool IsPlaying
    {
        get => _isPlaying;
        set => this.RaiseAndSetIfChanged(ref _isPlaying, value);
    }

    private string[]? _activationLinkIds;
    public string[]? ActivationLinkIds
    {
        get => _activationLinkIds;
        set => this.RaiseAndSetIfChanged(ref _activationLinkIds, value);
    }
    public ICommand? ActivationLinkActionCommand { get; set; }

    private string[]? _deactivationLinkIds;
    public string[]? DeactivationLinkIds
    {
        get => _deactivationLinkIds;
        set => this.RaiseAndSetIfChanged(ref _deactivationLinkIds, value);
    }
    public ICommand? DeactivationLinkActionCommand { get; set; }
}
