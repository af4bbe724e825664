/*
 * Pub/sub event type that carries the tagging-templates panel arguments and adds nothing to its
 * base.
 */
using Pelberia.Editor.Infrastructure.Events;

namespace Pelberia.Editor.Model.Events;

public class ApplicationSelectTaggingTemplatesEvent : PubSubEvent<ApplicationSelectTaggingTemplatesPanelEventArgs>
{
}
