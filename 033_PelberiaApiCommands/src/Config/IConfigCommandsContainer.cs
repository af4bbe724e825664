/*
 * Exposes application storage, tagging templates, time zones, countries and states through one
 * object.
 */
namespace Pelberia.Api.Commands.Config
{
	public interface IConfigCommandsContainer
	{
		IApplicationStorageCommands ApplicationStorage { get; }

		ITaggingTemplatesCommands TaggingTemplates { get; }

		ITimeZonesCommands TimeZones { get; }

		ICountriesCommands Countries { get; }

		IStatesCommands States { get; }
	}
}
