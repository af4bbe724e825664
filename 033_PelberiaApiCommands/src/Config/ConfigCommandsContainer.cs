/*
 * Bundles the configuration command objects, covering application storage, tagging templates and
 * location lists, into one IConfigCommandsContainer. The constructor fills every property once,
 * and the properties are read-only after that.
 */
namespace Pelberia.Api.Commands.Config
{
    /// <summary>
    /// <include file='../Commands.Common/client-docs.xml' path='docs/container[@name="ConfigCommandsContainer"]/*'/>
    /// </summary>
    public class ConfigCommandsContainer : IConfigCommandsContainer
    {
        /// <inheritdoc/>
        public IApplicationStorageCommands ApplicationStorage { get; }

        /// <inheritdoc/>
        public ITaggingTemplatesCommands TaggingTemplates { get; }

        /// <inheritdoc/>
        public ITimeZonesCommands TimeZones { get; }

        /// <inheritdoc/>
        public ICountriesCommands Countries { get; }

        /// <inheritdoc/>
        public IStatesCommands States { get; }

        /// <summary>
        /// Some parameter names differ from the properties they fill, for example
        /// taggingTemplateCommands fills TaggingTemplates and countryCommands fills Countries. The
        /// values are stored unchanged and are not checked.
        /// </summary>
        public ConfigCommandsContainer(
            IApplicationStorageCommands applicationStorageCommands,
            ITaggingTemplatesCommands taggingTemplateCommands,
            ITimeZonesCommands timeZonesCommands,
            ICountriesCommands countryCommands,
            IStatesCommands statesCommands)
        {
            ApplicationStorage = applicationStorageCommands;
            TaggingTemplates = taggingTemplateCommands;
            TimeZones = timeZonesCommands;
            Countries = countryCommands;
            States = statesCommands;
        }

    }
}
