/*
 * Wraps the event-tag command object in an ITaggingCommandsContainer, assigned once by the
 * constructor and read-only afterwards.
 */
using Pelberia.Api.Commands.Tagging;

namespace Pelberia.Api.Commands.Tagging
{
    /// <summary>
    /// <include file='../Commands.Common/client-docs.xml' path='docs/container[@name="TaggingCommandsContainer"]/*'/>
    /// </summary>
    public class TaggingCommandsContainer : ITaggingCommandsContainer
    {
        /// <inheritdoc/>
        public IEventTagsCommands EventTags { get; }

        public TaggingCommandsContainer(IEventTagsCommands eventTags)
        {
            EventTags = eventTags;
        }
    }
}
