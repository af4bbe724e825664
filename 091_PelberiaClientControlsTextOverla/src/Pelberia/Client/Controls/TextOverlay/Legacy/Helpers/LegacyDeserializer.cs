/*
 * Rebuilds the typed list of overlay elements from a legacy JSON array that mixes element kinds.
 * The whole string is parsed once for each concrete type, and each pass keeps only the entries
 * whose GraphicsElementType matches, so an entry's kind is decided by that field alone. The result
 * is grouped by kind in a fixed order: lines, texts, rectangles and ellipses, arrows, images, then
 * freehand strokes.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Pelberia.Client.Controls.TextOverlay.Legacy.GraphicLayer;

namespace Pelberia.Client.Controls.TextOverlay.Legacy.Helpers
{
    public static class LegacyDeserializer
    {
        public static List<GraphicsElement> ImportFromJsonString(string jsonString, List<ImageElementData> imageElementDatasList = null)
        {
            // Where is deferred, so filtering runs when the loops below enumerate; an entry whose
            // type is outside these kinds, such as TextOverlayInfo, lands in none of the lists.
            IEnumerable<LineElement> lines = JsonConvert.DeserializeObject<List<LineElement>>(jsonString).Where(x => x.GraphicsElementType == ShapeType.LineElement);
            IEnumerable<TextElement> texts = JsonConvert.DeserializeObject<List<TextElement>>(jsonString).Where(x => x.GraphicsElementType == ShapeType.TextElement);
            IEnumerable<ShapeElement> shapes = JsonConvert.DeserializeObject<List<ShapeElement>>(jsonString).Where(x => x.GraphicsElementType == ShapeType.Rectangle || x.GraphicsElementType == ShapeType.Ellipse);
            IEnumerable<ArrowElement> arrows = JsonConvert.DeserializeObject<List<ArrowElement>>(jsonString).Where(x => x.GraphicsElementType == ShapeType.ArrowElement);
            IEnumerable<ImageElement> images = JsonConvert.DeserializeObject<List<ImageElement>>(jsonString).Where(x => x.GraphicsElementType == ShapeType.ImageElement);
            IEnumerable<FreeHandElement> freeHands = JsonConvert.DeserializeObject<List<FreeHandElement>>(jsonString).Where(x => x.GraphicsElementType == ShapeType.FreeHandElement);

            TextOverlayInfo textOverlayInfo = JsonConvert.DeserializeObject<List<TextOverlayInfo>>(jsonString).FirstOrDefault(x => x.GraphicsElementType == ShapeType.TextOverlayInfo);
            List<GraphicsElement> importGraphicsElements = new List<GraphicsElement>();

            foreach (LineElement shape in lines)
            {
                importGraphicsElements.Add(shape);
            }
            foreach (TextElement shape in texts)
            {
                importGraphicsElements.Add(shape);
            }
            foreach (ShapeElement shape in shapes)
            {
                importGraphicsElements.Add(shape);
            }
            foreach (ArrowElement shape in arrows)
            {
                importGraphicsElements.Add(shape);
            }
            foreach (ImageElement shape in images)
            {
                // Finds a supplied image record with the same ImageDataId; a null list, a null
                // record or an element without ImageData gives no match.
                ImageElementData imageElementData = imageElementDatasList?.FirstOrDefault(x => x != null && shape.ImageData != null && x.ImageDataId == shape.ImageData.ImageDataId);
                // The element's data is replaced only when a match exists and its file name
                // differs, e.g. the same id with "a.png" in the JSON and "b.png" supplied takes
                // the supplied record.
                if (imageElementData != null && shape.ImageData != null && !imageElementData.ImageDataFileName.Equals(shape.ImageData.ImageDataFileName))
                {
                    shape.ImageData = imageElementData;
                }
                importGraphicsElements.Add(shape);
            }
            foreach (FreeHandElement shape in freeHands)
            {
                importGraphicsElements.Add(shape);
            }
            return importGraphicsElements;
        }
    }
}
