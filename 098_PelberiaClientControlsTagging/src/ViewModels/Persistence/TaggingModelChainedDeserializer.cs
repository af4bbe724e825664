/*
 * Turns a saved tagging canvas stream into a TaggingCanvasModel through a chain of version
 * readers, each naming its predecessor. Deserialize parses directly when the version matches;
 * otherwise it asks the predecessor and passes the result through its own UpgradeModel, so a
 * version "1" file read from V5 is parsed by V1 and then upgraded by V2, V3, V4 and V5 in turn. V1
 * walks the old VizCanvas layout with an XmlReader, V2 reads VizCanvas2 against the tag hierarchy,
 * and V3 to V5 reuse V2's parse. Readers rewind the stream to position 0, so it must be seekable.
 */
using System.IO;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Serilog;
using SkiaSharp;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;
using Pelberia.Client.Controls.Tagging.ViewModels.Persistence.V1;
using Pelberia.Client.Controls.Tagging.ViewModels.Persistence.V2;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes;
using Pelberia.Client.Skia.Shapes.Abstraction.Link;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.Shapes.ViewModels;
using ButtonShape = Pelberia.Client.Skia.Shapes.ButtonShape;

namespace Pelberia.Client.Controls.Tagging.ViewModels.Persistence;

public abstract class TaggingModelChainedDeserializerBase
{
    /// <summary>
    /// Null ends the chain; the subclasses here build a new predecessor instance from their own
    /// dependencies on each access.
    /// </summary>
    protected abstract TaggingModelChainedDeserializerBase? PreviousVersion { get; }
    
    public abstract string Version { get; }
    
    /// <summary>
    /// Receives the predecessor's result and returns it in this version's form; it runs only when
    /// this reader did not parse the stream itself.
    /// </summary>
    protected abstract Task<TaggingCanvasModel?> UpgradeModel(TaggingCanvasModel? previousVersionModel);

    /// <summary>
    /// Exact string match by default; V1 widens it to also accept a null or empty version.
    /// </summary>
    protected virtual bool CanHandleVersion(string version)
    {
        return version == Version;
    }
    
    internal abstract Task<TaggingCanvasModel?> DeserializeInternal(Stream stream);

    /// <summary>
    /// Each level either parses or delegates one step back, then upgrades on the way out. A version
    /// no reader accepts falls through to V1, which has no predecessor, so NotImplementedException
    /// is thrown naming the version. Example: version "3" read from V5 is parsed by V3 and upgraded
    /// by V4 and then V5.
    /// </summary>
    public async Task<TaggingCanvasModel?> Deserialize(Stream stream, string version)
    {
        if (CanHandleVersion(version))
        {
            return await DeserializeInternal(stream);
        }
        
        if (PreviousVersion != null)
        {
            var previousVersion = await PreviousVersion.Deserialize(stream, version);
            return await UpgradeModel(previousVersion);
        }

        throw new NotImplementedException("No deserializer found for version \"" + version + "\"");
    }
}

public class TaggingModelChainedDeserializerV1 : TaggingModelChainedDeserializerBase
{
    private readonly ITaggingShapeFactory _shapeFactory;
    
    public TaggingModelChainedDeserializerV1(ITaggingShapeFactory shapeFactory)
    {
        _shapeFactory = shapeFactory;
    }
    
    protected override TaggingModelChainedDeserializerBase? PreviousVersion => null;
    
    public override string Version => "1";
    
    /// <summary>
    /// A file whose version is missing arrives here as null or empty and is treated as version 1.
    /// </summary>
    protected override bool CanHandleVersion(string version)
    {
        return string.IsNullOrEmpty(version) || version == Version;
    }

    protected override Task<TaggingCanvasModel?> UpgradeModel(TaggingCanvasModel? previousVersionModel)
    {
        return Task.FromResult<TaggingCanvasModel?>(null);
    }

    /// <summary>
    /// Reads the stream twice: once through XmlSerializer for the canvas id, name and container
    /// back colour, then with a forward-only XmlReader to reach the shape elements. Without
    /// Container the result is the shared TaggingCanvasModel.None; with Container but no Elements,
    /// an empty shape list. V1 canvases always get IsDisplayHotkeyEnabled false.
    /// </summary>
    internal override Task<TaggingCanvasModel?> DeserializeInternal(Stream stream)
    {
        stream.Position = 0;
        var serializer = new XmlSerializer(typeof(VizCanvas));
        var deserializedCanvas = (VizCanvas)serializer.Deserialize(stream);

        // The rewind is needed because the serializer above has moved the stream position.
        stream.Position = 0;
        var reader = XmlReader.Create(stream);

        if (MoveToElement(reader, "Container") == false)
        {
            return Task.FromResult<TaggingCanvasModel?>(TaggingCanvasModel.None);
        }

        // MoveToElement continues from the Container element, so Elements is only found after it
        // in document order.
        if (MoveToElement(reader, "Elements") == false)
        {
            return Task.FromResult<TaggingCanvasModel?>(new TaggingCanvasModel(
                deserializedCanvas.Id,
                deserializedCanvas.Name,
                SKConvert.CreateColorFromXmlStringV1(deserializedCanvas.Container.BackColor),
                false,
                new List<IShape>()));
        }

        // CreateShapes is lazy; wrapping it in a List runs it to completion while the reader is
        // still positioned inside Elements.
        return Task.FromResult<TaggingCanvasModel?>(new TaggingCanvasModel(
            deserializedCanvas.Id,
            deserializedCanvas.Name,
            SKConvert.CreateColorFromXmlStringV1(deserializedCanvas.Container.BackColor),
            false,
            new List<IShape>(CreateShapes(reader, null))));
    }

    /// <summary>
    /// Yields one shape per VizElement reached by the reader, depth first: a container yields its
    /// own Container shape, then every shape inside its Elements, before moving on to the next
    /// sibling. container is the enclosing VizContainer, or null at top level; its X and Y go to
    /// each SKConvert call for shapes directly inside it.
    /// </summary>
    public IEnumerable<IShape> CreateShapes(XmlReader reader, VizContainer? container)
    {
        foreach (var shape in GetXmlItems(reader, "VizElement"))
        {
            // XmlSerializer needs a reader of its own, so the element taken by GetXmlItems is
            // turned back into text and parsed as a VizElement.
            var stringReader = new StringReader(shape.ToString());
            var deserializer = new XmlSerializer(typeof(VizElement));
            var deserializedShape = (VizElement)deserializer.Deserialize(stringReader);
            // Ids that are missing or not valid GUIDs get a fresh GUID, so such shapes receive a
            // different id on every load.
            var newId = Guid.TryParse(deserializedShape.Id, out var parsedId) ? parsedId : Guid.NewGuid();

            if (deserializedShape is VizContainer vizContainer)
            {
                var (containerConfig, containerBounds) = SKConvert.CreateBorderedTextShapeConfigurationViewModel(vizContainer, container?.X, container?.Y);
                yield return _shapeFactory.Create(ShapeType.Container, newId, containerConfig, containerBounds);

                // A second reader over the same element text is needed to walk into the
                // container's children, because the serializer has consumed the first one.
                stringReader = new StringReader(shape.ToString());
                // ReSharper disable once AssignNullToNotNullAttribute
                var elementsReader = XmlReader.Create(stringReader);

                // A container without Elements yields only its own shape.
                if (MoveToElement(elementsReader, "Elements") == false)
                {
                    continue;
                }

                // The recursion passes this container, so its children receive its X and Y, while
                // a nested container's own shape receives the outer container's coordinates.
                foreach (var subItem in CreateShapes(elementsReader, vizContainer))
                {
                    yield return subItem;
                }

                continue;
            }

            // Arms are tested in order; an element that is neither a VizLabelButton nor a
            // VizEditButton stops the whole load with NotImplementedException naming its type.
            IResizableShape? newSkiaShape = deserializedShape switch
            {
                VizLabelButton vizLabel => CreateVizLabel(vizLabel),
                VizEditButton vizButton => CreateVizButton(vizButton),
                _ => throw new NotImplementedException(deserializedShape.GetType().ToString()),
            };

            yield return newSkiaShape;

            // Lets hope we don't need to have native support for V1 custom config theme shapes
            // We cannot simply convert the UID at conversion time since we need to have parent tag definitions, which
            // might not be created at the time of this conversion since they might be after the shape in the file.
            // Legacy carry-over
            IResizableShape? CreateVizLabel(VizLabelButton vizLabel)
            {
                // Labels become ActionableShape shapes using the captured newId and the enclosing
                // container's position.
                var (vm, bounds) = SKConvert.CreateExtendedShapeConfigurationViewModel(vizLabel, container?.X, container?.Y);
                return _shapeFactory.Create(ShapeType.ActionableShape, newId, vm, bounds);
            }

            // Legacy carry-over
            IResizableShape? CreateVizButton(VizEditButton vizButton)
            {
                // Edit buttons become ManualClipActionableShape shapes in the same way.
                var (vm, bounds) = SKConvert.CreateManualClipShapeConfigurationViewModel(vizButton, container?.X, container?.Y);
                return _shapeFactory.Create(ShapeType.ManualClipActionableShape, newId, vm, bounds);
            }
        }
    }

    /// <summary>
    /// Reads forward from the current position through the rest of the document at any depth,
    /// stopping on the first start tag with this local name. On failure the reader has reached the
    /// end, so later searches on it also fail.
    /// </summary>
    private static bool MoveToElement(XmlReader reader, string name)
    {
        while (reader.Read())
        {
            if (reader.NodeType == XmlNodeType.Element && reader.LocalName.Equals(name))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Streams the elements with the given name at the level of the first match. ReadFrom consumes
    /// a whole element and leaves the reader on the next node: if that is already the next element,
    /// ReadToNextSibling must not run or it would skip it; otherwise, as with whitespace between
    /// two VizElement tags, ReadToNextSibling moves to the next one or returns false at the end of
    /// the parent.
    /// </summary>
    private static IEnumerable<XElement> GetXmlItems(XmlReader reader, string name)
    {
        var check = MoveToElement(reader, name);
        while (check)
        {
            yield return (XElement)XElement.ReadFrom(reader);
            check = (reader.NodeType == XmlNodeType.Element && reader.LocalName.Equals(name)) || reader.ReadToNextSibling(name);
        }
    }
}

public class TaggingModelChainedDeserializerV2 : TaggingModelChainedDeserializerBase
{
    private readonly ITaggingShapeFactory _shapeFactory;
    private readonly ITagHierarchyRepository _tagRepository;
    private readonly ITaggingTemplateModelMigrator _taggingTemplateModelMigrator;

    public TaggingModelChainedDeserializerV2(ITaggingShapeFactory shapeFactory, ITagHierarchyRepository tagRepository, ITaggingTemplateModelMigrator taggingTemplateModelMigrator)
    {
        _shapeFactory = shapeFactory;
        _tagRepository = tagRepository;
        _taggingTemplateModelMigrator = taggingTemplateModelMigrator;
    }

    /// <summary>
    /// V1 needs only the shape factory.
    /// </summary>
    protected override TaggingModelChainedDeserializerBase? PreviousVersion => new TaggingModelChainedDeserializerV1(_shapeFactory);

    public override string Version => "2";
    
    /// <summary>
    /// V1 output is passed on unchanged, as its shapes are already built by the same factory.
    /// </summary>
    protected override Task<TaggingCanvasModel?> UpgradeModel(TaggingCanvasModel? previousVersionModel)
    {
        return Task.FromResult<TaggingCanvasModel?>(previousVersionModel);
    }

    /// <summary>
    /// Parses the VizCanvas2 layout used by versions 2 to 5. The migrator is given the raw canvas
    /// before any conversion, and the stored tag definitions are loaded and turned into the
    /// hierarchy that shape conversion resolves tags against.
    /// </summary>
    internal override async Task<TaggingCanvasModel?> DeserializeInternal(Stream stream)
    {
        stream.Position = 0;
        var serializer = new XmlSerializer(typeof(VizCanvas2));
        var deserializedCanvas = (VizCanvas2)serializer.Deserialize(stream);
        _taggingTemplateModelMigrator.TryMigrate(deserializedCanvas);
        
        var loadedTags = _tagRepository.Get();
        var tagHierarchy = TagHierarchyViewModel.CreateFromModels(loadedTags);

        // migrate old to new canvas elements, link elements know which elements they are linking
        var shapes = deserializedCanvas.Shapes
            .Select(shape =>
            {
                var (newShapeConfig, container) = SKConvert.CreateShapeConfigurationViewModel(shape, tagHierarchy);
                // Shapes SKConvert cannot convert are returned as null here and removed by the
                // Where below.
                if (newShapeConfig == null)
                {
                    return null;
                }
                var newId = Guid.TryParse(shape.Id, out var parsedId) ? parsedId : Guid.NewGuid();
                return _shapeFactory.Create(shape.ShapeType, newId, newShapeConfig, container);
            })
            .Where(x => x != null).ToList();
        
        // Links are handled in a second pass over the raw shapes so that their configuration can
        // be resolved against the shapes already created. Links with no configuration are skipped,
        // and the rest are appended after the other shapes, built without a container argument.
        shapes.AddRange(deserializedCanvas.Shapes.OfType<LinkShape>().Select(k => (k, SKConvert.CreateLinkShapeConfigurationViewModel(k, shapes.OfType<IShape>()))).Where(k => k.Item2 != null)
            .Select(k =>
            {
                var newId = Guid.TryParse(k.Item1.Id, out var parsedId) ? parsedId : Guid.NewGuid();
                return _shapeFactory.Create(k.Item1.ShapeType, newId, k.Item2);
            }));
        // The hotkey flag comes straight from the file; the background colour string is converted
        // with SKColors.Black passed alongside it.
        return new TaggingCanvasModel(deserializedCanvas.Id, deserializedCanvas.Name, SKConvert.CreateColorFromXmlString(deserializedCanvas.BkgColor, SKColors.Black), deserializedCanvas.IsDisplayHotkeyEnabled, shapes);
    }
}

public class TaggingModelChainedDeserializerV3 : TaggingModelChainedDeserializerBase
{
    private readonly ITaggingShapeFactory _shapeFactory;
    private readonly ITagHierarchyRepository _tagHierarchy;
    private readonly ITaggingTemplateModelMigrator _taggingTemplateModelMigrator;

    public TaggingModelChainedDeserializerV3(ITaggingShapeFactory shapeFactory, ITagHierarchyRepository tagHierarchy, ITaggingTemplateModelMigrator taggingTemplateModelMigrator)
    {
        _shapeFactory = shapeFactory;
        _tagHierarchy = tagHierarchy;
        _taggingTemplateModelMigrator = taggingTemplateModelMigrator;
    }

    protected override TaggingModelChainedDeserializerBase? PreviousVersion => new TaggingModelChainedDeserializerV2(_shapeFactory, _tagHierarchy, _taggingTemplateModelMigrator);
    
    public override string Version => "3";

    protected override Task<TaggingCanvasModel?> UpgradeModel(TaggingCanvasModel? previousVersionModel)
    {
        return Task.FromResult<TaggingCanvasModel?>(previousVersionModel);
    }

    /// <summary>
    /// Version 3 files share V2's layout, so parsing is handed to V2 and UpgradeModel above passes
    /// models through unchanged.
    /// </summary>
    internal override Task<TaggingCanvasModel?> DeserializeInternal(Stream stream)
    {
        return PreviousVersion!.DeserializeInternal(stream);
    }
}

public class TaggingModelChainedDeserializerV4 : TaggingModelChainedDeserializerBase
{
    private readonly ITaggingShapeFactory _shapeFactory;
    private readonly ITagHierarchyRepository _tagHierarchyRepository;
    private readonly ITaggingTemplateModelMigrator _taggingTemplateModelMigrator;
    public const string VersionString = "4";

    public TaggingModelChainedDeserializerV4(ITaggingShapeFactory shapeFactory, ITagHierarchyRepository tagHierarchyRepository, ITaggingTemplateModelMigrator taggingTemplateModelMigrator)
    {
        _shapeFactory = shapeFactory;
        _tagHierarchyRepository = tagHierarchyRepository;
        _taggingTemplateModelMigrator = taggingTemplateModelMigrator;
    }

    protected override TaggingModelChainedDeserializerBase? PreviousVersion => new TaggingModelChainedDeserializerV3(_shapeFactory, _tagHierarchyRepository, _taggingTemplateModelMigrator);
    
    public override string Version => VersionString;

    protected override Task<TaggingCanvasModel?> UpgradeModel(TaggingCanvasModel? previousVersionModel)
    {
        // This conversion should happen in upgrade V3 => V4, but since it requires the tag repository
        // which we cannot create in the LoadCanvasModel method, we must postpone it to the point where the tag repo is
        // available i.e. in the V4 version
        var otherCategory = TagHierarchyViewModel.CreateFromModels(_tagHierarchyRepository.Get()).First(category => category.Name == TaggingCanvasHierarchyUpdater.OtherKey);

        // Every ButtonShape except ActionableShape ones is retyped; the lazy filter is evaluated
        // once, by the foreach.
        var buttonShapes = previousVersionModel.Shapes.OfType<ButtonShape>().Where(x => x.ShapeType != ShapeType.ActionableShape);
        foreach (var shape in buttonShapes)
        {
            // LegacyChecks.IsAutoClip decides from lead and lag time whether the button becomes an
            // automatic or a manual clip button.
            shape.ShapeType = LegacyChecks.IsAutoClip(shape.Configuration.LeadTime, shape.Configuration.LagTime)
                ? ShapeType.AutomaticClipButtonShape
                : ShapeType.ManualClipButtonShape;

            //  Code to move eventual implicitly assigned opta type "Other" to the new EditableSubTag
            if (shape.Configuration is ActionableShapeConfigurationViewModel actionableConfiguration)
            {
                // Any existing tags are replaced by one new tag under the Other category, built
                // with two fresh GUID strings and carrying the shape's text, with trailing
                // whitespace removed, as its EditableSubTag.
                actionableConfiguration.Tags = new[]
                {
                    new TagDefinitionViewModel(new TagDefinition(Guid.NewGuid().ToString(), Guid.NewGuid().ToString(), null, TaggingCanvasHierarchyUpdater.OtherKey)
                    {
                        EditableSubTag = actionableConfiguration.Text?.TrimEnd(),
                    }, otherCategory)
                };
            }
        }

        // Shapes are changed in place and the same model instance is returned.
        return Task.FromResult<TaggingCanvasModel?>(previousVersionModel);
    }

    /// <summary>
    /// A version 4 file is parsed through V3 and then V2, so V4's own upgrade step does not run for
    /// it.
    /// </summary>
    internal override Task<TaggingCanvasModel?> DeserializeInternal(Stream stream)
    {
        return PreviousVersion!.DeserializeInternal(stream);
    }
}

public class TaggingModelChainedDeserializerV5 : TaggingModelChainedDeserializerBase
{
    private readonly ITaggingShapeFactory _shapeFactory;
    private readonly ITagHierarchyRepository _tagHierarchyRepository;
    private readonly ITaggingTemplateModelMigrator _taggingTemplateModelMigrator;
    public const string VersionString = "5";

    public TaggingModelChainedDeserializerV5(ITaggingShapeFactory shapeFactory, ITagHierarchyRepository tagHierarchyRepository, ITaggingTemplateModelMigrator taggingTemplateModelMigrator)
    {
        _shapeFactory = shapeFactory;
        _tagHierarchyRepository = tagHierarchyRepository;
        _taggingTemplateModelMigrator = taggingTemplateModelMigrator;
    }

    protected override TaggingModelChainedDeserializerBase? PreviousVersion => new TaggingModelChainedDeserializerV4(_shapeFactory, _tagHierarchyRepository, _taggingTemplateModelMigrator);
    
    public override string Version => VersionString;

    /// <summary>
    /// Models from versions before 4 arrive here already upgraded by V4, and this step leaves them
    /// unchanged.
    /// </summary>
    protected override Task<TaggingCanvasModel?> UpgradeModel(TaggingCanvasModel? previousVersionModel)
    {
        return Task.FromResult<TaggingCanvasModel?>(previousVersionModel);
    }

    /// <summary>
    /// Version 5 files are parsed by V2, reached through V4 and V3.
    /// </summary>
    internal override Task<TaggingCanvasModel?> DeserializeInternal(Stream stream)
    {
        return PreviousVersion!.DeserializeInternal(stream);
    }
}
