/*
 * Decides whether a button or checkbox label on the tagging canvas produces output, and exposes
 * the tag hierarchy, an initialization task and the factory typed as a tagging factory. Two
 * chained constructors supply defaults: the shorter passes null for the clipboard provider and
 * file system helper. The longer creates a hotkey validator and an uncapped history, passes null
 * for one argument, and forwards the rest to a wider constructor.
 */
using DynamicData;
using Newtonsoft.Json;
using ReactiveUI;
using Serilog;
using SkiaSharp;
using Splat;
using Pelberia.Client.Attributes;
using Pelberia.Client.Controls.Operations;
using Pelberia.Client.Controls.ShotChart.ViewModels;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Client.Controls.Tagging.ViewModels.Persistence;
using Pelberia.Client.Extensions;
using Pelberia.Client.History;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Shapes.Abstraction.Link;
using Pelberia.Client.Skia.Shapes.Interfaces;
using System.Collections.Immutable;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Pelberia.Client.Controls.Tagging.ViewModels
{
    public partial class TaggingCanvasViewModel : CanvasViewModel, ITaggingElement, ITaggingCanvas, IScrollContext
    {
        /// <summary>
        /// Determines if a non-sustained button or checkbox shape has an output.
        /// It has output if it is linked via LinkType.Meaning in either direction, or if it deactivates a reset button.
        /// </summary>
        private bool GetLabelHasOutput(IShape shape)
        {

            // Any shape that is not an actionable button or checkbox with an action configuration
            // counts as having output, so only those two types are really tested.
            if (shape is not IActionableShape actionable 
                || actionable.ShapeType != ShapeType.Button && actionable.ShapeType != ShapeType.Checkbox
                || shape.Configuration as IShapeActionConfiguration is not { } actionConfig)
                return true;

            if (actionConfig.IsSustained)
                return true;

            // Snapshot of the canvas shapes, used only by the reset-deactivation check below.
            var shapes = Shapes.ToList();


            // A non-linkable shape returns false here and so skips the reset-button check too.
            if (shape is not ILinkableShape linkableShape)
                return false;

            // The step function follows a Meaning link only from its source shape to its target
            // and yields null for any other link; IsValid is the test applied during the search.
            if (linkableShape.DepthFirstSearchAny(
                    (node, link) => link.LinkConfiguration().LinkType == LinkType.Meaning && node.Id == link.FromShape?.Id ? link.ToShape : null,
                    e => e.IsValid)
                )
                return true;

            // Same search in the opposite direction, stepping from a link's target back to its
            // source.
            if (linkableShape.DepthFirstSearchAny(
                    (node, link) => link.LinkConfiguration().LinkType == LinkType.Meaning && node.Id == link.ToShape?.Id ? link.FromShape : null,
                    e => e.IsValid)
                )
                return true;

            // check if shape deactivates a reset button
            if (shapes.GetDeactivationLinks(shape).Any(al => al.ToShape is ButtonShape button && button.ShapeType == ShapeType.Reset))
                return true;

            // Reached only by a non-sustained, linkable button or checkbox with no qualifying
            // Meaning chain and no reset deactivation.
            return false;
        }

        public TagHierarchyContainerViewModel TaggingHierarchy => _taggingHierarchy;

        public Task InitializationTask { get; set; }

        /// <summary>
        /// The cast throws InvalidCastException if the base factory is not an ITaggingShapeFactory.
        /// </summary>
        protected ITaggingShapeFactory ShapeFactory => (ITaggingShapeFactory)this._shapeFactory;


        /// <summary>
        /// Test constructor: the clipboard provider and file system helper are passed as null.
        /// </summary>
        [TestsDependencyConstructor]
        public TaggingCanvasViewModel(
            ITaggingShapeFactory shapeFactory,
            IPlatformDialogService dialogService,
            ITagHierarchyRepository tagHierarchyRepository,
            ITaggingClickOperationsProvider clickOperationsProvider,
            ISchedulerProvider schedulerProvider,
            ITaggingShapesClipboard taggingShapesClipboard,
            ITagPicker tagPicker)
            : this(shapeFactory, dialogService, tagHierarchyRepository, clickOperationsProvider, schedulerProvider, taggingShapesClipboard, tagPicker, null!, null!) { }

        /// <summary>
        /// Sets history MaxLevel to int.MaxValue, so undo levels have no practical cap;
        /// dialogService is passed after tagHierarchyRepository in the forwarded call.
        /// </summary>
        public TaggingCanvasViewModel(
            ITaggingShapeFactory shapeFactory,
            IPlatformDialogService dialogService,
            ITagHierarchyRepository tagHierarchyRepository,
            ITaggingClickOperationsProvider clickOperationsProvider,
            ISchedulerProvider schedulerProvider,
            ITaggingShapesClipboard taggingShapesClipboard,
            ITagPicker tagPicker,
            IClipboardProvider clipboardProvider,
            IFileSystemHelper fileSystemHelper)
            : this(shapeFactory, new InternalHotkeyValidator(), null!, new MultilevelHistory(null) { MaxLevel = int.MaxValue }, tagHierarchyRepository, dialogService, clickOperationsProvider, schedulerProvider, taggingShapesClipboard, tagPicker, clipboardProvider, fileSystemHelper)
        { }
    }
}
