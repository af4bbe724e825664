/*
 * A chat channel with its creation time, channel id, name and members, where each member is kept
 * as a string.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LanvaLix.Operations.Chat
{
    public class GameChat : ApiEntity
    {
        public DateTime Created { get; set; }

        public string ChannelId { get; set; }

        public string Name { get; set; }

        public List<string> Users { get; set; }
    }
}
