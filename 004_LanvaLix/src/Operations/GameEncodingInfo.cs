/*
 * Small request and result shapes: an asset's title and date, the video angle names found for a
 * game, and a request to move encoder files to a game, both given by numeric ids.
 */
using System;
using System.Collections.Generic;

namespace LanvaLix.Operations;

public class GameEncodingInfo
{
    public string AssetId { get; set; }
    public string Title { get; set; }
    public DateTime Date { get; set; }
}

public class GameVideoAngleResult
{
    public uint GameIid { get; set; }
    public List<string> VideoAngles { get; set; }
}

public class MoveEncoderFilesRequest
{
    public uint[] EncoderFileIds { get; set; }
    public uint GameIid { get; set; }
}
