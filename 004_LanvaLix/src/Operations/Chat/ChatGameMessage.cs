/*
 * Links a chat channel, given by id and name, to a game.
 */
using Newtonsoft.Json;
using LanvaLix.Sport;

namespace LanvaLix.Operations.Chat
{
    public class ChatGameMessage : ApiEntity
    {
        public string ChannelId { get; set; }

        public string Name { get; set; }

        public GameRef Game { get; set; }
    }
}
