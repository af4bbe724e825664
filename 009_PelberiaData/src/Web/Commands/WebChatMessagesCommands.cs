/*
 * Sends chat message changes to the Editor service's ChatMessageCommands through the Synergy
 * client. Each method gets a token from ctsFactory seeded with CancellationToken.None and uses it
 * both to build the client and for the request. Creates copy the service's ids back onto the
 * messages, ServiceResponseChecker throws on failed responses, and the collection methods return
 * early on null or empty input without sending anything.
 */
using Pelberia.Client;
using Pelberia.Client.Data;
using Pelberia.Data.Commands;
using LanvaLix.Editor;

namespace Pelberia.Data.Web.Commands;

/// <summary>
///     Handles chat message commands via web using Synergy client.
/// </summary>
public class WebChatMessagesCommands(
    Func<CancellationToken, ISynergyClient> clientFactory,
    Func<CancellationToken, CancellationToken> ctsFactory
) : IDataChatMessagesCommands
{
    /// <summary>
    ///     Creates a chat message.
    /// </summary>
    public async Task Create(ChatMessage chatMessage)
    {
        // No caller token is accepted, so cancellation depends only on the token ctsFactory
        // returns.
        var cancellation = ctsFactory(CancellationToken.None);
        var response = await clientFactory(cancellation)
            .Editor
            .ChatMessageCommands
            .Create(chatMessage, cancellation);
        // The check runs before Result is read, so on a failed response the message keeps its
        // current Id.
        ServiceResponseChecker.ThrowIfFailedWhile(response, "creating chat message");
        chatMessage.Id = response.Result!;
    }

    /// <summary>
    ///     Creates multiple chat messages.
    /// </summary>
    public async Task Create(IEnumerable<ChatMessage> chatMessages)
    {
        // A null or empty sequence is a no-op rather than an error.
        if (chatMessages == null || !chatMessages.Any())
        {
            return;
        }

        // Materialised once so the same objects are sent and then indexed when the ids come back.
        var newChatMessages = chatMessages.ToList();

        var cancellation = ctsFactory(CancellationToken.None);
        var response = await clientFactory(cancellation)
            .Editor
            .ChatMessageCommands
            .Create(newChatMessages, cancellation);
        ServiceResponseChecker.ThrowIfFailedWhile(response, "creating chat messages");

        var serverResactivityIds = response.Result.ToList();
        // Ids are matched to messages by position: with 3 messages and 3 returned ids, message 0
        // gets id 0, message 1 gets id 1 and so on; if the service returns fewer ids than
        // messages, no message gets an id and nothing is thrown.
        if (newChatMessages.Count <= serverResactivityIds.Count &&
            newChatMessages.Count <= serverResactivityIds.Count)
        {
            for (var i = 0; i < newChatMessages.Count; i++)
            {
                newChatMessages[i].Id = serverResactivityIds[i];
            }
        }
    }

    /// <summary>
    ///     Updates a chat message.
    /// </summary>
    public async Task Update(ChatMessage? chatMessage)
    {
        if (chatMessage == null)
        {
            return;
        }

        var cancellation = ctsFactory(CancellationToken.None);
        var response = await clientFactory(cancellation)
            .Editor
            .ChatMessageCommands
            .Update(chatMessage, cancellation);
        ServiceResponseChecker.ThrowIfFailedWhile(response, "updating chat messages");
    }

    /// <summary>
    ///     Updates multiple chat messages.
    /// </summary>
    public async Task Update(IEnumerable<ChatMessage?>? chatMessages)
    {
        if (chatMessages == null || !chatMessages.Any())
        {
            return;
        }

        var cancellation = ctsFactory(CancellationToken.None);
        var response = await clientFactory(cancellation)
            .Editor
            .ChatMessageCommands
            .Update(chatMessages!, cancellation);
        ServiceResponseChecker.ThrowIfFailedWhile(response, "updating chat messages");
    }

    /// <summary>
    ///     Deletes chat messages by their identifiers.
    /// </summary>
    public async Task Delete(IEnumerable<string>? chatMessageIds)
    {
        if (chatMessageIds == null || !chatMessageIds.Any())
        {
            return;
        }

        var cancellation = ctsFactory(CancellationToken.None);
        // The delete result is not checked here, unlike the create and update paths.
        await clientFactory(cancellation)
            .Editor
            .ChatMessageCommands
            .Delete(chatMessageIds.ToList(), cancellation);
    }

    /// <summary>
    ///     Deletes a chat message by its identifier.
    /// </summary>
    public async Task Delete(string? chatMessageId)
    {
        // Null, empty or whitespace-only ids are skipped without a request.
        if (string.IsNullOrWhiteSpace(chatMessageId))
        {
            return;
        }

        var cancellation = ctsFactory(CancellationToken.None);
        await clientFactory(cancellation).Editor.ChatMessageCommands.Delete(chatMessageId, cancellation);
    }

    public async Task MarkAsRead(IEnumerable<ChatMessage> chatMessages)
    {
        var cancellation = ctsFactory(CancellationToken.None);
        // Messages with IsReadByCurrentUser true form readMessages and the rest unReadMessages, so
        // one request carries both the read and the unread id lists.
        var (readMessages, unReadMessages) = chatMessages.Partition(m => m.IsReadByCurrentUser);

        var request = new MarkAsReadRequest()
        {
            ReadChatMessageIds = readMessages.Select(x => x.Id).ToArray()!,
            UnreadChatMessageIds = unReadMessages.Select(x => x.Id).ToArray()!
        };

        var response = await clientFactory(cancellation)
            .Editor
            .ChatMessageCommands
            .MarkAsRead(request, cancellation);
        ServiceResponseChecker.ThrowIfFailedWhile(response, "updating chat messages");
    }
}
