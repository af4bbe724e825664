/*
 * Pub-sub event requesting that assets be copied into a custom edit.
 */
using Pelberia.Editor.Infrastructure.Events;

namespace Pelberia.Editor.Model.Events;
public class CopyAssetsToCustomEditRequestEvent : PubSubEvent<CopyAssetsToCustomEditRequestEventArgs>
{
}
