/*
 * Maps a user to a Slack id and an email address for game chat.
 */
using Newtonsoft.Json;
using LanvaLix.Security;

namespace LanvaLix.Operations.Chat
{
    public class GameChatUser : ApiEntity
    {
        public string SlackId { get; set; }

        public string Email { get; set; }

        public UserRef User { get; set; }
    }
}
