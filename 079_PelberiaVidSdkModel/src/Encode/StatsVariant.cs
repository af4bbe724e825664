/*
 * Holds one variant's encoding statistics as a Google.Protobuf message with explicit field
 * presence: a media type, a name, a transmux flag, six 64-bit counters and rates, and four
 * double-valued progress and frame-rate figures. Presence of the twelve non-string fields is kept
 * as bits in one integer, while the string counts as present whenever it is non-null, so each
 * getter falls back to a declared default when its field is absent. Parsing reads tags until the
 * input ends and routes each value through a property setter, which also marks presence.
 * Serialization and size calculation then emit only present fields in ascending field-number
 * order, and unrecognised fields are carried through untouched.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Pelberia.Vid.Sdk.Model.Encode {
#region Messages
/// <summary>
/// Sealed message type whose debugger display comes from ToString, which renders the message as
/// diagnostic JSON.
/// </summary>
[global::System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
public sealed class StatsVariant : pb::IMessage<StatsVariant>
    , pb::IBufferMessage
{
  /// <summary>
  /// Shared parser whose factory creates a fresh empty instance for each parse, so parsed messages
  /// never share state with each other.
  /// </summary>
  private static readonly pb::MessageParser<StatsVariant> _parser = new pb::MessageParser<StatsVariant>(() => new StatsVariant());
  /// <summary>
  /// Fields read with tags this type does not recognise, kept so they survive a parse-and-write
  /// round trip; stays null until the first such field arrives.
  /// </summary>
  private pb::UnknownFieldSet _unknownFields;
  /// <summary>
  /// Presence bits for the twelve fields other than Name: 1 is MediaType, 2 IsTransmux, 4
  /// BytesWritten, doubling per field up to 2048 for EncodingFpsAvg. Setters set a bit, Clear
  /// methods reset it, and getters return the declared default while the bit is zero.
  /// </summary>
  private int _hasBits0;

  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public static pb::MessageParser<StatsVariant> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public static pbr::MessageDescriptor Descriptor {
    // Index 12 selects the thirteenth message in the file descriptor's message list, so it must
    // stay in step with the declaration order in that descriptor.
    get { return global::Pelberia.Vid.Sdk.Model.Encode.VidSdkModelEncodeReflection.Descriptor.MessageTypes[12]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    // Explicit interface form so callers that hold only an IMessage reach the same descriptor as
    // the static property.
    get { return Descriptor; }
  }

  /// <summary>
  /// Starts with every presence bit clear and Name null, so all getters return their defaults and
  /// serializing the instance writes nothing.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public StatsVariant() {
  }

  /// <summary>
  /// Copy constructor that yields a message equal to other, with presence copied exactly, including
  /// fields that were cleared.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public StatsVariant(StatsVariant other) : this() {
    // The mask is copied first and the backing fields are then copied raw, not through the
    // setters, which would otherwise mark every field as present.
    _hasBits0 = other._hasBits0;
    mediaType_ = other.mediaType_;
    // The string reference is shared, which is harmless because strings are immutable; a null
    // stays null, so HasName carries over unchanged.
    name_ = other.name_;
    isTransmux_ = other.isTransmux_;
    bytesWritten_ = other.bytesWritten_;
    framesWritten_ = other.framesWritten_;
    millisWritten_ = other.millisWritten_;
    bpsCurrent_ = other.bpsCurrent_;
    bpsAverage_ = other.bpsAverage_;
    bpsPeak_ = other.bpsPeak_;
    percentComplete_ = other.percentComplete_;
    encodingFpsMax_ = other.encodingFpsMax_;
    encodingFpsMin_ = other.encodingFpsMin_;
    encodingFpsAvg_ = other.encodingFpsAvg_;
    // Unknown fields are cloned rather than shared, so later merges into the copy leave the
    // source's set untouched.
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public StatsVariant Clone() {
    // Returns an independent copy built through the copy constructor above.
    return new StatsVariant(this);
  }

  /// <summary>Field number for the "MediaType" field.</summary>
  public const int MediaTypeFieldNumber = 1;
  /// <summary>
  /// Returned whenever presence bit 1 is clear, so an unset media type reads as Video.
  /// </summary>
  private readonly static global::Pelberia.Vid.Sdk.Model.Media.MediaType MediaTypeDefaultValue = global::Pelberia.Vid.Sdk.Model.Media.MediaType.Video;

  private global::Pelberia.Vid.Sdk.Model.Media.MediaType mediaType_;
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Pelberia.Vid.Sdk.Model.Media.MediaType MediaType {
    // Example: on a new instance _hasBits0 is 0, so 0 & 1 is 0 and the getter returns Video even
    // though mediaType_ still holds its zero value.
    get { if ((_hasBits0 & 1) != 0) { return mediaType_; } else { return MediaTypeDefaultValue; } }
    set {
      _hasBits0 |= 1;
      mediaType_ = value;
    }
  }
  /// <summary>Gets whether the "MediaType" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool HasMediaType {
    get { return (_hasBits0 & 1) != 0; }
  }
  /// <summary>Clears the value of the "MediaType" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void ClearMediaType() {
    // Only the bit is reset; mediaType_ keeps its old value, but the getter ignores it until a
    // setter runs again.
    _hasBits0 &= ~1;
  }

  /// <summary>Field number for the "Name" field.</summary>
  public const int NameFieldNumber = 2;
  private readonly static string NameDefaultValue = "";

  /// <summary>
  /// Name has no presence bit: null here means absent, and the getter substitutes the empty string.
  /// </summary>
  private string name_;
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public string Name {
    get { return name_ ?? NameDefaultValue; }
    set {
      // Null is rejected with an ArgumentNullException, so ClearName is the only way back to the
      // absent state.
      name_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }
  /// <summary>Gets whether the "Name" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool HasName {
    // Setting Name to the empty string still counts as present and is written to the wire,
    // although it reads the same as an unset Name.
    get { return name_ != null; }
  }
  /// <summary>Clears the value of the "Name" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void ClearName() {
    // Assigning null directly restores the absent state that the setter refuses to accept.
    name_ = null;
  }

  /// <summary>Field number for the "IsTransmux" field.</summary>
  public const int IsTransmuxFieldNumber = 3;
  private readonly static bool IsTransmuxDefaultValue = false;

  private bool isTransmux_;
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool IsTransmux {
    // Bit 2 tracks presence; an unset flag reads false, just like one explicitly set to false, and
    // only HasIsTransmux and serialization tell them apart.
    get { if ((_hasBits0 & 2) != 0) { return isTransmux_; } else { return IsTransmuxDefaultValue; } }
    set {
      _hasBits0 |= 2;
      isTransmux_ = value;
    }
  }
  /// <summary>Gets whether the "IsTransmux" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool HasIsTransmux {
    get { return (_hasBits0 & 2) != 0; }
  }
  /// <summary>Clears the value of the "IsTransmux" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void ClearIsTransmux() {
    _hasBits0 &= ~2;
  }

  /// <summary>Field number for the "BytesWritten" field.</summary>
  public const int BytesWrittenFieldNumber = 4;
  private readonly static long BytesWrittenDefaultValue = 0L;

  private long bytesWritten_;
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public long BytesWritten {
    // Bit 4; an unset counter reads 0, and only HasBytesWritten distinguishes it from a real zero.
    get { if ((_hasBits0 & 4) != 0) { return bytesWritten_; } else { return BytesWrittenDefaultValue; } }
    set {
      _hasBits0 |= 4;
      bytesWritten_ = value;
    }
  }
  /// <summary>Gets whether the "BytesWritten" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool HasBytesWritten {
    get { return (_hasBits0 & 4) != 0; }
  }
  /// <summary>Clears the value of the "BytesWritten" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void ClearBytesWritten() {
    _hasBits0 &= ~4;
  }

  /// <summary>Field number for the "FramesWritten" field.</summary>
  public const int FramesWrittenFieldNumber = 5;
  private readonly static long FramesWrittenDefaultValue = 0L;

  private long framesWritten_;
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public long FramesWritten {
    get { if ((_hasBits0 & 8) != 0) { return framesWritten_; } else { return FramesWrittenDefaultValue; } }
    set {
      _hasBits0 |= 8;
      framesWritten_ = value;
    }
  }
  /// <summary>Gets whether the "FramesWritten" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool HasFramesWritten {
    get { return (_hasBits0 & 8) != 0; }
  }
  /// <summary>Clears the value of the "FramesWritten" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void ClearFramesWritten() {
    _hasBits0 &= ~8;
  }

  /// <summary>Field number for the "MillisWritten" field.</summary>
  public const int MillisWrittenFieldNumber = 6;
  private readonly static long MillisWrittenDefaultValue = 0L;

  private long millisWritten_;
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public long MillisWritten {
    get { if ((_hasBits0 & 16) != 0) { return millisWritten_; } else { return MillisWrittenDefaultValue; } }
    set {
      _hasBits0 |= 16;
      millisWritten_ = value;
    }
  }
  /// <summary>Gets whether the "MillisWritten" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool HasMillisWritten {
    get { return (_hasBits0 & 16) != 0; }
  }
  /// <summary>Clears the value of the "MillisWritten" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void ClearMillisWritten() {
    _hasBits0 &= ~16;
  }

  /// <summary>Field number for the "BpsCurrent" field.</summary>
  public const int BpsCurrentFieldNumber = 7;
  private readonly static long BpsCurrentDefaultValue = 0L;

  private long bpsCurrent_;
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public long BpsCurrent {
    // Bit 32; stored and written as a signed int64 with no range check on assignment.
    get { if ((_hasBits0 & 32) != 0) { return bpsCurrent_; } else { return BpsCurrentDefaultValue; } }
    set {
      _hasBits0 |= 32;
      bpsCurrent_ = value;
    }
  }
  /// <summary>Gets whether the "BpsCurrent" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool HasBpsCurrent {
    get { return (_hasBits0 & 32) != 0; }
  }
  /// <summary>Clears the value of the "BpsCurrent" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void ClearBpsCurrent() {
    _hasBits0 &= ~32;
  }

  /// <summary>Field number for the "BpsAverage" field.</summary>
  public const int BpsAverageFieldNumber = 8;
  private readonly static long BpsAverageDefaultValue = 0L;

  private long bpsAverage_;
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public long BpsAverage {
    get { if ((_hasBits0 & 64) != 0) { return bpsAverage_; } else { return BpsAverageDefaultValue; } }
    set {
      _hasBits0 |= 64;
      bpsAverage_ = value;
    }
  }
  /// <summary>Gets whether the "BpsAverage" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool HasBpsAverage {
    get { return (_hasBits0 & 64) != 0; }
  }
  /// <summary>Clears the value of the "BpsAverage" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void ClearBpsAverage() {
    _hasBits0 &= ~64;
  }

  /// <summary>Field number for the "BpsPeak" field.</summary>
  public const int BpsPeakFieldNumber = 9;
  private readonly static long BpsPeakDefaultValue = 0L;

  private long bpsPeak_;
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public long BpsPeak {
    get { if ((_hasBits0 & 128) != 0) { return bpsPeak_; } else { return BpsPeakDefaultValue; } }
    set {
      _hasBits0 |= 128;
      bpsPeak_ = value;
    }
  }
  /// <summary>Gets whether the "BpsPeak" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool HasBpsPeak {
    get { return (_hasBits0 & 128) != 0; }
  }
  /// <summary>Clears the value of the "BpsPeak" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void ClearBpsPeak() {
    _hasBits0 &= ~128;
  }

  /// <summary>Field number for the "PercentComplete" field.</summary>
  public const int PercentCompleteFieldNumber = 10;
  private readonly static double PercentCompleteDefaultValue = 0D;

  private double percentComplete_;
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public double PercentComplete {
    // Bit 256; the double is stored as given, so values outside 0 to 100, infinities or NaN pass
    // through unchanged.
    get { if ((_hasBits0 & 256) != 0) { return percentComplete_; } else { return PercentCompleteDefaultValue; } }
    set {
      _hasBits0 |= 256;
      percentComplete_ = value;
    }
  }
  /// <summary>Gets whether the "PercentComplete" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool HasPercentComplete {
    get { return (_hasBits0 & 256) != 0; }
  }
  /// <summary>Clears the value of the "PercentComplete" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void ClearPercentComplete() {
    _hasBits0 &= ~256;
  }

  /// <summary>Field number for the "EncodingFpsMax" field.</summary>
  public const int EncodingFpsMaxFieldNumber = 11;
  private readonly static double EncodingFpsMaxDefaultValue = 0D;

  private double encodingFpsMax_;
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public double EncodingFpsMax {
    get { if ((_hasBits0 & 512) != 0) { return encodingFpsMax_; } else { return EncodingFpsMaxDefaultValue; } }
    set {
      _hasBits0 |= 512;
      encodingFpsMax_ = value;
    }
  }
  /// <summary>Gets whether the "EncodingFpsMax" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool HasEncodingFpsMax {
    get { return (_hasBits0 & 512) != 0; }
  }
  /// <summary>Clears the value of the "EncodingFpsMax" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void ClearEncodingFpsMax() {
    _hasBits0 &= ~512;
  }

  /// <summary>Field number for the "EncodingFpsMin" field.</summary>
  public const int EncodingFpsMinFieldNumber = 12;
  private readonly static double EncodingFpsMinDefaultValue = 0D;

  private double encodingFpsMin_;
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public double EncodingFpsMin {
    get { if ((_hasBits0 & 1024) != 0) { return encodingFpsMin_; } else { return EncodingFpsMinDefaultValue; } }
    set {
      _hasBits0 |= 1024;
      encodingFpsMin_ = value;
    }
  }
  /// <summary>Gets whether the "EncodingFpsMin" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool HasEncodingFpsMin {
    get { return (_hasBits0 & 1024) != 0; }
  }
  /// <summary>Clears the value of the "EncodingFpsMin" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void ClearEncodingFpsMin() {
    _hasBits0 &= ~1024;
  }

  /// <summary>Field number for the "EncodingFpsAvg" field.</summary>
  public const int EncodingFpsAvgFieldNumber = 13;
  private readonly static double EncodingFpsAvgDefaultValue = 0D;

  private double encodingFpsAvg_;
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public double EncodingFpsAvg {
    // Bit 2048 is the highest in use, so all twelve presence bits fit within the low bits of the
    // 32-bit mask.
    get { if ((_hasBits0 & 2048) != 0) { return encodingFpsAvg_; } else { return EncodingFpsAvgDefaultValue; } }
    set {
      _hasBits0 |= 2048;
      encodingFpsAvg_ = value;
    }
  }
  /// <summary>Gets whether the "EncodingFpsAvg" field is set</summary>
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool HasEncodingFpsAvg {
    get { return (_hasBits0 & 2048) != 0; }
  }
  /// <summary>Clears the value of the "EncodingFpsAvg" field</summary>
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void ClearEncodingFpsAvg() {
    _hasBits0 &= ~2048;
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override bool Equals(object other) {
    // Objects of any other type, and null, become null through the as cast and therefore compare
    // unequal.
    return Equals(other as StatsVariant);
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool Equals(StatsVariant other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    // The same reference short-circuits to true before any field is compared.
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // Fields are compared through their getters, so an absent field equals a present one holding
    // the default; for example an unset BytesWritten equals one set to 0.
    if (MediaType != other.MediaType) return false;
    // String equality here is ordinal value equality; an unset Name and an empty Name both read as
    // the empty string and match.
    if (Name != other.Name) return false;
    if (IsTransmux != other.IsTransmux) return false;
    if (BytesWritten != other.BytesWritten) return false;
    if (FramesWritten != other.FramesWritten) return false;
    if (MillisWritten != other.MillisWritten) return false;
    if (BpsCurrent != other.BpsCurrent) return false;
    if (BpsAverage != other.BpsAverage) return false;
    if (BpsPeak != other.BpsPeak) return false;
    // Doubles are compared by bit pattern: two NaNs with identical bits are equal, while 0.0 and
    // -0.0 differ.
    if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(PercentComplete, other.PercentComplete)) return false;
    if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(EncodingFpsMax, other.EncodingFpsMax)) return false;
    if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(EncodingFpsMin, other.EncodingFpsMin)) return false;
    if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(EncodingFpsAvg, other.EncodingFpsAvg)) return false;
    // Static object.Equals, so two null unknown-field sets match, while a null set never matches a
    // non-null one.
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override int GetHashCode() {
    // Starts at 1 and XORs in the hash of each present field only; absent fields contribute
    // nothing, whatever value their backing field holds.
    int hash = 1;
    if (HasMediaType) hash ^= MediaType.GetHashCode();
    if (HasName) hash ^= Name.GetHashCode();
    if (HasIsTransmux) hash ^= IsTransmux.GetHashCode();
    if (HasBytesWritten) hash ^= BytesWritten.GetHashCode();
    if (HasFramesWritten) hash ^= FramesWritten.GetHashCode();
    if (HasMillisWritten) hash ^= MillisWritten.GetHashCode();
    if (HasBpsCurrent) hash ^= BpsCurrent.GetHashCode();
    if (HasBpsAverage) hash ^= BpsAverage.GetHashCode();
    if (HasBpsPeak) hash ^= BpsPeak.GetHashCode();
    // Doubles hash by the same bit pattern the equality check uses.
    if (HasPercentComplete) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(PercentComplete);
    if (HasEncodingFpsMax) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(EncodingFpsMax);
    if (HasEncodingFpsMin) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(EncodingFpsMin);
    if (HasEncodingFpsAvg) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(EncodingFpsAvg);
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override string ToString() {
    // Formats the message as JSON for diagnostics; the debugger display attribute on the class
    // calls this too.
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void WriteTo(pb::CodedOutputStream output) {
    // WriteRawMessage reaches InternalWriteTo below through the buffer-message path.
    output.WriteRawMessage(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
    // Each tag byte is the field number shifted left three bits plus the wire type: 8 is field 1
    // as a varint, 18 is field 2 length-delimited, and 24 through 72 are fields 3 to 9 as varints.
    if (HasMediaType) {
      output.WriteRawTag(8);
      // The enum goes out as its int value, so a negative value would take ten bytes as a
      // sign-extended varint.
      output.WriteEnum((int) MediaType);
    }
    if (HasName) {
      output.WriteRawTag(18);
      // Written whenever Name is non-null, including the empty string.
      output.WriteString(Name);
    }
    if (HasIsTransmux) {
      output.WriteRawTag(24);
      output.WriteBool(IsTransmux);
    }
    if (HasBytesWritten) {
      output.WriteRawTag(32);
      // int64 uses a plain varint, not zigzag, so a negative count would take ten bytes.
      output.WriteInt64(BytesWritten);
    }
    if (HasFramesWritten) {
      output.WriteRawTag(40);
      output.WriteInt64(FramesWritten);
    }
    if (HasMillisWritten) {
      output.WriteRawTag(48);
      output.WriteInt64(MillisWritten);
    }
    if (HasBpsCurrent) {
      output.WriteRawTag(56);
      output.WriteInt64(BpsCurrent);
    }
    if (HasBpsAverage) {
      output.WriteRawTag(64);
      output.WriteInt64(BpsAverage);
    }
    if (HasBpsPeak) {
      output.WriteRawTag(72);
      output.WriteInt64(BpsPeak);
    }
    if (HasPercentComplete) {
      // Tags 81, 89, 97 and 105 are fields 10 to 13 with wire type 1, a fixed eight-byte
      // little-endian double.
      output.WriteRawTag(81);
      output.WriteDouble(PercentComplete);
    }
    if (HasEncodingFpsMax) {
      output.WriteRawTag(89);
      output.WriteDouble(EncodingFpsMax);
    }
    if (HasEncodingFpsMin) {
      output.WriteRawTag(97);
      output.WriteDouble(EncodingFpsMin);
    }
    if (HasEncodingFpsAvg) {
      output.WriteRawTag(105);
      output.WriteDouble(EncodingFpsAvg);
    }
    // Unknown fields are appended after all known ones, so their original position among the known
    // fields is not kept.
    if (_unknownFields != null) {
      _unknownFields.WriteTo(ref output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public int CalculateSize() {
    // Must agree byte for byte with InternalWriteTo, and it uses the same presence checks to do
    // so.
    int size = 0;
    if (HasMediaType) {
      // Every field number is below 16, so each tag fits in a single byte, which is the leading 1
      // in every term.
      size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) MediaType);
    }
    if (HasName) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(Name);
    }
    if (HasIsTransmux) {
      // A bool is a one-byte varint, so tag plus value always costs 2 bytes.
      size += 1 + 1;
    }
    if (HasBytesWritten) {
      // Example: BytesWritten = 300 encodes as the varint bytes AC 02, so this adds 1 + 2 = 3; a
      // value of -1 would add 1 + 10.
      size += 1 + pb::CodedOutputStream.ComputeInt64Size(BytesWritten);
    }
    if (HasFramesWritten) {
      size += 1 + pb::CodedOutputStream.ComputeInt64Size(FramesWritten);
    }
    if (HasMillisWritten) {
      size += 1 + pb::CodedOutputStream.ComputeInt64Size(MillisWritten);
    }
    if (HasBpsCurrent) {
      size += 1 + pb::CodedOutputStream.ComputeInt64Size(BpsCurrent);
    }
    if (HasBpsAverage) {
      size += 1 + pb::CodedOutputStream.ComputeInt64Size(BpsAverage);
    }
    if (HasBpsPeak) {
      size += 1 + pb::CodedOutputStream.ComputeInt64Size(BpsPeak);
    }
    if (HasPercentComplete) {
      // Doubles use fixed 64-bit encoding, so each present one costs 9 bytes whatever its value.
      size += 1 + 8;
    }
    if (HasEncodingFpsMax) {
      size += 1 + 8;
    }
    if (HasEncodingFpsMin) {
      size += 1 + 8;
    }
    if (HasEncodingFpsAvg) {
      size += 1 + 8;
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void MergeFrom(StatsVariant other) {
    // Merging from null changes nothing.
    if (other == null) {
      return;
    }
    // Only fields present on other overwrite this instance, and absent ones leave current values
    // and presence untouched; assignment goes through the setters, which set the presence bits
    // here.
    if (other.HasMediaType) {
      MediaType = other.MediaType;
    }
    if (other.HasName) {
      // Name is replaced, not concatenated, so the last merged value wins.
      Name = other.Name;
    }
    if (other.HasIsTransmux) {
      IsTransmux = other.IsTransmux;
    }
    if (other.HasBytesWritten) {
      BytesWritten = other.BytesWritten;
    }
    if (other.HasFramesWritten) {
      FramesWritten = other.FramesWritten;
    }
    if (other.HasMillisWritten) {
      MillisWritten = other.MillisWritten;
    }
    if (other.HasBpsCurrent) {
      BpsCurrent = other.BpsCurrent;
    }
    if (other.HasBpsAverage) {
      BpsAverage = other.BpsAverage;
    }
    if (other.HasBpsPeak) {
      BpsPeak = other.BpsPeak;
    }
    if (other.HasPercentComplete) {
      PercentComplete = other.PercentComplete;
    }
    if (other.HasEncodingFpsMax) {
      EncodingFpsMax = other.EncodingFpsMax;
    }
    if (other.HasEncodingFpsMin) {
      EncodingFpsMin = other.EncodingFpsMin;
    }
    if (other.HasEncodingFpsAvg) {
      EncodingFpsAvg = other.EncodingFpsAvg;
    }
    // Unknown fields from both sides are combined rather than replaced.
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void MergeFrom(pb::CodedInputStream input) {
    // ReadRawMessage drives InternalMergeFrom below; existing values persist unless the input
    // carries the same field.
    input.ReadRawMessage(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
    uint tag;
    // ReadTag returns 0 at the end of the input, which ends the loop; a field that appears more
    // than once keeps the last value read.
    while ((tag = input.ReadTag()) != 0) {
    switch(tag) {
        default:
          // Any tag not matched below, including a known field number sent with a different wire
          // type, is kept as an unknown field instead of raising an error.
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
          break;
        case 8: {
          // The int read is cast straight to MediaType without checking that it names a defined
          // member, so unlisted numbers are kept as they are.
          MediaType = (global::Pelberia.Vid.Sdk.Model.Media.MediaType) input.ReadEnum();
          break;
        }
        case 18: {
          // Assigning through the property marks presence; ReadString returns an empty string for
          // a zero-length value, so the setter's null check passes.
          Name = input.ReadString();
          break;
        }
        case 24: {
          // Presence is set even when the wire value is false, so HasIsTransmux becomes true.
          IsTransmux = input.ReadBool();
          break;
        }
        case 32: {
          // A varint read as a signed int64, matching wire type 0 in tag 32; the same holds for
          // tags 40 to 72 below.
          BytesWritten = input.ReadInt64();
          break;
        }
        case 40: {
          FramesWritten = input.ReadInt64();
          break;
        }
        case 48: {
          MillisWritten = input.ReadInt64();
          break;
        }
        case 56: {
          BpsCurrent = input.ReadInt64();
          break;
        }
        case 64: {
          BpsAverage = input.ReadInt64();
          break;
        }
        case 72: {
          BpsPeak = input.ReadInt64();
          break;
        }
        case 81: {
          // Read as a fixed eight-byte double, matching wire type 1 in tag 81; tags 89, 97 and 105
          // follow the same rule.
          PercentComplete = input.ReadDouble();
          break;
        }
        case 89: {
          EncodingFpsMax = input.ReadDouble();
          break;
        }
        case 97: {
          EncodingFpsMin = input.ReadDouble();
          break;
        }
        case 105: {
          EncodingFpsAvg = input.ReadDouble();
          break;
        }
      }
    }
  }
}

#endregion
}
#endregion Designer generated code
