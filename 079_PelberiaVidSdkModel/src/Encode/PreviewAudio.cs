/*
 * Holds one protobuf message with six optional fields: two strings (url and stream format), a
 * PreviewType enum, and three int64 values (channels, sample rate and packet size). The message
 * tracks whether each field is present. Strings count as present when their backing field is
 * non-null, and the enum and the int64 fields count as present when their bit in _hasBits0 is set.
 * Every getter, Equals, GetHashCode, serialization and merging goes through that presence state.
 * Only present fields are written, sized, hashed or merged, and unrecognised wire fields are kept
 * and written back out after the known ones.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Pelberia.Vid.Sdk.Model.Encode {
#region Messages
[global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
public sealed partial class PreviewAudio : pb::IMessage<PreviewAudio>
    , pb::IBufferMessage
{
  /// <summary>
  /// Shared parser whose factory makes an empty PreviewAudio; parsing then fills it through
  /// InternalMergeFrom.
  /// </summary>
  private static readonly pb::MessageParser<PreviewAudio> _parser = new pb::MessageParser<PreviewAudio>(() => new PreviewAudio());
  /// <summary>
  /// Stays null until a tag this message does not know is read or merged in; it is then emitted
  /// again by InternalWriteTo and counted by CalculateSize.
  /// </summary>
  private pb::UnknownFieldSet _unknownFields;
  /// <summary>
  /// Presence bits for the non-string fields: 1 = Type, 2 = Channels, 4 = SampleRate, 8 =
  /// PacketSize. Strings use null instead.
  /// </summary>
  private int _hasBits0;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public static pb::MessageParser<PreviewAudio> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public static pbr::MessageDescriptor Descriptor {
    // Index 6 selects this message's entry in the descriptor list of the generated reflection
    // class, so the position must match the order of messages in the schema.
    get { return global::Pelberia.Vid.Sdk.Model.Encode.VidSdkModelEncodeReflection.Descriptor.MessageTypes[6]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public PreviewAudio() {
    // Partial hook; if no other part of the class implements it, the call compiles away.
    OnConstruction();
  }

  partial void OnConstruction();

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public PreviewAudio(PreviewAudio other) : this() {
    // Copying the bit mask together with the raw values keeps presence identical. A raw value
    // whose bit is clear is copied too, but it stays hidden because the getters check the bit
    // first.
    _hasBits0 = other._hasBits0;
    url_ = other.url_;
    type_ = other.type_;
    streamFormat_ = other.streamFormat_;
    channels_ = other.channels_;
    sampleRate_ = other.sampleRate_;
    packetSize_ = other.packetSize_;
    // Unknown fields are cloned rather than shared, so merging into the copy later does not change
    // the source.
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public PreviewAudio Clone() {
    return new PreviewAudio(this);
  }

  /// <summary>Field number for the "url" field.</summary>
  public const int UrlFieldNumber = 1;
  /// <summary>
  /// Returned by Url while url_ is null, so reading an unset url gives "" rather than null.
  /// </summary>
  private readonly static string UrlDefaultValue = "";

  private string url_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public string Url {
    // An unset field and a field set to "" read the same here; only HasUrl tells them apart.
    get { return url_ ?? UrlDefaultValue; }
    set {
      // Null is rejected by CheckNotNull with an exception; ClearUrl is the way to unset the
      // field.
      url_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }
  /// <summary>Gets whether the url field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool HasUrl {
    // Presence for strings is simply non-null, so assigning "" still counts as set and is
    // serialized.
    get { return url_ != null; }
  }
  /// <summary>Clears the value of the url field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void ClearUrl() {
    // Resetting to null makes the getter fall back to UrlDefaultValue and drops the field from
    // serialization.
    url_ = null;
  }

  /// <summary>Field number for the "type" field.</summary>
  public const int TypeFieldNumber = 2;
  private readonly static global::Pelberia.Vid.Sdk.Model.Encode.PreviewType TypeDefaultValue = global::Pelberia.Vid.Sdk.Model.Encode.PreviewType.UnknownPreviewType;

  private global::Pelberia.Vid.Sdk.Model.Encode.PreviewType type_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Pelberia.Vid.Sdk.Model.Encode.PreviewType Type {
    // When bit 1 is clear the stored type_ is ignored, so a value left behind by ClearType is
    // never seen.
    get { if ((_hasBits0 & 1) != 0) { return type_; } else { return TypeDefaultValue; } }
    set {
      // Any assignment, including UnknownPreviewType, marks the field present and causes it to be
      // written.
      _hasBits0 |= 1;
      type_ = value;
    }
  }
  /// <summary>Gets whether the "type" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool HasType {
    get { return (_hasBits0 & 1) != 0; }
  }
  /// <summary>Clears the value of the "type" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void ClearType() {
    // Only the bit is cleared and type_ keeps its old value, which is harmless because every
    // reader checks the bit first.
    _hasBits0 &= ~1;
  }

  /// <summary>Field number for the "stream_format" field.</summary>
  public const int StreamFormatFieldNumber = 3;
  private readonly static string StreamFormatDefaultValue = "";

  private string streamFormat_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public string StreamFormat {
    get { return streamFormat_ ?? StreamFormatDefaultValue; }
    set {
      streamFormat_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }
  /// <summary>Gets whether the stream_format field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool HasStreamFormat {
    get { return streamFormat_ != null; }
  }
  /// <summary>Clears the value of the stream_format field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void ClearStreamFormat() {
    streamFormat_ = null;
  }

  /// <summary>Field number for the "channels" field.</summary>
  public const int ChannelsFieldNumber = 4;
  private readonly static long ChannelsDefaultValue = 0L;

  private long channels_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public long Channels {
    // Same pattern with bit 2; setting Channels to 0 marks it present, while an unset field also
    // reads 0.
    get { if ((_hasBits0 & 2) != 0) { return channels_; } else { return ChannelsDefaultValue; } }
    set {
      _hasBits0 |= 2;
      channels_ = value;
    }
  }
  /// <summary>Gets whether the "channels" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool HasChannels {
    get { return (_hasBits0 & 2) != 0; }
  }
  /// <summary>Clears the value of the "channels" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void ClearChannels() {
    _hasBits0 &= ~2;
  }

  /// <summary>Field number for the "sample_rate" field.</summary>
  public const int SampleRateFieldNumber = 5;
  private readonly static long SampleRateDefaultValue = 0L;

  private long sampleRate_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public long SampleRate {
    // Bit 4 guards sample_rate; an unset field reads 0.
    get { if ((_hasBits0 & 4) != 0) { return sampleRate_; } else { return SampleRateDefaultValue; } }
    set {
      _hasBits0 |= 4;
      sampleRate_ = value;
    }
  }
  /// <summary>Gets whether the "sample_rate" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool HasSampleRate {
    get { return (_hasBits0 & 4) != 0; }
  }
  /// <summary>Clears the value of the "sample_rate" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void ClearSampleRate() {
    _hasBits0 &= ~4;
  }

  /// <summary>Field number for the "packet_size" field.</summary>
  public const int PacketSizeFieldNumber = 6;
  private readonly static long PacketSizeDefaultValue = 0L;

  private long packetSize_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public long PacketSize {
    // Bit 8 guards packet_size, the last of the four bits used in _hasBits0.
    get { if ((_hasBits0 & 8) != 0) { return packetSize_; } else { return PacketSizeDefaultValue; } }
    set {
      _hasBits0 |= 8;
      packetSize_ = value;
    }
  }
  /// <summary>Gets whether the "packet_size" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool HasPacketSize {
    get { return (_hasBits0 & 8) != 0; }
  }
  /// <summary>Clears the value of the "packet_size" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void ClearPacketSize() {
    _hasBits0 &= ~8;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override bool Equals(object other) {
    // A null or non-PreviewAudio argument becomes null through the as-cast and then returns false
    // in the typed overload.
    return Equals(other as PreviewAudio);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool Equals(PreviewAudio other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // Comparisons go through the getters, so defaults are compared rather than presence; an unset
    // Url and one set to "" compare equal.
    if (Url != other.Url) return false;
    if (Type != other.Type) return false;
    if (StreamFormat != other.StreamFormat) return false;
    if (Channels != other.Channels) return false;
    if (SampleRate != other.SampleRate) return false;
    if (PacketSize != other.PacketSize) return false;
    // Unknown fields must match too. Two messages holding different unrecognised data are unequal
    // even when all known fields agree.
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override int GetHashCode() {
    // Only present fields are mixed in by XOR, starting from 1. For example, with only Channels =
    // 2 set, the hash is 1 ^ 2L.GetHashCode().
    int hash = 1;
    if (HasUrl) hash ^= Url.GetHashCode();
    if (HasType) hash ^= Type.GetHashCode();
    if (HasStreamFormat) hash ^= StreamFormat.GetHashCode();
    if (HasChannels) hash ^= Channels.GetHashCode();
    if (HasSampleRate) hash ^= SampleRate.GetHashCode();
    if (HasPacketSize) hash ^= PacketSize.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override string ToString() {
    // Produces the JSON diagnostic form used by the DebuggerDisplay attribute on the class.
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void WriteTo(pb::CodedOutputStream output) {
    // Hands off to the buffer-based writer, which ends up in InternalWriteTo below.
    output.WriteRawMessage(this);
  }
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
    if (HasUrl) {
      // The tag is field number shifted left 3 bits, ORed with the wire type: 1<<3 | 2
      // (length-delimited) = 10.
      output.WriteRawTag(10);
      output.WriteString(Url);
    }
    if (HasType) {
      // 2<<3 | 0 (varint) = 16; the enum is written as its integer value.
      output.WriteRawTag(16);
      output.WriteEnum((int) Type);
    }
    if (HasStreamFormat) {
      output.WriteRawTag(26);
      output.WriteString(StreamFormat);
    }
    if (HasChannels) {
      // 4<<3 | 0 = 32; the remaining int64 fields follow with tags 40 and 48 for fields 5 and 6.
      output.WriteRawTag(32);
      output.WriteInt64(Channels);
    }
    if (HasSampleRate) {
      output.WriteRawTag(40);
      output.WriteInt64(SampleRate);
    }
    if (HasPacketSize) {
      output.WriteRawTag(48);
      output.WriteInt64(PacketSize);
    }
    if (_unknownFields != null) {
      // Unknown fields are written after all known fields, in the order they were read.
      _unknownFields.WriteTo(ref output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public int CalculateSize() {
    int size = 0;
    if (HasUrl) {
      // Every tag here is below 128, so each takes one varint byte, hence the constant 1 added per
      // present field.
      size += 1 + pb::CodedOutputStream.ComputeStringSize(Url);
    }
    if (HasType) {
      // The enum is sized as a varint of its integer value, which matches how InternalWriteTo
      // writes it.
      size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Type);
    }
    if (HasStreamFormat) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(StreamFormat);
    }
    if (HasChannels) {
      size += 1 + pb::CodedOutputStream.ComputeInt64Size(Channels);
    }
    if (HasSampleRate) {
      size += 1 + pb::CodedOutputStream.ComputeInt64Size(SampleRate);
    }
    if (HasPacketSize) {
      size += 1 + pb::CodedOutputStream.ComputeInt64Size(PacketSize);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void MergeFrom(PreviewAudio other) {
    // Merging null is a no-op rather than an error.
    if (other == null) {
      return;
    }
    // Only fields present in other overwrite this message; absent ones leave the current values
    // alone, so merging an empty message changes nothing.
    if (other.HasUrl) {
      Url = other.Url;
    }
    if (other.HasType) {
      Type = other.Type;
    }
    if (other.HasStreamFormat) {
      StreamFormat = other.StreamFormat;
    }
    if (other.HasChannels) {
      Channels = other.Channels;
    }
    if (other.HasSampleRate) {
      SampleRate = other.SampleRate;
    }
    if (other.HasPacketSize) {
      PacketSize = other.PacketSize;
    }
    // Unknown fields are combined rather than replaced, so unrecognised data from both messages is
    // kept.
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void MergeFrom(pb::CodedInputStream input) {
    // Reads into this existing instance, so fields already set stay set unless the input carries
    // them again.
    input.ReadRawMessage(this);
  }
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
    uint tag;
    // ReadTag returns 0 at the end of input, which stops the loop; a field that appears more than
    // once ends up with the last value read.
    while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
        default:
          // Any tag not listed below, including a known field number sent with another wire type,
          // is stored in _unknownFields instead of being dropped.
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
          break;
        case 10: {
          Url = input.ReadString();
          break;
        }
        case 16: {
          // The integer is cast without a range check, so numbers not named in PreviewType are
          // kept as they are and written back unchanged.
          Type = (global::Pelberia.Vid.Sdk.Model.Encode.PreviewType) input.ReadEnum();
          break;
        }
        case 26: {
          StreamFormat = input.ReadString();
          break;
        }
        case 32: {
          // Assigning through the property sets presence bit 2, so a 0 read from the wire still
          // counts as present.
          Channels = input.ReadInt64();
          break;
        }
        case 40: {
          SampleRate = input.ReadInt64();
          break;
        }
        case 48: {
          PacketSize = input.ReadInt64();
          break;
        }
      }
    }
  }
}
#endregion
}
#endregion Designer generated code
