/*
 * Holds the loaded canvas model and the public entry point that reads a canvas from XML.
 * TaggingModelDeserializer peeks at the file's version through the VizCanvas layout, then hands
 * the stream to a V5 reader, which walks back through its predecessors until one accepts that
 * version.
 */
using SkiaSharp;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;
using Pelberia.Client.Controls.Tagging.ViewModels.Persistence.V1;
using Pelberia.Client.Controls.Tagging.ViewModels.Persistence.V2;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Serilog;
using Pelberia.Client.Skia.Shapes.Abstraction.Link;
using Pelberia.Client.Skia.Shapes.ViewModels;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Skia.Shapes;
using Pelberia.Client.Skia.Primitives;

namespace Pelberia.Client.Controls.Tagging.ViewModels.Persistence
{
    public class TaggingCanvasModel : ITaggingCanvas, ITaggingElement
    {
        /// <summary>
        /// Shared placeholder returned for a V1 file with no Container; its id is a random GUID
        /// created once per process, so every such load returns this same instance.
        /// </summary>
        public static TaggingCanvasModel None = new TaggingCanvasModel(System.Guid.NewGuid().ToString(),
            string.Empty, new SKColor(0,0,0), false, new List<IShape>());

        public TaggingCanvasModel(string id, string title, SKColor backgroundColor, bool isDisplayHotkeyEnabled, IEnumerable<IShape> shapes)
        {
            Id = id;
            Title = title;
            BackgroundColor = backgroundColor;
            IsDisplayHotkeyEnabled = isDisplayHotkeyEnabled;
            Shapes = shapes;
        }

        public string Id { get; }
        public IEnumerable<IShape> Shapes { get; }
        public string Title { get; }
        public SKColor BackgroundColor { get; }

        public bool IsDisplayHotkeyEnabled { get; }

        /// <summary>
        /// Only shapes whose configuration implements IShapeTextConfiguration are passed to the
        /// font replacer; others are left untouched.
        /// </summary>
        public void ReplaceFontIfNeeded()
        {
            Shapes
                .Select(x => x.Configuration)
                .OfType<IShapeTextConfiguration>()
                .ForEach(
                    ShapeTextConfigurationFontReplacer.ReplaceFontIfNeeded);
        }

        /// <summary>
        /// Visits the canvas before its shapes, giving each the same container, in the order Shapes
        /// yields them.
        /// </summary>
        public void Accept(ITaggingElementVisitor visitor, VizCanvas2 container)
        {
            visitor.Visit(this, container);
            foreach (var shape in Shapes)
            {
                visitor.Visit(shape, container);
            }
        }
    }

    public class TaggingModelDeserializer : ITaggingModelDeserializer
    {
        public TaggingModelChainedDeserializerBase LatestDeserializer;

        public TaggingModelDeserializer(
            ITaggingShapeFactory shapeFactory,
            ITagHierarchyRepository tagHierarchyRepository,
            ITaggingTemplateModelMigrator taggingTemplateModelMigrator)
        {
            LatestDeserializer = new TaggingModelChainedDeserializerV5(shapeFactory, tagHierarchyRepository, taggingTemplateModelMigrator);
        }
        
        /// <summary>
        /// This first parse only reads the version; the same stream is then reused and each reader
        /// rewinds it, so it must be seekable.
        /// </summary>
        public Task<TaggingCanvasModel?> Deserialize(Stream stream)
        {
            var serializer = new XmlSerializer(typeof(VizCanvas));
            var deserializedCanvas = (VizCanvas)serializer.Deserialize(stream);
            return LatestDeserializer.Deserialize(stream, deserializedCanvas.Version);
        }

        public Task<TaggingCanvasModel?> Deserialize(string data)
        {
            // The string is encoded as UTF-8 into a MemoryStream, which gives the stream overload
            // the seekable stream it needs.
            using var memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(data));
            return Deserialize(memoryStream);
        }
    }
}
