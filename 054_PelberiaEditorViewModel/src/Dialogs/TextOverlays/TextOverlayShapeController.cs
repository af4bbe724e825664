using Pelberia.Client;
using Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;
using Pelberia.Client.Controls.TextOverlay.ViewModels;
using Pelberia.Client.Controls.TextOverlay.ViewModels.Enums;
using Pelberia.Client.Controls.TextOverlay.ViewModels.Shapes;
using Pelberia.Client.Skia.Helpers;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Data;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.TextOverlay;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Services.Sports;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.ViewModel.Services;
using Newtonsoft.Json.Linq;
using Pelberia.Editor.ViewModel.Services.SlideTemplates;
using LanvaLix.Editor;
using SkiaSharp;

namespace Pelberia.Editor.ViewModel.Dialogs.TextOverlays;

/// <summary>
/// Builds and saves the text overlay shapes of a clip's <see cref="ClipOverlayInfo"/>.
/// </summary>
public class TextOverlayShapeController : IDisposable
{
    private readonly ITextOverlayRegistryService _overlayRegistry;
    private readonly ITextOverlayShapeFactory _shapeFactory;
    private readonly BulkTextOverlayRefresher _bulkTextOverlayRefresher;
    // Playlist column ids the bulk text overlay shape may direct-edit (Title, Notes, Overlay Text).
    public static readonly IReadOnlyCollection<string> DirectEditBulkTextOverlayColumnIds =
        new HashSet<string>(StringComparer.Ordinal) { "Title", "Notes", "TextOverlay" };

    private bool _disposed;

    public TextOverlayShapeController(
        ITextOverlayRegistryService overlayRegistry,
        ITextOverlayShapeFactory shapeFactory,
        IBulkTextOverlayService bulkTextOverlayService,
        Pelberia.Editor.Services.Interfaces.IOptionsProvider optionsProvider,
        IBulkTextOverlayShapeHandler bulkTextOverlayShapeHandler,
        bool processChanges = true,
        IDependencyInjectionContainer? container = null)
    {
        _overlayRegistry = overlayRegistry;
        _shapeFactory = shapeFactory;
        _bulkTextOverlayRefresher = new BulkTextOverlayRefresher(
            bulkTextOverlayService,
            optionsProvider,
            bulkTextOverlayShapeHandler,
            processChanges,
            container);
    }

    /// <summary>
    /// Returns isDirty for changes to this clip's stored overlay, and isDirtyExternal for changes
    /// coming from the bulk text overlay refresh; callers can persist the two separately.
    /// </summary>
    public (bool isDirty, bool isDirtyExternal, List<IShape> shapes, SKColor background) CreateShapes(
        CustomerClipRowBaseViewModel? currentContent,
        IList<IShape> currentShapes,
        SKSize? canvasSize = null)
    {
        var isDirty = false;
        var isDirtyExternal = false;
        var shapes = new List<IShape>();
        var size = canvasSize ?? TextOverlayDefaults.CanvasSize;

        var overlayInfo = GetOverlayInfo(currentContent);
        SKSize? savedCanvas = overlayInfo?.Model.CanvasMaxPoint is { } maxPoint ? (SKSize)maxPoint : null;
        float? conversionRatio = null;
        // Rescales only when a non-empty saved canvas differs from the target, so a zero height is
        // never divided by. Example: a saved 1920x1080 canvas drawn on a 960x540 target gives a
        // ratio of 2, and every stored bound is halved.
        if (savedCanvas is { } canvas && canvas != SKSize.Empty && canvas != size)
        {
            conversionRatio = canvas.Height / size.Height;
            // The stored canvas is switched to the new size at once, so the next load sees
            // matching sizes and does not rescale the bounds a second time.
            overlayInfo!.Model.CanvasMaxPoint = (Pelberia.Client.Controls.TextOverlay.Serialization.Persistence.Size)size;
            isDirty = true;
        }

        isDirty |= AddRegularTextOverlayShapes(currentContent, overlayInfo, conversionRatio, shapes);

        // Only inject the default slide template shapes when the slide has no image.
        if (currentContent is SlideRowViewModel { HasImage: false })
        {
            // This may create the overlay info when none existed, so the background colour below
            // must be read from the returned value.
            overlayInfo = EnsureSlideTemplateShapes(currentContent, overlayInfo, shapes);
            RefreshSlideTextValues(currentContent, shapes);
        }

        var (bulkTextOverlayIsDirty, bulkElements) =
            _bulkTextOverlayRefresher.FetchForContent(currentContent, currentShapes);
        isDirtyExternal |= bulkTextOverlayIsDirty;
        shapes.AddRange(bulkElements);

        // With no overlay info the background falls back to transparent.
        var background = overlayInfo?.Model?.BackgroundColor ?? SKColors.Transparent;
        return (isDirty, isDirtyExternal, shapes, background);
    }

    /// <summary>
    /// Adds every persisted overlay row as a Skia shape, rescaling bounds when the stored canvas
    /// size differs and skipping legacy subtitle rows.
    /// </summary>
    private bool AddRegularTextOverlayShapes(
        CustomerClipRowBaseViewModel? currentContent,
        ClipOverlayInfo? overlayInfo,
        float? conversionRatio,
        ICollection<IShape> targetShapes)
    {
        var isDirty = false;
        overlayInfo?.Model.TextOverlays.ForEach(to =>
        {
            // Migrated legacy subtitle rows produce no shape; their text now lives on the clip.
            if (ProcessOldSubtitleOverlay(to, currentContent, ref isDirty)) return;
            ProcessTextOverlay(to, conversionRatio, targetShapes, overlayInfo, ref isDirty);
        });
        return isDirty;
    }

    /// <summary>
    /// Returns <see langword="true" /> when the overlay is a legacy subtitle entry that has been
    /// migrated to the clip's <c>SimpleTextOverlay</c>; the caller must skip it.
    /// </summary>
    private static bool ProcessOldSubtitleOverlay(
        Pelberia.Client.Controls.TextOverlay.Serialization.Persistence.TextOverlayData to,
        CustomerClipRowBaseViewModel? currentContent,
        ref bool isDirty)
    {
        // Rows that are not subtitles, or whose configuration is not an editable text box, go
        // through normal shape creation.
        if (!Pelberia.Editor.ViewModel.Services.TextOverlaySubtitleExtensions.IsSubtitle(to) ||
            to.Data.ShapeConfiguration is not IEditableTextBoxConfiguration config)
            return false;

        // Move any stored subtitle text onto the clip and clear it from the shape.
        config.IsSubtitle = true;
        if (!string.IsNullOrEmpty(config.Text))
        {
            // The text is moved only when it is non-empty, so an empty subtitle row never
            // overwrites existing clip text.
            currentContent.SimpleTextOverlay = config.Text;
            config.Text = null;
            isDirty = true;
        }

        return true;
    }

    private void ProcessTextOverlay(
        Pelberia.Client.Controls.TextOverlay.Serialization.Persistence.TextOverlayData to,
        float? conversionRatio,
        ICollection<IShape> targetShapes,
        ClipOverlayInfo? overlayInfo,
        ref bool isDirty)
    {
        // Bounds are normalised before the shape is built, so the shape takes the rescaled
        // rectangle.
        if (conversionRatio.HasValue) NormalizeBounds(to, conversionRatio, ref isDirty);

        // The persisted Id must be a valid Guid string; Guid.Parse throws otherwise.
        var shape = _shapeFactory.Create(
            to.Data.Type,
            Guid.Parse(to.Data.Id),
            to.Data.ShapeConfiguration,
            to.Data.Bounds);

        targetShapes.Add(shape);

        // Extra persisted JSON properties are kept against the shape Id, so they are not lost when
        // the overlay is saved again.
        if (to.AdditionalData is IEnumerable<KeyValuePair<string, JToken>> additionalData && additionalData.Any())
            overlayInfo!.AddExtraData(shape.Id, to.AdditionalData);
    }

    private static void NormalizeBounds(
        Pelberia.Client.Controls.TextOverlay.Serialization.Persistence.TextOverlayData to,
        float? conversionRatio,
        ref bool isDirty)
    {
        // All four edges are divided by the same height ratio, so positions and sizes scale
        // uniformly, keyed to canvas height. Example: Left 200 with a ratio of 2 becomes 100.
        var resizableBounds = new SKRect(
            to.Data.Bounds.Left / conversionRatio!.Value,
            to.Data.Bounds.Top / conversionRatio!.Value,
            to.Data.Bounds.Right / conversionRatio!.Value,
            to.Data.Bounds.Bottom / conversionRatio!.Value);

        to.Data.Bounds = resizableBounds;
        isDirty = true;
    }

    public void ResetFormatting(
        IEnumerable<IShape> selectedShapes,
        SourceListExt<IShape> shapes,
        SKSize canvasMaxPoint)
    {
        // Only bulk text overlay shapes take part in formatting resets; other selected shapes are
        // ignored.
        _bulkTextOverlayRefresher.ResetFormatting(
            selectedShapes.OfType<BulkTextOverlayShape>().ToList(),
            shapes.OfType<BulkTextOverlayShape>(),
            canvasMaxPoint);
    }

    public ClipOverlayInfo? GetOverlayInfo(CustomerClipRowBaseViewModel? content) =>
        content is null ? null : _overlayRegistry.Get(content.Id);

    public ClipOverlayInfo? GetOrCreateOverlayInfo(CustomerClipRowBaseViewModel? content)
    {
        // A clip with a null or empty Id gets no overlay info, so nothing can be saved for it.
        if (string.IsNullOrEmpty(content?.Id)) return null;
        var overlay = content!.GetModel()?.Data?.TextOverlay;
        return _overlayRegistry.GetOrCreate(content.Id, content.SyncId, overlay);
    }

    public Task Save(
        CustomerClipRowBaseViewModel? content,
        IList<IShape> shapes,
        SKColor backgroundColor)
    {
        var overlayInfo = GetOverlayInfo(content);
        // Nothing is saved, including bulk overlays, when the clip has no registered overlay info.
        if (overlayInfo is null) return Task.CompletedTask;
        // Bulk overlay shapes are saved through their own refresher before the regular projection
        // is written.
        _bulkTextOverlayRefresher.SaveOverlays(shapes.OfType<BulkTextOverlayShape>());
        var projection = new TextOverlaySaveAdapter(overlayInfo, shapes, backgroundColor);

        return _overlayRegistry.Save(overlayInfo, shapes.OfType<ImageShape>().Select(i => i.Configuration), projection);
    }

    public Task Load(string editId, TextOverlayWithClipId overlay) =>
        _overlayRegistry.Load(editId, [overlay]);

    /// <summary>
    /// Re-syncs slide title/comments shape text from the view model, for shapes that already exist.
    /// <para>
    /// <see cref="CreateShapes"/> refreshes these text values only for the shapes it builds, so
    /// callers holding existing shape instances use this to pick up changed Title/Comments values.
    /// </para>
    /// </summary>
    public static bool RefreshSlideTextValuesIfNeeded(CustomerClipRowBaseViewModel? content,
        IEnumerable<IShape> shapes)
    {
        // Slides that show an image have no template text shapes to refresh.
        if (content is not SlideRowViewModel { HasImage: false })
            return false;

        return RefreshSlideTextValues(content, shapes);
    }

    /// <summary>
    /// Returns the overlay with the default title-slide rows inserted when no title-slide shape is
    /// present. Built from <code>SlideLayoutTemplate.CreateDefault().Shapes</code>; each inserted row
    /// gets a new <c>Data.Id</c>, and the matching Skia shape's <c>Id</c> is set to the same Guid.
    /// </summary>
    private ClipOverlayInfo? EnsureSlideTemplateShapes(
        CustomerClipRowBaseViewModel? content,
        ClipOverlayInfo? overlayInfo,
        List<IShape> shapes)
    {
        // Existing title-slide shapes are kept; only their roles are repaired.
        var titleShapes = shapes
            .Where(s => s.Configuration is ITitleSlideTextBoxShapeConfiguration)
            .ToList();
        // The template is never injected twice. If any title-slide shape already exists, only
        // missing roles are filled in.
        if (titleShapes.Count > 0)
        {
            EnsureKnownRoles(titleShapes);
            return overlayInfo;
        }

        overlayInfo ??= GetOrCreateOverlayInfo(content);
        if (overlayInfo is null)
            return null;

        // The template is walked in reverse while each row is inserted at index 0, so the template
        // order is kept and its rows come before the existing ones.
        foreach (var td in SlideLayoutTemplate.CreateDefault().Shapes.AsEnumerable().Reverse())
        {
            // Each injection gets fresh Ids. The persisted row and its Skia shape share one Guid,
            // so a later save matches them up.
            var id = Guid.NewGuid();
            td.Data.Id = id.ToString();
            overlayInfo.Model.TextOverlays.Insert(0, td);
            shapes.Insert(0, _shapeFactory.Create(td.Data.Type, id, td.Data.ShapeConfiguration, td.Data.Bounds));
        }

        return overlayInfo;
    }

    /// <summary>
    /// Ensures the title-slide shape set carries the Title and Comments roles, assigning them to
    /// shapes without a role when no shape has them yet.
    /// </summary>
    private static bool EnsureKnownRoles(IReadOnlyList<IShape> titleShapes)
    {
        var configs = titleShapes
            .Select(s => s.Configuration as ITitleSlideTextBoxShapeConfiguration)
            .Where(c => c is not null)
            .ToList()!;
        // With no title-slide configurations there is nothing to repair.
        if (configs.Count == 0)
            return false;

        var repaired = false;
        repaired |= EnsureRole(configs, TitleSlideTextRole.Title);
        repaired |= EnsureRole(configs, TitleSlideTextRole.Comment);
        return repaired;
    }

    private static bool EnsureRole(IList<ITitleSlideTextBoxShapeConfiguration> configs,
        TitleSlideTextRole requiredRole)
    {
        if (configs.Any(c => c.Role == requiredRole))
            return false;

        // A role is assigned only to a shape that has no role, never taken from another shape. If
        // no such shape is left, the role stays missing.
        var shape = configs.FirstOrDefault(c => c.Role == TitleSlideTextRole.Unknown);
        if (shape is null)
            return false;

        shape.Role = requiredRole;
        return true;
    }

    private static bool RefreshSlideTextValues(
        CustomerClipRowBaseViewModel? currentContent, IEnumerable<IShape> shapes)
    {
        var dirty = false;
        foreach (var shape in shapes)
        {
            // Only title-slide text boxes are bound to slide fields; other shapes are left alone.
            if (shape.Configuration is not ITitleSlideTextBoxShapeConfiguration titleConfig)
                continue;
            var text = GetTextForRole(currentContent, titleConfig.Role);
            // Text is compared ordinally and written only when it differs, so dirty reports real
            // changes only.
            if (!string.Equals(titleConfig.Text, text, StringComparison.Ordinal))
            {
                titleConfig.Text = text;
                dirty = true;
            }
        }

        return dirty;
    }

    /// <summary>
    /// Pushes a title-slide config's text back to the SlideRow view model's
    /// Title/Comments fields.
    /// </summary>
    public static void ApplySlideTextToContent(
        SlideRowViewModel slide, ITitleSlideTextBoxShapeConfiguration config)
    {
        // Roles other than Title and Comments do not write back to the slide.
        switch (config.Role)
        {
            case TitleSlideTextRole.Title:
                // Assigning only on a change avoids raising a property change when the text is
                // equal.
                if (!string.Equals(slide.Title, config.Text, StringComparison.Ordinal))
                    slide.Title = config.Text;
                break;
            case TitleSlideTextRole.Comment:
                if (!string.Equals(slide.Comments, config.Text, StringComparison.Ordinal))
                    slide.Comments = config.Text;
                break;
        }
    }

    private static string GetTextForRole(CustomerClipRowBaseViewModel? currentContent,
        TitleSlideTextRole role)
        => role switch
        {
            TitleSlideTextRole.Title => currentContent.Title ?? string.Empty,
            TitleSlideTextRole.Comment => currentContent.Comments ?? string.Empty,
            _ => string.Empty
        };

    /// <summary>
    /// Resolves the playlist view column driving a bulk text overlay shape's text, used to mark
    /// the shape user-editable for the columns in <see cref="DirectEditBulkTextOverlayColumnIds"/>.
    /// </summary>
    public static Pelberia.Editor.Model.BasePlaylistViewColumn? FindBulkTextOverlayColumn(
        IUserContext user, IBulkTextOverlayConfiguration config)
    {
        if (config?.ColumnId is null) return null;
        return PlaylistViewsProvider.GetColumns(user)
            .FirstOrDefault(c => c.Id == config.ColumnId);
    }

    /// <summary>
    /// Whether the shape's column may be direct-edited (Title, Notes, Overlay Text only).
    /// </summary>
    public static bool CanDirectEditBulkTextOverlay(Pelberia.Editor.Model.BasePlaylistViewColumn? column) =>
        column is not null && DirectEditBulkTextOverlayColumnIds.Contains(column.Id);

    /// <summary>
    /// Updates a bulk text overlay shape configuration's inline-edit flag from its playlist column.
    /// </summary>
    public static void UpdateDirectTextEditEnabled(
        Pelberia.Editor.Model.BasePlaylistViewColumn? column,
        BulkTextOverlayShapeConfiguration configuration)
    {
        if (configuration is null) return;
        configuration.DirectTextEditEnabled = CanDirectEditBulkTextOverlay(column);
    }

    /// <summary>
    /// Prefix applied to displayed bulk text overlay text: the column's alternate header, or its
    /// header, followed by ": ".
    /// </summary>
    public static string? GetBulkTextOverlayDisplayHeaderPrefix(
        Pelberia.Editor.Model.BasePlaylistViewColumn? column, bool displayColumnHeader)
    {
        if (column is null || !displayColumnHeader || column.IsBulkTextOverlayIgnoringHeader)
            return null;

        // AlternateHeader wins when it is not null. Example: header "Notes" gives the prefix
        // "Notes: ".
        return (column.AlternateHeader ?? column.Header) + ": ";
    }

    public static string FormatBulkTextOverlayDisplayText(string? plainText, string? displayHeaderPrefix)
    {
        plainText ??= string.Empty;
        // With a null or empty prefix the plain text is returned unchanged, and null text becomes
        // empty.
        return !string.IsNullOrEmpty(displayHeaderPrefix)
            ? displayHeaderPrefix + plainText
            : plainText;
    }

    /// <summary>
    /// Removes the display header prefix from the text when present.
    /// </summary>
    public static string StripBulkTextOverlayDisplayHeaderPrefix(
        string? text, string? displayHeaderPrefix)
    {
        if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(displayHeaderPrefix))
            return text ?? string.Empty;

        // The prefix is stripped only when the text starts with it exactly, by ordinal comparison.
        // Text whose prefix the user edited is kept whole.
        if (!text.StartsWith(displayHeaderPrefix, StringComparison.Ordinal))
            return text;

        return text[displayHeaderPrefix.Length..];
    }

    /// <summary>
    /// Parses edited display text, stripping the column's display header prefix when one applies.
    /// </summary>
    public static string ParseBulkTextOverlayEditedText(
        Pelberia.Editor.Model.BasePlaylistViewColumn? column, string? editedText, bool displayColumnHeader)
        => StripBulkTextOverlayDisplayHeaderPrefix(editedText,
            GetBulkTextOverlayDisplayHeaderPrefix(column, displayColumnHeader));

    /// <summary>
    /// Parses edited display text, preferring the header prefix captured on the shape configuration.
    /// </summary>
    public static string ParseBulkTextOverlayEditedText(
        IBulkTextOverlayConfiguration? config,
        string? editedText,
        Pelberia.Editor.Model.BasePlaylistViewColumn? column,
        bool displayColumnHeader)
    {
        // The prefix captured on the configuration wins over one rebuilt from the column, since
        // the column header may have changed since the text was displayed.
        if (!string.IsNullOrEmpty(config?.DisplayTextHeaderPrefix))
            return StripBulkTextOverlayDisplayHeaderPrefix(editedText, config!.DisplayTextHeaderPrefix);

        return ParseBulkTextOverlayEditedText(column, editedText, displayColumnHeader);
    }

    /// <summary>
    /// Applies a direct text-edit to the playlist row backing a bulk text overlay shape.
    /// Only the columns in <see cref="DirectEditBulkTextOverlayColumnIds"/> are supported.
    /// </summary>
    public static bool ApplyBulkTextOverlayToContent(
        CustomerClipRowBaseViewModel? content,
        IBulkTextOverlayConfiguration? config,
        Pelberia.Editor.Model.BasePlaylistViewColumn? column,
        string? editedText,
        bool displayColumnHeader)
    {
        // Only the direct-edit columns can write back; every other column is refused.
        if (content is null || config is null || column is null || !CanDirectEditBulkTextOverlay(column))
            return false;

        var value = ParseBulkTextOverlayEditedText(config, editedText, column, displayColumnHeader);
        var propertyName = column.DataPropertyName;
        var current = content.GetPropertyValue<string>(propertyName) ?? string.Empty;
        // An unchanged value causes no write and returns false, so callers can mark the clip dirty
        // only on a real change. A missing current value counts as empty.
        if (string.Equals(current, value, StringComparison.Ordinal))
            return false;

        content.SetPropertyValue(propertyName, value);
        return true;
    }

    /// <summary>
    /// Drops the bulk text overlay wiring.
    /// </summary>
    public void Clear() => 
        _bulkTextOverlayRefresher.Clear();

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        // Dispose is idempotent; the refresher is disposed at most once.
        if (_disposed)
            return;

        if (disposing)
        {
            _bulkTextOverlayRefresher?.Dispose();
        }

        _disposed = true;
    }
}
