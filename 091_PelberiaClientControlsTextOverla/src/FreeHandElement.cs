/*
 * A freehand stroke, stored as the ordered polyline points it passes through.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Pelberia.Client.Controls.TextOverlay.Legacy.GraphicLayer
{
    public class FreeHandElement : GraphicsElement
    {
        [JsonProperty]
        public List<Point> PolylineShapePoints { get; set; }
    }
}
