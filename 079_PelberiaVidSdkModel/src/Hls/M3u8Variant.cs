using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
using System.Diagnostics;
using System.CodeDom.Compiler;
namespace Pelberia.Vid.Sdk.Model.Hls {
  /// <summary>
  ///Suitable for media sourcing a single variant provided by new HLS serving
  ///(v5) Session Targeted Timeshifting.
  ///
  ///Note: This distinguishes variants from the HlsPackage.variants here by
  ///requiring the fields from master playlist not just any tagged variant
  ///definitions.
  ///</summary>

  [global::System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
  public sealed class M3u8Variant : pb::IMessage<M3u8Variant>, pb::IMessage
      , global::System.IEquatable<M3u8Variant>, pb::IDeepCloneable<M3u8Variant>, pb::IBufferMessage
  {
    private static readonly pb::MessageParser<M3u8Variant> _parser = new pb::MessageParser<M3u8Variant>(() => new M3u8Variant());
    private pb::UnknownFieldSet _unknownFields;

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public static pb::MessageParser<M3u8Variant> Parser { get { return _parser; } }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Pelberia.Vid.Sdk.Model.Hls.VidSdkModelHlsReflection.Descriptor.MessageTypes[9]; }
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public M3u8Variant() {
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public M3u8Variant(M3u8Variant other) : this() {
      pathFromMaster_ = other.pathFromMaster_;
      mediaSequence_ = other.mediaSequence_ != null ? other.mediaSequence_.Clone() : null;
      playlistType_ = other.playlistType_ != null ? other.playlistType_.Clone() : null;
      targetDuration_ = other.targetDuration_ != null ? other.targetDuration_.Clone() : null;
      version_ = other.version_ != null ? other.version_.Clone() : null;
      segments_ = other.segments_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public M3u8Variant Clone() {
      return new M3u8Variant(this);
    }

    /// <summary>Field number for the "path_from_master" field.</summary>
    public const int PathFromMasterFieldNumber = 1;
    private static readonly string PathFromMasterDefaultValue = "";

    private string pathFromMaster_;
    /// <summary>
    ///2k6VODd3hSCUcp7JIqfhX5yqsWoPn.m3u8
    ///</summary>

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public string PathFromMaster {
      get { return pathFromMaster_ ?? PathFromMasterDefaultValue; }
      set {
        pathFromMaster_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }
    /// <summary>Gets whether the "path_from_master" field is set</summary>
    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public bool HasPathFromMaster {
      get { return pathFromMaster_ != null; }
    }
    /// <summary>Clears the value of the "path_from_master" field</summary>
    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public void ClearPathFromMaster() {
      pathFromMaster_ = null;
    }

    /// <summary>Field number for the "media_sequence" field.</summary>
    public const int MediaSequenceFieldNumber = 2;
    private ExtXMediaSequence mediaSequence_;
    /// <summary>
    ///First sequence number in playlist
    ///shall indicate the 'start' time of the playlist catchup
    ///</summary>

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public ExtXMediaSequence MediaSequence {
      get { return mediaSequence_; }
      set {
        mediaSequence_ = value;
      }
    }

    /// <summary>Field number for the "playlist_type" field.</summary>
    public const int PlaylistTypeFieldNumber = 3;
    private ExtXPlaylistType playlistType_;
    /// <summary>
    ///Platform playlist state at time of (re)creation
    ///</summary>

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public ExtXPlaylistType PlaylistType {
      get { return playlistType_; }
      set {
        playlistType_ = value;
      }
    }

    /// <summary>Field number for the "target_duration" field.</summary>
    public const int TargetDurationFieldNumber = 4;
    private ExtXTargetDuration targetDuration_;
    /// <summary>
    ///Mediasource needs to extract TARGETDURATION,
    ///This is also useful for determining the range of time for the variant,
    ///combined with MediaSequence.
    ///A rule to apply when return EXT-X-TARGETDURATION to player;
    ///The player shall try to reload periodically
    ///refresh rate: once per target duration
    ///Reload Rule:
    ///If the client reloads a Playlist file and finds that it has not changed
    ///then it MUST wait for a period of one-half the target duration
    ///before retrying
    ///See details at:
    ///https://developer.apple.com/library/content/technotes/tn2288/_index.html
    ///</summary>

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public ExtXTargetDuration TargetDuration {
      get { return targetDuration_; }
      set {
        targetDuration_ = value;
      }
    }

    /// <summary>Field number for the "version" field.</summary>
    public const int VersionFieldNumber = 5;
    private ExtXVersion version_;
    /// <summary>
    ///Version number of this playlist
    ///</summary>

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public ExtXVersion Version {
      get { return version_; }
      set {
        version_ = value;
      }
    }

    /// <summary>Field number for the "segments" field.</summary>
    public const int SegmentsFieldNumber = 6;
    private static readonly pb::FieldCodec<global::Pelberia.Vid.Sdk.Model.Hls.Segment> _repeated_segments_codec
        = pb::FieldCodec.ForMessage(50, global::Pelberia.Vid.Sdk.Model.Hls.Segment.Parser);
    private readonly pbc::RepeatedField<global::Pelberia.Vid.Sdk.Model.Hls.Segment> segments_ = new pbc::RepeatedField<global::Pelberia.Vid.Sdk.Model.Hls.Segment>();
    /// <summary>
    ///List of basenames(RNA uuids) representing variant segments
    ///In the order of the playlist
    ///
    ///Minimum required for this variant to be playable by the media source
    ///</summary>

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public pbc::RepeatedField<global::Pelberia.Vid.Sdk.Model.Hls.Segment> Segments {
      get { return segments_; }
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as M3u8Variant);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public bool Equals(M3u8Variant other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (PathFromMaster != other.PathFromMaster) return false;
      if (!object.Equals(MediaSequence, other.MediaSequence)) return false;
      if (!object.Equals(PlaylistType, other.PlaylistType)) return false;
      if (!object.Equals(TargetDuration, other.TargetDuration)) return false;
      if (!object.Equals(Version, other.Version)) return false;
      if(!segments_.Equals(other.segments_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (HasPathFromMaster) hash ^= PathFromMaster.GetHashCode();
      if (mediaSequence_ != null) hash ^= MediaSequence.GetHashCode();
      if (playlistType_ != null) hash ^= PlaylistType.GetHashCode();
      if (targetDuration_ != null) hash ^= TargetDuration.GetHashCode();
      if (version_ != null) hash ^= Version.GetHashCode();
      hash ^= segments_.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (HasPathFromMaster) {
        output.WriteRawTag(10);
        output.WriteString(PathFromMaster);
      }
      if (mediaSequence_ != null) {
        output.WriteRawTag(18);
        output.WriteMessage(MediaSequence);
      }
      if (playlistType_ != null) {
        output.WriteRawTag(26);
        output.WriteMessage(PlaylistType);
      }
      if (targetDuration_ != null) {
        output.WriteRawTag(34);
        output.WriteMessage(TargetDuration);
      }
      if (version_ != null) {
        output.WriteRawTag(42);
        output.WriteMessage(Version);
      }
      segments_.WriteTo(ref output, _repeated_segments_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (HasPathFromMaster) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(PathFromMaster);
      }
      if (mediaSequence_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(MediaSequence);
      }
      if (playlistType_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(PlaylistType);
      }
      if (targetDuration_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(TargetDuration);
      }
      if (version_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Version);
      }
      size += segments_.CalculateSize(_repeated_segments_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public void MergeFrom(M3u8Variant other) {
      if (other == null) {
        return;
      }
      if (other.HasPathFromMaster) {
        PathFromMaster = other.PathFromMaster;
      }
      if (other.mediaSequence_ != null) {
        if (mediaSequence_ == null) {
          MediaSequence = new global::Pelberia.Vid.Sdk.Model.Hls.ExtXMediaSequence();
        }
        MediaSequence.MergeFrom(other.MediaSequence);
      }
      if (other.playlistType_ != null) {
        if (playlistType_ == null) {
          PlaylistType = new global::Pelberia.Vid.Sdk.Model.Hls.ExtXPlaylistType();
        }
        PlaylistType.MergeFrom(other.PlaylistType);
      }
      if (other.targetDuration_ != null) {
        if (targetDuration_ == null) {
          TargetDuration = new global::Pelberia.Vid.Sdk.Model.Hls.ExtXTargetDuration();
        }
        TargetDuration.MergeFrom(other.TargetDuration);
      }
      if (other.version_ != null) {
        if (version_ == null) {
          Version = new global::Pelberia.Vid.Sdk.Model.Hls.ExtXVersion();
        }
        Version.MergeFrom(other.Version);
      }
      segments_.Add(other.segments_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            PathFromMaster = input.ReadString();
            break;
          }
          case 18: {
            if (mediaSequence_ == null) {
              MediaSequence = new global::Pelberia.Vid.Sdk.Model.Hls.ExtXMediaSequence();
            }
            input.ReadMessage(MediaSequence);
            break;
          }
          case 26: {
            if (playlistType_ == null) {
              PlaylistType = new global::Pelberia.Vid.Sdk.Model.Hls.ExtXPlaylistType();
            }
            input.ReadMessage(PlaylistType);
            break;
          }
          case 34: {
            if (targetDuration_ == null) {
              TargetDuration = new global::Pelberia.Vid.Sdk.Model.Hls.ExtXTargetDuration();
            }
            input.ReadMessage(TargetDuration);
            break;
          }
          case 42: {
            if (version_ == null) {
              Version = new global::Pelberia.Vid.Sdk.Model.Hls.ExtXVersion();
            }
            input.ReadMessage(Version);
            break;
          }
          case 50: {
            segments_.AddEntriesFrom(ref input, _repeated_segments_codec);
            break;
          }
        }
      }
    }

  }

}
