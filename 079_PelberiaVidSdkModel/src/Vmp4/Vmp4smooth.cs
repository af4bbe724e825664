/*
 * Defines two protobuf message classes whose scalar fields each carry a presence bit, so a field
 * that was never set can be told apart from one set to its zero default. Parsing goes through the
 * static Parser or MergeFrom(CodedInputStream), which hands off to InternalMergeFrom to decode one
 * tag at a time. Writing goes through WriteTo, which hands off to InternalWriteTo, and
 * CalculateSize must report exactly the bytes InternalWriteTo emits. Tags the switch does not
 * recognize are kept in an UnknownFieldSet and written back out, so they survive a
 * read-modify-write round trip.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Pelberia.Vid.Sdk.Model.Vmp4 {
  /// <summary>
  /// Vmp4IndexVariantTimeInfo holds two optional int64 values, fields 1 and 2, both encoded as
  /// plain varints.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class Vmp4IndexVariantTimeInfo : pb::IMessage<Vmp4IndexVariantTimeInfo>, pb::IBufferMessage {
    /// <summary>
    /// The parser builds each instance through the parameterless constructor and then merges input
    /// into it, so a freshly parsed message starts with every presence bit clear.
    /// </summary>
    private static readonly pb::MessageParser<Vmp4IndexVariantTimeInfo> _parser = new pb::MessageParser<Vmp4IndexVariantTimeInfo>(() => new Vmp4IndexVariantTimeInfo());
    /// <summary>
    /// Stays null until an unrecognized tag is read or merged in, so each use either checks for
    /// null or goes through an UnknownFieldSet static helper.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    /// <summary>
    /// Bit 1 marks Timescale as set and bit 2 marks TsDelta; while a bit is clear, the getter
    /// returns 0 whatever the backing field holds.
    /// </summary>
    private int _hasBits0;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<Vmp4IndexVariantTimeInfo> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Index 14 is this message's position in the reflection file's list of message types, and
      // reflection and JSON formatting rely on it naming this type.
      get { return global::Pelberia.Vid.Sdk.Model.Vmp4.VidSdkModelVmp4Reflection.Descriptor.MessageTypes[14]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Vmp4IndexVariantTimeInfo() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Vmp4IndexVariantTimeInfo(Vmp4IndexVariantTimeInfo other) : this() {
      // Presence bits and raw backing values are copied together, so a value left behind by a
      // Clear call comes along too but stays hidden, because its bit is still clear.
      _hasBits0 = other._hasBits0;
      timescale_ = other.timescale_;
      tsDelta_ = other.tsDelta_;
      // The unknown set goes through UnknownFieldSet.Clone rather than plain assignment, so the
      // copy does not share the source's set object.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Vmp4IndexVariantTimeInfo Clone() {
      return new Vmp4IndexVariantTimeInfo(this);
    }

    /// <summary>Field number for the "timescale" field.</summary>
    public const int TimescaleFieldNumber = 1;
    private readonly static long TimescaleDefaultValue = 0L;

    private long timescale_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public long Timescale {
      // Example: after Timescale = 90000 and then ClearTimescale(), timescale_ still holds 90000,
      // but bit 1 is clear, so this getter returns 0.
      get { if ((_hasBits0 & 1) != 0) { return timescale_; } else { return TimescaleDefaultValue; } }
      set {
        // Even assigning 0 marks the field present, so it is then serialized as tag 8 plus one
        // zero byte, while an unset field is omitted entirely.
        _hasBits0 |= 1;
        timescale_ = value;
      }
    }
    /// <summary>Gets whether the "timescale" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasTimescale {
      get { return (_hasBits0 & 1) != 0; }
    }
    /// <summary>Clears the value of the "timescale" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearTimescale() {
      // Only the presence bit is dropped; the stored value is left in place and ignored from then
      // on.
      _hasBits0 &= ~1;
    }

    /// <summary>Field number for the "ts_delta" field.</summary>
    public const int TsDeltaFieldNumber = 2;
    private readonly static long TsDeltaDefaultValue = 0L;

    private long tsDelta_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public long TsDelta {
      // Works the same way as Timescale, but on bit 2.
      get { if ((_hasBits0 & 2) != 0) { return tsDelta_; } else { return TsDeltaDefaultValue; } }
      set {
        _hasBits0 |= 2;
        tsDelta_ = value;
      }
    }
    /// <summary>Gets whether the "ts_delta" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasTsDelta {
      get { return (_hasBits0 & 2) != 0; }
    }
    /// <summary>Clears the value of the "ts_delta" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearTsDelta() {
      _hasBits0 &= ~2;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      // The as cast gives null for null or for any other type, and the typed overload then returns
      // false.
      return Equals(other as Vmp4IndexVariantTimeInfo);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(Vmp4IndexVariantTimeInfo other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Values are compared through the getters, so presence itself is not compared: an unset
      // Timescale equals one explicitly set to 0, since both read as 0.
      if (Timescale != other.Timescale) return false;
      if (TsDelta != other.TsDelta) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      // Only set fields are mixed in, which still agrees with Equals: a field set to 0 contributes
      // 0L.GetHashCode(), which is 0, and XOR with 0 leaves the hash as it would be if the field
      // were unset.
      if (HasTimescale) hash ^= Timescale.GetHashCode();
      if (HasTsDelta) hash ^= TsDelta.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      // The JSON diagnostic form is also what the DebuggerDisplay attribute on the class shows.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // WriteRawMessage routes back into InternalWriteTo below through the IBufferMessage
      // interface.
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (HasTimescale) {
        // Tag 8 is (1 << 3) | 0, meaning field 1 with wire type 0 (varint); only set fields are
        // written.
        output.WriteRawTag(8);
        output.WriteInt64(Timescale);
      }
      if (HasTsDelta) {
        // Tag 16 is (2 << 3) | 0, meaning field 2 as a varint.
        output.WriteRawTag(16);
        output.WriteInt64(TsDelta);
      }
      if (_unknownFields != null) {
        // Unknown fields are appended after the known ones, in the order they were collected.
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (HasTimescale) {
        // Adds one tag byte plus the varint length. For example, Timescale 90000 is below 2^21, so
        // it needs 3 varint bytes and the field adds 4. Any negative value takes 10 varint bytes.
        size += 1 + pb::CodedOutputStream.ComputeInt64Size(Timescale);
      }
      if (HasTsDelta) {
        size += 1 + pb::CodedOutputStream.ComputeInt64Size(TsDelta);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(Vmp4IndexVariantTimeInfo other) {
      // A null source is a no-op rather than an error.
      if (other == null) {
        return;
      }
      // Only fields marked present in other overwrite this message; fields absent there keep their
      // current value and presence here.
      if (other.HasTimescale) {
        Timescale = other.Timescale;
      }
      if (other.HasTsDelta) {
        TsDelta = other.TsDelta;
      }
      // Unknown fields from both messages are combined rather than replaced.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // ReadRawMessage dispatches into InternalMergeFrom. Fields already set here keep their
      // values unless the input carries them again.
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input or of the current length-limited message, which
      // ends the loop.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Any other tag is stored as an unknown field rather than rejected. That includes
            // field 1 or 2 arriving with a wire type other than varint.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            // When a tag occurs more than once, each read overwrites the earlier value, so the
            // last one in the stream wins.
            Timescale = input.ReadInt64();
            break;
          }
          case 16: {
            TsDelta = input.ReadInt64();
            break;
          }
        }
      }
    }

  }

  /// <summary>
  /// Vmp4IndexFrame holds six optional scalars: a bool in field 1, an int64 in field 2 and int32
  /// values in fields 3 to 6. It handles presence, equality, merging and the wire format in the
  /// same way as the message above.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class Vmp4IndexFrame : pb::IMessage<Vmp4IndexFrame>, pb::IBufferMessage {
    private static readonly pb::MessageParser<Vmp4IndexFrame> _parser = new pb::MessageParser<Vmp4IndexFrame>(() => new Vmp4IndexFrame());
    private pb::UnknownFieldSet _unknownFields;
    /// <summary>
    /// Bits 1, 2, 4, 8, 16 and 32 mark IsKey, Ts, SegNumber, Position, Size and ShortNalPrefixCount
    /// as set, in that order.
    /// </summary>
    private int _hasBits0;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<Vmp4IndexFrame> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Index 15 is this type's position in the same reflection message list, directly after the
      // time-info message.
      get { return global::Pelberia.Vid.Sdk.Model.Vmp4.VidSdkModelVmp4Reflection.Descriptor.MessageTypes[15]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Vmp4IndexFrame() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Vmp4IndexFrame(Vmp4IndexFrame other) : this() {
      // Presence bits and raw values are copied together, so values hidden by a Clear call come
      // along but stay hidden.
      _hasBits0 = other._hasBits0;
      isKey_ = other.isKey_;
      ts_ = other.ts_;
      segNumber_ = other.segNumber_;
      position_ = other.position_;
      size_ = other.size_;
      shortNalPrefixCount_ = other.shortNalPrefixCount_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Vmp4IndexFrame Clone() {
      return new Vmp4IndexFrame(this);
    }

    /// <summary>Field number for the "is_key" field.</summary>
    public const int IsKeyFieldNumber = 1;
    private readonly static bool IsKeyDefaultValue = false;

    private bool isKey_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool IsKey {
      // While bit 1 is clear this returns false, even if isKey_ still holds true from before a
      // ClearIsKey call.
      get { if ((_hasBits0 & 1) != 0) { return isKey_; } else { return IsKeyDefaultValue; } }
      set {
        _hasBits0 |= 1;
        isKey_ = value;
      }
    }
    /// <summary>Gets whether the "is_key" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasIsKey {
      get { return (_hasBits0 & 1) != 0; }
    }
    /// <summary>Clears the value of the "is_key" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearIsKey() {
      _hasBits0 &= ~1;
    }

    /// <summary>Field number for the "ts" field.</summary>
    public const int TsFieldNumber = 2;
    private readonly static long TsDefaultValue = 0L;

    private long ts_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public long Ts {
      get { if ((_hasBits0 & 2) != 0) { return ts_; } else { return TsDefaultValue; } }
      set {
        // Assigning any value, 0 included, sets bit 2, so Ts is then written out.
        _hasBits0 |= 2;
        ts_ = value;
      }
    }
    /// <summary>Gets whether the "ts" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasTs {
      get { return (_hasBits0 & 2) != 0; }
    }
    /// <summary>Clears the value of the "ts" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearTs() {
      _hasBits0 &= ~2;
    }

    /// <summary>Field number for the "seg_number" field.</summary>
    public const int SegNumberFieldNumber = 3;
    private readonly static int SegNumberDefaultValue = 0;

    private int segNumber_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int SegNumber {
      // Presence for this field is bit 4; the unset default is 0.
      get { if ((_hasBits0 & 4) != 0) { return segNumber_; } else { return SegNumberDefaultValue; } }
      set {
        _hasBits0 |= 4;
        segNumber_ = value;
      }
    }
    /// <summary>Gets whether the "seg_number" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasSegNumber {
      get { return (_hasBits0 & 4) != 0; }
    }
    /// <summary>Clears the value of the "seg_number" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearSegNumber() {
      _hasBits0 &= ~4;
    }

    /// <summary>Field number for the "position" field.</summary>
    public const int PositionFieldNumber = 4;
    private readonly static int PositionDefaultValue = 0;

    private int position_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int Position {
      // Presence for this field is bit 8; the unset default is 0.
      get { if ((_hasBits0 & 8) != 0) { return position_; } else { return PositionDefaultValue; } }
      set {
        _hasBits0 |= 8;
        position_ = value;
      }
    }
    /// <summary>Gets whether the "position" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasPosition {
      get { return (_hasBits0 & 8) != 0; }
    }
    /// <summary>Clears the value of the "position" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearPosition() {
      _hasBits0 &= ~8;
    }

    /// <summary>Field number for the "size" field.</summary>
    public const int SizeFieldNumber = 5;
    private readonly static int SizeDefaultValue = 0;

    private int size_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int Size {
      // This is the stored field 5 and has nothing to do with CalculateSize, which measures the
      // encoded byte length of the whole message.
      get { if ((_hasBits0 & 16) != 0) { return size_; } else { return SizeDefaultValue; } }
      set {
        _hasBits0 |= 16;
        size_ = value;
      }
    }
    /// <summary>Gets whether the "size" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasSize {
      get { return (_hasBits0 & 16) != 0; }
    }
    /// <summary>Clears the value of the "size" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearSize() {
      _hasBits0 &= ~16;
    }

    /// <summary>Field number for the "short_nal_prefix_count" field.</summary>
    public const int ShortNalPrefixCountFieldNumber = 6;
    private readonly static int ShortNalPrefixCountDefaultValue = 0;

    private int shortNalPrefixCount_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int ShortNalPrefixCount {
      // Presence for this field is bit 32, the highest bit this class uses.
      get { if ((_hasBits0 & 32) != 0) { return shortNalPrefixCount_; } else { return ShortNalPrefixCountDefaultValue; } }
      set {
        _hasBits0 |= 32;
        shortNalPrefixCount_ = value;
      }
    }
    /// <summary>Gets whether the "short_nal_prefix_count" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasShortNalPrefixCount {
      get { return (_hasBits0 & 32) != 0; }
    }
    /// <summary>Clears the value of the "short_nal_prefix_count" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearShortNalPrefixCount() {
      // Clears bit 32 only; shortNalPrefixCount_ keeps its old value, which the getter then
      // ignores.
      _hasBits0 &= ~32;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as Vmp4IndexFrame);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(Vmp4IndexFrame other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Compared by value through the getters, so an unset IsKey equals one set to false.
      if (IsKey != other.IsKey) return false;
      if (Ts != other.Ts) return false;
      if (SegNumber != other.SegNumber) return false;
      if (Position != other.Position) return false;
      if (Size != other.Size) return false;
      if (ShortNalPrefixCount != other.ShortNalPrefixCount) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      // false hashes to 0 and true to 1, so a field explicitly set to false leaves the hash as if
      // it were unset, in line with Equals.
      if (HasIsKey) hash ^= IsKey.GetHashCode();
      if (HasTs) hash ^= Ts.GetHashCode();
      if (HasSegNumber) hash ^= SegNumber.GetHashCode();
      if (HasPosition) hash ^= Position.GetHashCode();
      if (HasSize) hash ^= Size.GetHashCode();
      if (HasShortNalPrefixCount) hash ^= ShortNalPrefixCount.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (HasIsKey) {
        // Tag 8 is field 1 as a varint; the bool goes out as a single byte, 0 or 1.
        output.WriteRawTag(8);
        output.WriteBool(IsKey);
      }
      if (HasTs) {
        output.WriteRawTag(16);
        output.WriteInt64(Ts);
      }
      if (HasSegNumber) {
        // Tags 24, 32, 40 and 48 are fields 3 to 6 shifted left by 3, each with wire type 0.
        output.WriteRawTag(24);
        // WriteInt32 sign-extends negative values to 64 bits, so a negative SegNumber costs 10
        // bytes on the wire.
        output.WriteInt32(SegNumber);
      }
      if (HasPosition) {
        output.WriteRawTag(32);
        output.WriteInt32(Position);
      }
      if (HasSize) {
        output.WriteRawTag(40);
        output.WriteInt32(Size);
      }
      if (HasShortNalPrefixCount) {
        output.WriteRawTag(48);
        output.WriteInt32(ShortNalPrefixCount);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (HasIsKey) {
        // A set bool always takes exactly 2 bytes: the tag byte and a one-byte value.
        size += 1 + 1;
      }
      if (HasTs) {
        size += 1 + pb::CodedOutputStream.ComputeInt64Size(Ts);
      }
      if (HasSegNumber) {
        // Example: SegNumber 300 is at least 128 and below 16384, so it needs 2 varint bytes and
        // the field adds 3.
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(SegNumber);
      }
      if (HasPosition) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Position);
      }
      if (HasSize) {
        // The local size is the running byte total, while Size is field 5's stored value; they are
        // unrelated.
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Size);
      }
      if (HasShortNalPrefixCount) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(ShortNalPrefixCount);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(Vmp4IndexFrame other) {
      // A null source is a no-op.
      if (other == null) {
        return;
      }
      // Each field is copied only if it is present in other, so absent fields keep this message's
      // values.
      if (other.HasIsKey) {
        IsKey = other.IsKey;
      }
      if (other.HasTs) {
        Ts = other.Ts;
      }
      if (other.HasSegNumber) {
        SegNumber = other.SegNumber;
      }
      if (other.HasPosition) {
        Position = other.Position;
      }
      if (other.HasSize) {
        Size = other.Size;
      }
      if (other.HasShortNalPrefixCount) {
        ShortNalPrefixCount = other.ShortNalPrefixCount;
      }
      // Unknown fields from both messages are combined.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // Loops until ReadTag returns 0 at the end of the input or of the enclosing length limit.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Any other tag, including a known field number with the wrong wire type, is kept as
            // an unknown field.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            // ReadBool treats any nonzero varint as true.
            IsKey = input.ReadBool();
            break;
          }
          case 16: {
            Ts = input.ReadInt64();
            break;
          }
          case 24: {
            // ReadInt32 reads a varint and keeps its low 32 bits, so a 10-byte sign-extended value
            // decodes back to the original negative int.
            SegNumber = input.ReadInt32();
            break;
          }
          case 32: {
            Position = input.ReadInt32();
            break;
          }
          case 40: {
            Size = input.ReadInt32();
            break;
          }
          case 48: {
            // If a tag repeats, each read overwrites the earlier one, so the last value in the
            // stream wins.
            ShortNalPrefixCount = input.ReadInt32();
            break;
          }
        }
      }
    }

  }

}

#endregion Designer generated code
