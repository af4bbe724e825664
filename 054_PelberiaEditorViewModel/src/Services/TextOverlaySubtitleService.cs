/*
 * Stores a clip's subtitle as one text overlay item inside that clip's overlay model, which the
 * overlay registry holds. An item counts as the subtitle when its AdditionalData carries the
 * IsSubtitle key set to true, and every read, write and migration picks the first such item.
 * Saving creates, updates or removes that item, saves the overlay through the registry and raises
 * a subtitle-updated event for the clip. Reads use the registry's Get, so only saving creates an
 * overlay for a clip.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;
using Pelberia.Client.Controls.TextOverlay.ViewModels;
using Pelberia.Client.Controls.TextOverlay.ViewModels.Shapes;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.ViewModel.Panels;
using SkiaSharp;

namespace Pelberia.Editor.ViewModel.Services;

internal class TextOverlaySubtitleService(ITextOverlayRegistryService textOverlayRegistry, IEventManager eventManager) : ITextOverlaySubtitleService
{
    private readonly ShapeFactory _textOverlayShapeFactory = new ShapeFactory();
    /// <summary>
    /// AdditionalData key that marks an overlay item as the subtitle; its value must convert to a
    /// boolean true for IsSubtitle to match.
    /// </summary>
    private readonly string SubtitleKey = "IsSubtitle";
    
    /// <summary>
    /// The subtitle box spans the canvas width in a band near its bottom edge.
    /// </summary>
    private static SKRect DefaultSubtitleBounds => SKRect.Create(
        0,
        TextOverlayDefaults.CanvasSize.Height * 0.85f,
        TextOverlayDefaults.CanvasSize.Width,
        TextOverlayDefaults.CanvasSize.Height * 0.1f);

    public void SaveSubtitleForClip(CustomerClipRowBaseViewModel clip, string subtitle)
    {
        var textOverlay = textOverlayRegistry.GetOrCreate(clip.Id, clip.SyncId);
        if (textOverlay == null)
        {
            return;
        }

        var currentOverlayItem = textOverlay.Model.TextOverlays.FirstOrDefault(x => IsSubtitle(x));
        // Null or empty text means delete: the subtitle item is removed if one exists, and the
        // save and event below still run even when there was nothing to remove.
        if (string.IsNullOrEmpty(subtitle))
        {
            if (currentOverlayItem != null) textOverlay.Model.TextOverlays.Remove(currentOverlayItem);
        } 
        else
        {
            // A missing subtitle item is created and added to the model before the text is set on
            // its editable text box configuration.
            currentOverlayItem ??= CreateSubtitleOverlay(textOverlay);
            (currentOverlayItem.Data.ShapeConfiguration as IEditableTextBoxConfiguration).Text = subtitle;
        }
        
        textOverlayRegistry.Save(textOverlay);
        eventManager.Raise<TextOverlaySubtitleUpdatedEvent, TextOverlaySubtitleUpdatedEventArgs>(new TextOverlaySubtitleUpdatedEventArgs()
        {
            Content = clip,
        });
    }

    public string GetSubtitleForClip(CustomerClipRowBaseViewModel clip)
    {
        // Uses Get rather than GetOrCreate, so asking for a subtitle never creates an overlay; a
        // clip with no overlay or no subtitle item yields null.
        var textOverlay = textOverlayRegistry.Get(clip.Id);
        var overlayItem = textOverlay?.Model.TextOverlays.FirstOrDefault(x => IsSubtitle(x));
        return (overlayItem?.Data?.ShapeConfiguration as IEditableTextBoxConfiguration)?.Text;
    }

    public bool IsSubtitle(TextOverlayData x)
    {
        return x.AdditionalData != null && x.AdditionalData.TryGetValue(SubtitleKey, out var subtitleObject) && (bool)subtitleObject;
    }

    private TextOverlayData CreateSubtitleOverlay(ClipOverlayInfo textOverlay)
    {
        // A subtitle is an editable text box flagged IsSubtitle: the shape factory builds the
        // subtitle shape from that flag.
        var shapeConfiguration = (IEditableTextBoxConfiguration)_textOverlayShapeFactory.GetDefaultConfiguration(ShapeType.EditableTextBox);
        shapeConfiguration.IsSubtitle = true;
        var overlayItem = new TextOverlayData()
        {
            Data = new KnownTextOverlayData
            {
                Type = ShapeType.EditableTextBox,
                Bounds = DefaultSubtitleBounds,
                ShapeConfiguration = shapeConfiguration,
                Id = System.Guid.NewGuid().ToString(),
            },
            AdditionalData = new System.Collections.Generic.Dictionary<string, JToken>() {
                { SubtitleKey, true },
            },
        };
        textOverlay.Model.TextOverlays.Add(overlayItem);
        return overlayItem;
    }

    public void MigrateSubtitleToSimpleTextOverlay(CustomerClipRowBaseViewModel clip)
    {
        var textOverlay = textOverlayRegistry.Get(clip.Id);
        var overlayItem = textOverlay?.Model.TextOverlays.FirstOrDefault(x => IsSubtitle(x));
        if (overlayItem == null) return;

        // The text is read before SaveSubtitleForClip removes the item. A null text leaves the
        // subtitle in place, while an empty string is still moved to the clip.
        var subTitle = (overlayItem.Data?.ShapeConfiguration as IEditableTextBoxConfiguration)?.Text;
        if (subTitle == null) return;

        clip.SimpleTextOverlay = subTitle;
        // Passing null removes the subtitle item, saves the overlay and raises the update event,
        // so the text ends up only on the clip.
        SaveSubtitleForClip(clip, null);
    }
}
