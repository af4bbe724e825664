/*
 * Writes a tagging canvas to XML. Serialize builds a VizCanvas2 root with the given id and title,
 * hands this visitor to root.Accept, and then runs XmlSerializer over the filled canvas. Each
 * shape overload turns one kind of element into a persisted record through
 * SKConvert.CreateShapeInfo and appends it to the canvas Shapes list. The canvas overload copies
 * the background colour and hotkey display flag onto the root. The IShape overload picks the
 * specific overload by runtime type.
 */
using System.IO;
using System.Xml.Serialization;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Tagging.ViewModels.Persistence.V2;
using Pelberia.Client.Skia.Shapes;
using Pelberia.Client.Skia.Shapes.Abstraction.Link;
using Pelberia.Client.Skia.Shapes.Interfaces;
using ButtonShape = Pelberia.Client.Skia.Shapes.ButtonShape;
using ShellShape = Pelberia.Client.Skia.Shapes.ShellShape;

namespace Pelberia.Client.Controls.Tagging.ViewModels.Persistence
{
    public class TaggingModelSerializer : ITaggingModelSerializer, ITaggingElementVisitor
    {
        public void Serialize(Stream stream, ITaggingElement root, string rootId, string title)
        {
            var viz = new VizCanvas2
            {
                Id = rootId,
                Name = title,
                Version = "5",
                Shapes = []
            };
            // The visits fill viz in place, so the Shapes list must already exist; the empty
            // collection set above provides it.
            root.Accept(this, viz);
            var serializer = new XmlSerializer(typeof(VizCanvas2));
            // Runs only after Accept returns, so an exception during visiting leaves the stream
            // unwritten.
            serializer.Serialize(stream, viz);
        }

        public void Visit(IShape shape, VizCanvas2 container)
        {
            switch (shape)
            {
                // ButtonShape and ShellShape here are the Skia classes through the using aliases,
                // not the V2 persistence classes of the same names. The first matching case wins,
                // so a shape of a listed class never reaches the ILinkShape case.
                case ButtonShape button:
                    Visit(button, container);
                    break;
                case ShellShape shell:
                    Visit(shell, container);
                    break;
                case ShotChartShape shotChart:
                    Visit(shotChart, container);
                    break;
                case ImageShape image:
                    Visit(image, container);
                    break;
                case ILinkShape linkShape:
                    Visit(linkShape, container);
                    break;
                default:
                    // Any other shape type aborts the whole serialization.
                    throw new NotImplementedException(shape.GetType().ToString());
            }
        }

        public void Visit(ILinkShape linkShape, VizCanvas2 container)
        {
            // A link is written only when its configuration is a LinkShapeConfigurationViewModel
            // with both ends set; any other link is skipped without error.
            if (linkShape.Configuration is not LinkShapeConfigurationViewModel { FromShape: not null, ToShape: not null } configuration)
            {
                return;
            }
            var shapeBaseInfo = SKConvert.CreateShapeInfo(configuration, linkShape);
            container.Shapes.Add(shapeBaseInfo);
        }

        public void Visit(ButtonShape shape, VizCanvas2 container)
        {
            var shapeBaseInfo = SKConvert.CreateShapeInfo(shape.Configuration as ExtendedShapeConfigurationViewModel, shape, shape.ShapeType); 
            container.Shapes.Add(shapeBaseInfo);
        }

        public void Visit(ShellShape shape, VizCanvas2 container)
        {
            var shapeBaseInfo = SKConvert.CreateShapeInfo(shape.Configuration as ExtendedShapeConfigurationViewModel, shape, shape.ShapeType);
            container.Shapes.Add(shapeBaseInfo);
        }

        public void Visit(ShotChartShape shape, VizCanvas2 container)
        {
            var shapeBaseInfo = SKConvert.CreateShapeInfo(shape.Configuration as ShotChartShapeConfigurationViewModel, shape);
            container.Shapes.Add(shapeBaseInfo);
        }

        public void Visit(ImageShape shape, VizCanvas2 container)
        {
            var shapeBaseInfo = SKConvert.CreateShapeInfo(shape.Configuration as ImageShapeConfigurationViewModel, shape);
            container.Shapes.Add(shapeBaseInfo);
        }

        public void Visit(ITaggingCanvas taggingCanvas, VizCanvas2 container)
        {
            // Sets root-level values only and adds nothing to Shapes.
            container.BkgColor = taggingCanvas.BackgroundColor.ToXmlString();
            container.IsDisplayHotkeyEnabled = taggingCanvas.IsDisplayHotkeyEnabled;
        }
    }
}
