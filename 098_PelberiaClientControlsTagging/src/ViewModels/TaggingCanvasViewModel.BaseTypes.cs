using Pelberia.Client.Controls.Operations;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Tagging.ViewModels.Persistence;

namespace Pelberia.Client.Controls.Tagging.ViewModels
{
    public partial class TaggingCanvasViewModel : CanvasViewModel, ITaggingElement, ITaggingCanvas, IScrollContext
    {
    }
}
