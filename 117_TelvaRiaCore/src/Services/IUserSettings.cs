using TelvaRia.Core.ViewModels.Tags;

namespace TelvaRia.Core.Services
{
    /// <summary>
    /// Represents a service that provides quick access to user settings
    /// </summary>
    public interface IUserSettings
    {
        /// <summary>
        /// How tags need to be grouped in tag views
        /// </summary>
        TagGroupViewType TagGroupViewType { get; set; }
    }
}
