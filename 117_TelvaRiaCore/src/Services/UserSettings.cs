using TelvaRia.Core.ViewModels.Tags;

namespace TelvaRia.Core.Services
{
    public class UserSettings : IUserSettings
    {
        public UserSettings()
        {
            // Tag groups start in SynergyTags view until the user changes the setting.
            TagGroupViewType = TagGroupViewType.SynergyTags;
        }

        /// <inheritdoc />
        public TagGroupViewType TagGroupViewType { get; set; }
    }
}
