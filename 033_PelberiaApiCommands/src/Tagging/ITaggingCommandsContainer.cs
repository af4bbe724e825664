/*
 * Groups the tag commands behind one read-only EventTags property.
 */
namespace Pelberia.Api.Commands.Tagging
{
    public interface ITaggingCommandsContainer
    {
        IEventTagsCommands EventTags { get; }

    }
}
