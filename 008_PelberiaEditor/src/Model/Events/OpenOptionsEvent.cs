using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Client.Data.Commands;
using Pelberia.Client.Media;
using LanvaLix.Project;
using Pelberia.Editor.Model.Shared;
using LanvaLix.Editor;
using Pelberia.Editor.Model.Live;

namespace Pelberia.Editor.Model.Events;

public class OpenOptionsEvent : PubSubEvent<OpenOptionsEventArgs>;
