/*
 * Describes a JSON payload that Newtonsoft.Json maps onto nested types. A status and count wrap
 * one game record. That record holds the two teams and a list of video files, and each video file
 * has its owner. Every property sets its JSON name explicitly, so a wire name can differ from the
 * C# name, as when the teams' and owners' "text" key is read into Name.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LanvaLix.Operations;

public class AwreAssetsReadySignal
{
    [JsonProperty("status")]
    public string Status { get; set; }

    [JsonProperty("count")]
    public int Count { get; set; }

    /// <summary>
    /// Data holds a single game object rather than a list, and nothing here links Count to it.
    /// </summary>
    [JsonProperty("data")]
    public AwreGameData Data { get; set; }
}

public class AwreGameData
{
    [JsonProperty("game_id")]
    public string GameId { get; set; }

    /// <summary>
    /// The three date fields are non-nullable DateTime, so a key absent from the JSON leaves
    /// DateTime.MinValue.
    /// </summary>
    [JsonProperty("data_last_modified")]
    public DateTime DataLastModified { get; set; }

    [JsonProperty("video_last_modified")]
    public DateTime VideoLastModified { get; set; }

    [JsonProperty("home_team")]
    public AwreTeam HomeTeam { get; set; }

    [JsonProperty("away_team")]
    public AwreTeam AwayTeam { get; set; }

    [JsonProperty("game_date")]
    public DateTime GameDate { get; set; }

    [JsonProperty("venue")]
    public string Venue { get; set; }

    [JsonProperty("game_timestamp")]
    public DateTime GameTimestamp { get; set; }

    [JsonProperty("video_files")]
    public List<AwreVideoFile> VideoFiles { get; set; }
}

public class AwreTeam
{
    [JsonProperty("text")]
    public string Name { get; set; }

    [JsonProperty("synergy_team_id")]
    public string SynergyTeamId { get; set; }
}

public class AwreVideoFile
{
    [JsonProperty("url")]
    public string Url { get; set; }

    [JsonProperty("angle")]
    public string Angle { get; set; }

    [JsonProperty("owner")]
    public AwreOwner Owner { get; set; }
}

public class AwreOwner
{
    [JsonProperty("text")]
    public string Name { get; set; }

    [JsonProperty("synergy_id")]
    public string SynergyId { get; set; }
}
