/*
 * Holds the user's tag group view type, which defaults to PelberiaTags on construction.
 */
using TelvaRia.Core.ViewModels.Tags;

namespace TelvaRia.Core.Services
{
    public class UserSettings : IUserSettings
    {
        public UserSettings()
        {
            TagGroupViewType = TagGroupViewType.PelberiaTags;
        }

        /// <inheritdoc />
        public TagGroupViewType TagGroupViewType { get; set; }
    }
}
