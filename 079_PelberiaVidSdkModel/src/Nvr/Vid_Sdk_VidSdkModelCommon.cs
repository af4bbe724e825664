/*
 * Declares the two enumerations used by the messages, StreamType for Stream's repeated field and
 * MediaFormat, each numbered from 1.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;

namespace Pelberia.Vid.Sdk.Model.Nvr {

  #region Enums

  /// <summary>
  /// No member has the value 0, so default(StreamType) matches none of the named members.
  /// </summary>
  public enum StreamType {
    [pbr::OriginalName("AUDIO")] Audio = 1,
    [pbr::OriginalName("VIDEO")] Video = 2,
    [pbr::OriginalName("SUBTITLES")] Subtitles = 3,
  }

  public enum MediaFormat {
    [pbr::OriginalName("HLS")] Hls = 1,
    [pbr::OriginalName("WEBRTC")] Webrtc = 2,
  }

  #endregion

}
#endregion Designer generated code
