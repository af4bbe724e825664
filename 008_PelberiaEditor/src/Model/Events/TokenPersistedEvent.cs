/*
 * Pub-sub event announcing that a token was persisted.
 */
using Pelberia.Editor.Infrastructure.Events;

namespace Pelberia.Editor.Model.Events;

public class TokenPersistedEvent : PubSubEvent<TokenPersistedEventArgs>
{

}
