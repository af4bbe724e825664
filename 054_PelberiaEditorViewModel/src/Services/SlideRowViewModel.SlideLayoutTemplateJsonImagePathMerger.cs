using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Pelberia.Editor.ViewModel.Services;

/// <summary>Merges the same-id <c>Image</c> shapes’ <c>shapeConfiguration.$value.imagePath</c> from the current
/// <see cref="TextOverlay"/>
/// into the template JSON, matching by shape
/// <c>data.id</c> (e.g. layouts
/// often ship <c>file://placeholder.png</c> on both US and UK slides while the user’s UK edits should win). If there is
/// nothing to merge, returns <paramref name="templateTextOverlayJson"/> unchanged (same fast path as
/// “no new JSON to apply”).</summary>
internal static class SlideLayoutTemplateJsonImagePathMerger
{
    /// <summary>
    /// Any blank input, invalid JSON, or a current overlay with no usable image paths returns the
    /// template string unchanged; otherwise the template is re-serialized without indentation.
    /// </summary>
    public static string MergeImagePathsById(string currentTextOverlayJson, string templateTextOverlayJson)
    {
        if (string.IsNullOrWhiteSpace(templateTextOverlayJson) || string.IsNullOrWhiteSpace(currentTextOverlayJson))
        {
            return templateTextOverlayJson;
        }

        try
        {
            var current = JObject.Parse(currentTextOverlayJson);
            var template = JObject.Parse(templateTextOverlayJson);
            var dictionary = GetImagePathById(current);
            if (dictionary.Count == 0)
            {
                return templateTextOverlayJson;
            }

            foreach (var shape in GetShapes(template))
            {
                if (!IsImageShape(shape))
                {
                    continue;
                }

                var id = shape["data"]?["id"]?.Value<string>();
                // Template image shapes whose id is blank or has no match in the current overlay
                // keep their own path.
                if (string.IsNullOrWhiteSpace(id) || !dictionary.TryGetValue(id, out var path))
                {
                    continue;
                }

                var pathToken = shape["data"]?["shapeConfiguration"]?["$value"]?["imagePath"];
                // Only an existing imagePath token is replaced; a template shape without one is
                // not given one.
                pathToken?.Replace(path);
            }

            return template.ToString(Formatting.None);
        }
        catch (JsonException)
        {
            return templateTextOverlayJson;
        }
    }

    private static Dictionary<string, string> GetImagePathById(JObject textOverlay)
    {
        // Ids match case-insensitively, and if two current shapes share an id the later one's path
        // wins.
        var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (var shape in GetShapes(textOverlay))
        {
            if (!IsImageShape(shape))
            {
                continue;
            }

            var id = shape["data"]?["id"]?.Value<string>();
            var path = shape["data"]?["shapeConfiguration"]?["$value"]?["imagePath"]?.Value<string>();
            if (!string.IsNullOrWhiteSpace(id) && !string.IsNullOrWhiteSpace(path))
            {
                result[id] = path;
            }
        }

        return result;
    }

    private static IEnumerable<JObject> GetShapes(JObject textOverlay)
    {
        // A missing or non-array textOverlays property counts as having no shapes, and array items
        // that aren't objects are skipped.
        if (textOverlay["textOverlays"] is not JArray shapes)
        {
            return [];
        }

        return shapes.OfType<JObject>();
    }

    private static bool IsImageShape(JObject shape)
    {
        return string.Equals(shape["data"]?["type"]?.Value<string>(), "Image", StringComparison.OrdinalIgnoreCase);
    }
}
