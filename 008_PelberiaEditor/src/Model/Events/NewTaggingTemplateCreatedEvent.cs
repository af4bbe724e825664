/*
 * Pub-sub event announcing a newly created tagging template.
 */
using Pelberia.Editor.Infrastructure.Events;

namespace Pelberia.Editor.Model.Events;
public class NewTaggingTemplateCreatedEvent : PubSubEvent<NewTaggingTemplateCreatedEventArgs>
{
}
