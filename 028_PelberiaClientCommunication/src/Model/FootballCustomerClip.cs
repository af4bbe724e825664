/*
 * Football clip whose play details live in the shared event data dictionary. Plain values are
 * stored as text and converted back on read. Team and player references, and the nullable numbers
 * and flags, are stored as JSON text with null members omitted.
 */
using Newtonsoft.Json;
using LanvaLix.Editor;
using LanvaLix.Sport;

namespace Pelberia.Client.Communication.Model
{
    public class FootballCustomerClip: SportCustomerClip
    {
        /// <summary>
        /// Stored as a JSON object string; reading parses it afresh each time, so changing the
        /// returned object does not change the stored data.
        /// </summary>
        public PlayerRef BallCarrier { get => GetEventDataModel<PlayerRef>("ballCarrier"); set => SetEventDataModel("ballCarrier", value); }
        public PlayerRef Kicker { get => GetEventDataModel<PlayerRef>("kicker"); set => SetEventDataModel("kicker", value); }
        public PlayerRef Returner { get => GetEventDataModel<PlayerRef>("returner"); set => SetEventDataModel("returner", value); }
        public string Score { get => GetEventData<string>("score"); set => SetEventData("score", value); }
        /// <summary>
        /// Non-nullable numbers read as 0 when the key is absent, so a missing value and an
        /// explicit 0 look the same.
        /// </summary>
        public int OffScore { get => GetEventData<int>("offScore"); set => SetEventData("offScore", value); }
        public int DefScore { get => GetEventData<int>("defScore"); set => SetEventData("defScore", value); }
        public int ScoreDifferential { get => GetEventData<int>("scoreDifferential"); set => SetEventData("scoreDifferential", value); }
        /// <summary>
        /// Values like Period and Clock are unsigned, so stored text must parse as a non-negative
        /// whole number, or the read throws.
        /// </summary>
        public uint Period { get => GetEventData<uint>("period"); set => SetEventData("period", value); }
        public uint Clock { get => GetEventData<uint>("clock"); set => SetEventData("clock", value); }
        public TeamRef OffTeam { get => GetEventDataModel<TeamRef>("offTeam"); set => SetEventDataModel("offTeam", value); }
        public TeamRef DefTeam { get => GetEventDataModel<TeamRef>("defTeam"); set => SetEventDataModel("defTeam", value); }
        public int DrivePlaysCount { get => GetEventData<int>("drivePlaysCount"); set => SetEventData("drivePlaysCount", value); }
        public string DriveStartReason { get => GetEventData<string>("driveStartReason"); set => SetEventData("driveStartReason", value); }
        public string DriveEndReason { get => GetEventData<string>("driveEndReason"); set => SetEventData("driveEndReason", value); }
        public int Down { get => GetEventData<int>("down"); set => SetEventData("down", value); }
        public int Distance { get => GetEventData<int>("distance"); set => SetEventData("distance", value); }
        public string PlayStartPosition { get => GetEventData<string>("playStartPosition"); set => SetEventData("playStartPosition", value); }
        public string PlayEndPosition { get => GetEventData<string>("playEndPosition"); set => SetEventData("playEndPosition", value); }
        /// <summary>
        /// Booleans are written as "True" or "False" and read back through Convert.ChangeType; a
        /// missing key reads as false.
        /// </summary>
        public bool RunPassOption { get => GetEventData<bool>("runPassOption"); set => SetEventData("runPassOption", value); }
        public string PassResult { get => GetEventData<string>("passResult"); set => SetEventData("passResult", value); }
        public bool Penalty { get => GetEventData<bool>("penalty"); set => SetEventData("penalty", value); }
        /// <summary>
        /// Nullable values go through JSON: 15 is stored as "15", and assigning null leaves any
        /// earlier value in place.
        /// </summary>
        public int? PenaltyYards { get => GetEventDataModel<int?>("penaltyYards"); set => SetEventDataModel("penaltyYards", value); }
        public int? ReturnYards { get => GetEventDataModel<int?>("returnYards"); set => SetEventDataModel("returnYards", value); }
        public int? KickYards { get => GetEventDataModel<int?>("kickYards"); set => SetEventDataModel("kickYards", value); }
        public int GainLossYards { get => GetEventData<int>("gainLossYards"); set => SetEventData("gainLossYards", value); }
        public int GainLossNetYards { get => GetEventData<int>("gainLossNetYards"); set => SetEventData("gainLossNetYards", value); }
        /// <summary>
        /// Stored as JSON "true" or "false"; a missing key reads as null rather than false.
        /// </summary>
        public bool? Tackle { get => GetEventDataModel<bool?>("tackle"); set => SetEventDataModel<bool?>("tackle", value); }
        public bool? TackleAssist { get => GetEventDataModel<bool?>("tackleAssist"); set => SetEventDataModel<bool?>("tackleAssist", value); }
        public bool? Sack { get => GetEventDataModel<bool?>("sack"); set => SetEventDataModel<bool?>("sack", value); }
        public double? OperationTime { get => GetEventDataModel<double?>("operationTime"); set => SetEventDataModel<double?>("operationTime", value); }
        public double? HangTime { get => GetEventDataModel<double?>("hangTime"); set => SetEventDataModel<double?>("hangTime", value); }

        public FootballCustomerClip(string editId = null, GameRef game = null, string assetId = null) : base(editId, game, assetId)
        {
        }
    }
}
