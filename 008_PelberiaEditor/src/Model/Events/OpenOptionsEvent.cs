/*
 * Event whose payload selects which options tab opens, by its index.
 */
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Client.Media;
using LanvaLix.Editor;

namespace Pelberia.Editor.Model.Events;

public class OpenOptionsEvent : PubSubEvent<OpenOptionsEventArgs>;
