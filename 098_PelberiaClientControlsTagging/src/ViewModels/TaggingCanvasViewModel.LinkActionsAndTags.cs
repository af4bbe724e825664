/*
 * Handles links between shapes, the canvas tag list, button creation from picked tags, draw
 * ordering and command setup for the tagging canvas. Activation and deactivation links find their
 * targets in Shapes by comparing each shape Id's string form with the stored link ids. They then
 * drive the target through TryInvokeBeginClick or a button's ExecuteCommand. Tag methods consult
 * _tagPicker and then replace TagsConfiguration.Tags.Value as a whole collection. Picker-based
 * creation builds one button per picked leaf tag, carrying the leaf's ancestor chain, and hands
 * the batch to a create operation that uses History, OnShapesCreated and UndoOnShapesCreated.
 */
#region Using Directives

using System.Reactive.Disposables;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ReactiveUI;
using Serilog;
using SkiaSharp;
using Pelberia.Client.Controls.Operations;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;
using Pelberia.Client.Controls.Tagging.ViewModels.Persistence;
using Pelberia.Client.Controls.Tagging.ViewModels.Persistence.V2;
using Pelberia.Client.Controls.Tagging.ViewModels.ViewModels;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Operations;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.Utilities;
using Pelberia.Client.Skia.ViewModels;
using ButtonShape = Pelberia.Client.Skia.Shapes.ButtonShape;
using ShellShape = Pelberia.Client.Skia.Shapes.ShellShape;

#endregion

namespace Pelberia.Client.Controls.Tagging.ViewModels;

public partial class TaggingCanvasViewModel : CanvasViewModel, ITaggingElement, ITaggingCanvas, IScrollContext
{
    #region Link action handling

    /// <summary>
    /// For each id in the source's DeactivationLinkIds, takes the first actionable shape whose Id
    /// string matches and clicks it with a DeactivationLink source, but only while it is activated.
    /// Ids with no matching shape are skipped silently, and the cast throws if the source
    /// configuration is not deactivation-linkable.
    /// </summary>
    private void DoDeactivateLinkAction(ExecuteLinkCommandArgs args)
    {
        foreach (string linkedShapeId in ((IDeactivationSourceLinkableShapeConfiguration)args.FromShape.Configuration).DeactivationLinkIds)
        {
            IActionableShape? linkedShape = this.Shapes.OfType<IActionableShape>().FirstOrDefault(k => k.Id.ToString() == linkedShapeId);

            // The `is true` pattern treats a null lookup result the same as an inactive shape.
            if (linkedShape?.IsActivated is true)
            {
                // Finish runs only when TryInvokeBeginClick returns an object; a null result
                // leaves nothing to finish.
                TryInvokeBeginClick(linkedShape, CanvasVisualControl, new ExecuteShapeCommandArgs(
                    ShapeExecutionSource.DeactivationLink, null, args.FromShape, args.FromActionData))
                    ?.Finish();
            }
        }
    }

    /// <summary>
    /// Button and ImageButton targets are executed directly whatever their activation state. Every
    /// other target is clicked only when not yet activated, so an already active shape is left as
    /// it is.
    /// </summary>
    private void DoActivateLinkAction(ActivateLinkCommandArgs args)
    {
        foreach (string linkedShapeId in ((IActivationLinkableShapeConfiguration)args.FromShape.Configuration).ActivationLinkIds)
        {
            IActionableShape? linkedShape = this.Shapes.OfType<IActionableShape>().FirstOrDefault(k => k.Id.ToString() == linkedShapeId);

            if (linkedShape is not null)
            {
                if (linkedShape is ButtonShape buttonShape &&
                    buttonShape.ShapeType is ShapeType.ImageButton or ShapeType.Button)
                {
                    // Button targets need LinkRootData and are skipped without it, while other
                    // targets receive LinkRootData even when it is null.
                    if (args.LinkRootData is not null)
                    {
                        buttonShape.ExecuteCommand(new ExecuteShapeCommandArgs(ShapeExecutionSource.ActivationLink, args.LinkRootData, args.FromShape, args.FromActionData));
                    }
                }
                else if (!linkedShape.IsActivated)
                {
                    TryInvokeBeginClick(linkedShape, CanvasVisualControl, new ExecuteShapeCommandArgs(
                            ShapeExecutionSource.ActivationLink, args.LinkRootData, args.FromShape, args.FromActionData))
                        ?.Finish();
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Visits the canvas itself first, then each shape in Shapes order, all against the same
    /// container.
    /// </summary>
    public void Accept(ITaggingElementVisitor visitor, VizCanvas2 container)
    {
        visitor.Visit((ITaggingCanvas)this, container);

        foreach (IShape shape in Shapes)
        {
            visitor.Visit(shape, container);
        }
    }

    private void DoSetBackgroundTransparency(TransparencyValue transparencyValue)
    {
        WindowTransparency = transparencyValue;
    }

    /// <summary>
    /// With no hierarchy loaded, appends a blank tag instead of opening the picker. Otherwise a
    /// confirmed pick replaces the whole tag list, and a cancelled pick leaves it unchanged.
    /// </summary>
    public async Task DoShowTagsHierarchy()
    {
        if (_taggingHierarchy == null)
        {
           AddEmptyUnhierarchicalTag();
           return;
        }

        (bool confirmed, TagDefinitionViewModel[] pickedTags) = await _tagPicker.PickTags(
            this,
            "Tagging Library");

        if (confirmed)
        {
            // ToArray stores a separate array rather than the picker's own instance.
            TagsConfiguration.Tags.Value = pickedTags.ToArray();
        }
    }

    /// <summary>
    /// Does nothing without a hierarchy, when the user cancels tag creation, or when the new tag
    /// duplicates an existing one; otherwise it appends the new tag.
    /// </summary>
    private async Task DoAddUserTag()
    {
        if (_taggingHierarchy is null)
        {
            return;
        }

        TagDefinitionViewModel? newTag = await _tagPicker.CreateNewUserTag(this);
        if (newTag is null)
        {
            return;
        }

        // A null tag list counts as empty, so the first user tag starts a new list.
        IEnumerable<TagDefinitionViewModel> tags = TagsConfiguration.Tags.Value ?? [];
        // Duplicates are judged by the output equality comparer, so a new tag whose output matches
        // an existing tag is dropped even if it is a different object.
        if (tags.Any(tag => TagDefinitionOutputEqualityComparer.Instance.Equals(tag, newTag)))
        {
            return;
        }

        TagsConfiguration.Tags.Value = tags.Append(newTag).ToList();
    }

    private void AddEmptyUnhierarchicalTag()
    {
        // Concat builds a new list, so the previous collection is never mutated in place.
        var tags = TagsConfiguration.Tags.Value ?? [];
        TagsConfiguration.Tags.Value = tags.Concat(new[] {CreateEmptyUnhierarchicalTagDefinition()}).ToList();
    }

    private static TagDefinitionViewModel CreateEmptyUnhierarchicalTagDefinition()
    {
        // The first two constructor arguments get separate fresh GUID strings, so every blank tag
        // is distinct. The third is null, and the tag goes under the OtherKey group with an empty
        // EditableSubTag.
        var tagDefinition = new TagDefinition(
            Guid.NewGuid().ToString(),
            Guid.NewGuid().ToString(),
            null,
            TaggingCanvasHierarchyUpdater.OtherKey)
        {
            EditableSubTag = "",
        };

        return new TagDefinitionViewModel(tagDefinition, TagHierarchyViewModel.Dummy);
    }

    /// <summary>
    /// Returns false only for a typed shape of type Button; ImageButton and every other shape
    /// return true.
    /// </summary>
    public override bool ShouldSelectShapeInsteadDrawing(IShape hitShape)
    {
        return hitShape is not ITypedShape typedShape || typedShape.ShapeType != ShapeType.Button;
    }

    public bool? HasActiveOperation() => ActiveOperation.IsActive();

    /// <summary>
    /// Wraps a single new shape in a list so the batch on-parent operation handles it. It passes
    /// both the default and the smaller size for the shape type.
    /// </summary>
    public void CreateShapeOnShell(ShapeType shapeType, IShapeParent parent)
    {
        List<IShape> createdShapes = new() { CreateNewShape(shapeType) };
        new CreateMultipleButtonsOnParentOperation(CanvasVisualControl, Shapes, createdShapes, parent, IsSnapToGridEnabled, MinorGridSize, History, ShapeDefaultSizeResolver.GetDefaultSizeForShape(shapeType, MinorGridSize), ShapeDefaultSizeResolver.GetSmallerSizeForShape(shapeType, MinorGridSize),
            OnShapesCreated,
            UndoOnShapesCreated
        ).Execute();
    }

    /// <summary>
    /// An empty pick yields (false, null). Otherwise it creates one button per leaf tag, each
    /// tagged with its full ancestor path.
    /// </summary>
    public async Task<(bool Picked, List<IShape>? Shapes)> PickWithTagsPickerDialog(ShapeType shapeType)
    {
        (bool confirmed, TagDefinitionViewModel[] pickedTags) = await _tagPicker.PickTags(
            this,
            "Add Multiple Buttons");

        List<TagDefinitionViewModel> tags = pickedTags.ToList();
        if (tags.Count == 0)
        {
            return (false, null);
        }

        List<IShape> buttons = GetPickedLeafTags(tags)
            .Select(leafTag => CreateButtonWithTags(shapeType, GetButtonTags(leafTag)))
            .ToList();

        return (true, buttons);
    }

    /// <summary>
    /// Keeps only picked tags that have no picked descendant. For example, picking A, A/B, A/B/C
    /// and D yields C and D. The HashSet also drops duplicate picks by default equality.
    /// </summary>
    private static List<TagDefinitionViewModel> GetPickedLeafTags(IEnumerable<TagDefinitionViewModel> pickedTags)
    {
        HashSet<TagDefinitionViewModel> picked = new(pickedTags);
        return picked
            .Where(tag => !tag.GetAllChildren().Any(picked.Contains))
            .ToList();
    }

    private static IEnumerable<TagDefinitionViewModel> GetButtonTags(TagDefinitionViewModel leafTag)
    {
        // OfType drops parents that are not TagDefinitionViewModel. The parents are reversed from
        // the order GetAllParents yields them, and the leaf is appended last.
        return leafTag.GetAllParents().OfType<TagDefinitionViewModel>().Reverse().Append(leafTag);
    }

    /// <summary>
    /// Places the picked buttons at location. The null-forgiving operator holds because
    /// PickWithTagsPickerDialog returns a list whenever picked is true.
    /// </summary>
    public async Task CreateShapesWithPicker(ShapeType shapeType, SKPoint location)
    {
        (bool picked, List<IShape>? shapes) = await PickWithTagsPickerDialog(shapeType);

        if (!picked)
        {
            return;
        }

        new CreateMultipleButtonsOperation(CanvasVisualControl, Shapes, shapes!, location, IsSnapToGridEnabled, MinorGridSize, History, ShapeDefaultSizeResolver.GetDefaultSizeForShape(shapeType, MinorGridSize),
            OnShapesCreated,
            UndoOnShapesCreated
        ).Execute();
    }

    /// <summary>
    /// Like CreateShapesWithPicker, but attaches the buttons to parent and also supplies the
    /// smaller fallback size.
    /// </summary>
    public async Task CreateShapesOnShellWithPicker(ShapeType shapeType, IShapeParent parent)
    {
        (bool picked, List<IShape>? shapes) = await PickWithTagsPickerDialog(shapeType);

        if (!picked)
        {
            return;
        }

        new CreateMultipleButtonsOnParentOperation(CanvasVisualControl, Shapes, shapes!, parent, IsSnapToGridEnabled, MinorGridSize, History, ShapeDefaultSizeResolver.GetDefaultSizeForShape(shapeType, MinorGridSize), ShapeDefaultSizeResolver.GetSmallerSizeForShape(shapeType, MinorGridSize),
            OnShapesCreated,
            UndoOnShapesCreated
        ).Execute();
    }

    /// <summary>
    /// Collects tags from every shape, or only from selected ones. Shapes without a tag
    /// configuration, or with null Tags, contribute nothing. Duplicates are removed by the output
    /// comparer, keeping the first occurrence.
    /// </summary>
    public TagDefinitionViewModel[] GetShapesTags(bool onlySelectedShapes)
    {
        IEnumerable<TagDefinitionViewModel>? tags = this.Shapes
            .Where(s => !onlySelectedShapes || s.IsSelected)
            .SelectMany(s => s.Configuration is IShapeTagConfiguration configuration
                ? configuration.Tags ?? Enumerable.Empty<TagDefinitionViewModel>()
                : Enumerable.Empty<TagDefinitionViewModel>())
            .Distinct(TagDefinitionOutputEqualityComparer.Instance);

        return tags.ToArray();
    }

    /// <summary>
    /// Null and invisible shapes are excluded. Shells draw first, then images, then everything
    /// else, with ties broken by OrderId. For example, a button with OrderId 1 draws after an image
    /// with OrderId 5.
    /// </summary>
    public override IEnumerable<IShape> ShapesInDrawOrder =>
        Shapes.Where(shape => shape?.IsVisible ?? false)
            .OrderBy(GetShapeOrder)
            .ThenBy(x => x.Configuration.OrderId);

    private static int GetShapeOrder(IShape shape)
    {
        return shape switch
        {
            ShellShape => 0,
            ImageShape => 1,
            _ => 2
        };
    }

    private IShape CreateButtonWithTags(ShapeType shapeType, IEnumerable<TagDefinitionViewModel> buttonTags)
    {
        var button = CreateNewShape(shapeType);

        if (button.Configuration is IShapeTagConfiguration tagConfiguration)
        {
            // Distinct here uses default equality, unlike the output comparer used for the canvas
            // tag list.
            tagConfiguration.Tags = buttonTags.Distinct().ToArray();
        }

        return button;
    }

    public ICommand SetHorizontalAlignmentCommand { get; private set; }
    public ICommand SetVerticalAlignmentCommand { get; private set; }
    public ICommand SetTextColorCommand { get; private set; }
    public ICommand ClearHotkeyCommand { get; private set; }
    public ICommand SetImagePathCommand { get; private set; }
    public ICommand SetImageFromClipboardCommand { get; private set; }
    public ICommand ClearImagePathCommand { get; private set; }
    public ICommand SetImageAlignmentCommand { get; private set; }
    public ICommand SetImageVerticalAlignmentCommand { get; private set; }
    public ICommand ToggleEditModeCommand { get; private set; }
    public TagPropertiesViewModel TagsConfiguration { get; private set; }
    public ShapeActionPropertiesViewModel ActionConfiguration { get; private set; }
    public VideoPropertiesViewModel VideoConfiguration { get; private set; }
    public ImagePropertiesViewModel ImageConfiguration { get; private set; }
    public ShapePropertiesViewModel ShapeProperties { get; private set; }
    public ShapeTypePropertyGroupViewModel ShapeTypeProperties { get; private set; }
    public LinkableShapePropertyGroupViewModel LinkableConfiguration { get; private set; }
    public LinkPropertyGroupViewModel LinkConfiguration { get; private set; }

    public event Action? FocusRequested;

    /// <summary>
    /// Assigns each command property and registers it with _disposables, so the commands are
    /// released along with the view model.
    /// </summary>
    private void InitCommands()
    {
        this.SetHorizontalAlignmentCommand = CreateCommand<SKTextAlign?>(this.DoSetHorizontalAlignmentCommand)
            .DisposeWith(_disposables);

        this.SetVerticalAlignmentCommand = CreateCommand<VerticalAlignment?>(this.DoSetVerticalAlignmentCommand)
            .DisposeWith(_disposables);

        this.ClearHotkeyCommand = CreateCommand<object>(this.DoClearHotkey)
            .DisposeWith(_disposables);

        this.SetTextColorCommand = CreateCommand<SKColor>(color => this.TextColorProperties.TextColor.Value = color)
            .DisposeWith(_disposables);

        // The helper null check is re-evaluated only when IsReadOnly emits. A helper assigned
        // later does not enable the command until IsReadOnly changes.
        this.SetImagePathCommand = ReactiveCommand.CreateFromTask(
                this.DoSetImagePath,
                this.WhenAnyValue(x => x.IsReadOnly).Select(isReadOnly => !isReadOnly && _fileSystemHelper != null))
            .DisposeWith(_disposables);

        // Pasting from the clipboard needs both the clipboard provider and the file system helper,
        // in addition to a writable canvas.
        this.SetImageFromClipboardCommand = ReactiveCommand.CreateFromTask(
                this.DoSetImageFromClipboard,
                this.WhenAnyValue(x => x.IsReadOnly).Select(isReadOnly => !isReadOnly && _clipboardProvider != null && _fileSystemHelper != null))
            .DisposeWith(_disposables);

        this.ClearImagePathCommand = CreateCommand<object>(_ => ClearImage())
            .DisposeWith(_disposables);

        this.SetImageAlignmentCommand = CreateCommand<Alignment?>(this.DoSetImageAlignmentCommand)
            .DisposeWith(_disposables);

        this.SetImageVerticalAlignmentCommand = CreateCommand<VerticalAlignment?>(this.DoSetImageVerticalAlignmentCommand)
            .DisposeWith(_disposables);

        // Edit mode can be toggled only when the canvas is not read-only and HasTaggingPermission
        // is true. Both values are observed, so a change to either updates the command's
        // availability.
        this.ToggleEditModeCommand = CreateCommand<object>(_ => this.IsEditing = !this.IsEditing,
            this.WhenAnyValue(t => t.IsReadOnly, x => x.HasTaggingPermission)
                .Select(values => !values.Item1 && values.Item2)
        ).DisposeWith(_disposables);
    }
}
