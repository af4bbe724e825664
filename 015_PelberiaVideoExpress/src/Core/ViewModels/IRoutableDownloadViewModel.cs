using ReactiveUI;

namespace Pelberia.VideoExpress.Core.ViewModels
{
    /// <summary>
    /// A routable screen of the download flow.
    /// </summary>
    public interface IRoutableDownloadViewModel : IRoutableViewModel
    {
    }
}
