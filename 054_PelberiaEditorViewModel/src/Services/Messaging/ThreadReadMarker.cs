/*
 * Records the message up to which a given thread has been read.
 */
namespace Pelberia.Editor.ViewModel.Services.Messaging;

public record ThreadReadMarker(ThreadKey Key, string MessageId);
