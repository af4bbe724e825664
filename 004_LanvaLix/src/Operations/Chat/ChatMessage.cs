/*
 * One chat message: the user who sent it, the game it belongs to, and its text.
 */
using Newtonsoft.Json;
using LanvaLix.Security;

namespace LanvaLix.Operations.Chat
{
    public class ChatMessage : ApiEntity
    {
        public UserRef Sender { get; set; }

        public DocumentRef Game { get; set; }

        public string Content { get; set; }
    }
}
