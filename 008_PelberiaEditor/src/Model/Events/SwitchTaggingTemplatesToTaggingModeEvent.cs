/*
 * Pub-sub event with a plain EventArgs payload for switching tagging templates to tagging mode.
 */
using Pelberia.Editor.Infrastructure.Events;
using LanvaLix.Tagging;
using System;

namespace Pelberia.Editor.Model.Events;
public class SwitchTaggingTemplatesToTaggingModeEvent : PubSubEvent<EventArgs>
{
}
