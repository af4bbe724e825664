/*
 * Shared baseball and softball clip fields, each kept as a string entry in the clip's event data
 * under a fixed key. Reads go through the base class's typed conversion, and writes store the
 * value's text.
 */
using System;
using LanvaLix.Sport;

namespace Pelberia.Client.Communication.Model
{
    public abstract class BaseballCustomerClipBase : SportCustomerClip
    {
        /// <summary>
        /// Assigning null to any of these properties leaves the earlier stored value in place,
        /// because the base setter returns early on null.
        /// </summary>
        public string Pitcher { get=>GetEventData<string>("pitcher");  set => SetEventData("pitcher", value); }
        public string Hitter { get => GetEventData<string>("hitter"); set => SetEventData("hitter", value); }
        public string Inning { get => GetEventData<string>("inning"); set => SetEventData("inning", value); }
        public string PitchType { get => GetEventData<string>("pitchType"); set => SetEventData("pitchType", value); }
        public string PitchResult { get => GetEventData<string>("pitchResult"); set => SetEventData("pitchResult", value); }
        public string Score { get => GetEventData<string>("score"); set => SetEventData("score", value); }
        public string RunnersOnBase { get => GetEventData<string>("runnersOnBase"); set => SetEventData("runnersOnBase", value); }
        public string BipType { get => GetEventData<string>("bipType"); set => SetEventData("bipType", value); }
        public string BipResult { get => GetEventData<string>("bipResult"); set => SetEventData("bipResult", value); }
        public string NonBiPResult { get => GetEventData<string>("nonBiPResult"); set => SetEventData("nonBiPResult", value); }
        /// <summary>
        /// Nullable reads convert the stored text to the underlying type, so "2" reads back as 2; a
        /// missing key reads as null.
        /// </summary>
        public uint? Outs { get => GetEventData<uint?>("outs"); set => SetEventData("outs", value); }
        public string Count { get => GetEventData<string>("count"); set => SetEventData("count", value); }
        /// <summary>
        /// Stored with double.ToString and parsed back with Convert.ChangeType, both under the
        /// current culture.
        /// </summary>
        public double? Velocity { get => GetEventData<double?>("velocity"); set => SetEventData("velocity", value); }
        public string VelocityType { get => GetEventData<string>("veloType"); set => SetEventData("veloType", value); }
        /// <summary>
        /// Round-trips through DateTime.ToString text, so sub-second precision is not kept.
        /// </summary>
        public DateTime? Date { get => GetEventData<DateTime?>("date"); set => SetEventData("date", value); }

        public BaseballCustomerClipBase(string editId = null, GameRef game = null, string assetId = null) : base(editId, game, assetId)
        {
        }
    }
}
