/*
 * Hockey clip fields, stored in the clip's event data: the player and team references as JSON and
 * the other fields as text.
 */
using Newtonsoft.Json;
using LanvaLix.Editor;
using LanvaLix.Sport;

namespace Pelberia.Client.Communication.Model
{
    public class HockeyCustomerClip : SportCustomerClip
    {
        public PlayerRef Player { get => GetEventDataModel<PlayerRef>("player"); set => SetEventDataModel("player", value); }
        public string Result { get => GetEventData<string>("result"); set => SetEventData("result", value); }
        /// <summary>
        /// Read through the non-nullable uint conversion, so a missing period or clock reads as 0,
        /// not null.
        /// </summary>
        public uint? Period { get => GetEventData<uint>("period"); set => SetEventData("period", value); }
        public uint? Clock { get => GetEventData<uint>("clock"); set => SetEventData("clock", value); }
        public TeamRef Team { get => GetEventDataModel<TeamRef>("team"); set => SetEventDataModel("team", value); }

        public HockeyCustomerClip(string editId = null, GameRef game = null, string assetId = null) : base(editId, game, assetId)
        {
        }
    }
}
