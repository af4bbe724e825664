using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Model;

namespace Pelberia.SourceManager.Model.Services
{
    /// <summary>
    /// Defines source manager service used to change the configuration.
    /// </summary>
    public interface ISourceManagerConfigurationService
    {
        /// <summary>
        /// Gets the configuration.
        /// </summary>
        VideoConfiguration Configuration { get; }
    }
}
