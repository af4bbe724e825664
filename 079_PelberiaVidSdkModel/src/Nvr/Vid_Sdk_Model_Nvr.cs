/*
 * Defines two protocol-buffer message types: Stream holds a list of string identifiers and a list
 * of StreamType values, and SwitchTrack holds two optional strings and an optional nested Output
 * message. Each type serializes its fields through WriteTo, reports the matching byte count
 * through CalculateSize, and reads fields back through MergeFrom on a CodedInputStream. That
 * reader loops over tags until the input ends. Tags it does not match are kept in _unknownFields
 * and written out again, so a parse-and-write round trip preserves them. Clone, Equals,
 * GetHashCode and MergeFrom all cover the same fields, and WriteTo and CalculateSize test the same
 * conditions so the computed size matches the bytes written.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;

namespace Pelberia.Vid.Sdk.Model.Nvr {

  #region Messages
  /// <summary>
  /// Holds two independent lists, one of strings and one of StreamType values; nothing in this type
  /// pairs the nth identifier with the nth type, and both lists keep insertion order and allow
  /// repeats.
  /// </summary>
  public sealed class Stream : pb::IMessage<Stream> {
    private static readonly pb::MessageParser<Stream> _parser = new pb::MessageParser<Stream>(() => new Stream());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public static pb::MessageParser<Stream> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public static pbr::MessageDescriptor Descriptor {
      // Looks the descriptor up by position in the file's message list, so the index must stay in
      // step with the order of message types in the reflection descriptor; SwitchTrack uses the
      // next slot.
      get { return global::Pelberia.Vid.Sdk.Model.Nvr.VidSdkModelNvrReflection.Descriptor.MessageTypes[4]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public Stream() {
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public Stream(Stream other) : this() {
      // Both lists are cloned so the copy and the source can be changed independently; the strings
      // and enum values inside them need no deeper copy.
      inputId_ = other.inputId_.Clone();
      streamType_ = other.streamType_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public Stream Clone() {
      return new Stream(this);
    }

    /// <summary>Field number for the "inputId" field.</summary>
    public const int InputIdFieldNumber = 1;
    /// <summary>
    /// Tag 10 is field 1 with wire type 2 (1 &lt;&lt; 3 | 2), the length-delimited form for
    /// strings; the codec writes this tag before every element.
    /// </summary>
    private static readonly pb::FieldCodec<string> _repeated_inputId_codec
        = pb::FieldCodec.ForString(10);
    private readonly pbc::RepeatedField<string> inputId_ = new pbc::RepeatedField<string>();
    [global::System.Diagnostics.DebuggerNonUserCode]
    public pbc::RepeatedField<string> InputId {
      get { return inputId_; }
    }

    /// <summary>Field number for the "streamType" field.</summary>
    public const int StreamTypeFieldNumber = 2;
    /// <summary>
    /// Tag 16 is field 2 with wire type 0 (2 &lt;&lt; 3 | 0), so WriteTo emits each enum value as
    /// its own tagged varint rather than as one packed block.
    /// </summary>
    private static readonly pb::FieldCodec<global::Pelberia.Vid.Sdk.Model.Nvr.StreamType> _repeated_streamType_codec
        = pb::FieldCodec.ForEnum(16, x => (int) x, x => (global::Pelberia.Vid.Sdk.Model.Nvr.StreamType) x);
    private readonly pbc::RepeatedField<global::Pelberia.Vid.Sdk.Model.Nvr.StreamType> streamType_ = new pbc::RepeatedField<global::Pelberia.Vid.Sdk.Model.Nvr.StreamType>();
    [global::System.Diagnostics.DebuggerNonUserCode]
    public pbc::RepeatedField<global::Pelberia.Vid.Sdk.Model.Nvr.StreamType> StreamType {
      get { return streamType_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public override bool Equals(object other) {
      return Equals(other as Stream);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public bool Equals(Stream other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Lists compare element by element and in order, so [Audio, Video] and [Video, Audio] are
      // not equal.
      if(!inputId_.Equals(other.inputId_)) return false;
      if(!streamType_.Equals(other.streamType_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public override int GetHashCode() {
      int hash = 1;
      hash ^= inputId_.GetHashCode();
      hash ^= streamType_.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public void WriteTo(pb::CodedOutputStream output) {
      inputId_.WriteTo(output, _repeated_inputId_codec);
      streamType_.WriteTo(output, _repeated_streamType_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public int CalculateSize() {
      int size = 0;
      size += inputId_.CalculateSize(_repeated_inputId_codec);
      size += streamType_.CalculateSize(_repeated_streamType_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public void MergeFrom(Stream other) {
      if (other == null) {
        return;
      }
      // Appends rather than replaces: merging a message whose inputId is [a] into one already
      // holding [a] leaves [a, a].
      inputId_.Add(other.inputId_);
      streamType_.Add(other.streamType_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop; a message with no fields
      // parses to two empty lists.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // Any tag not matched below, including fields this type does not declare, is kept
            // rather than dropped, so WriteTo can emit it again.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            inputId_.AddEntriesFrom(input, _repeated_inputId_codec);
            break;
          }
          // Field 2 is accepted in both encodings: tag 18 (2 << 3 | 2) carries a length-prefixed
          // run of packed varints, and tag 16 carries a single value. AddEntriesFrom handles
          // either, so input from a writer that packs enums still parses.
          case 18:
          case 16: {
            streamType_.AddEntriesFrom(input, _repeated_streamType_codec);
            break;
          }
        }
      }
    }

  }

  /// <summary>
  /// Unlike Stream, each field here tracks whether it was set, with null in the backing member
  /// meaning unset.
  /// </summary>
  public sealed class SwitchTrack : pb::IMessage<SwitchTrack> {
    private static readonly pb::MessageParser<SwitchTrack> _parser = new pb::MessageParser<SwitchTrack>(() => new SwitchTrack());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public static pb::MessageParser<SwitchTrack> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Pelberia.Vid.Sdk.Model.Nvr.VidSdkModelNvrReflection.Descriptor.MessageTypes[5]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public SwitchTrack() {
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public SwitchTrack(SwitchTrack other) : this() {
      inputIdAudio_ = other.inputIdAudio_;
      inputIdVideo_ = other.inputIdVideo_;
      // Output is deep-cloned so later changes to the copy's nested message do not reach the
      // source; an unset Output stays null.
      output_ = other.HasOutput ? other.output_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public SwitchTrack Clone() {
      return new SwitchTrack(this);
    }

    /// <summary>Field number for the "inputIdAudio" field.</summary>
    public const int InputIdAudioFieldNumber = 1;
    private readonly static string InputIdAudioDefaultValue = "";

    private string inputIdAudio_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public string InputIdAudio {
      // An unset field reads as the empty string, so callers that need to tell unset apart from
      // empty must check HasInputIdAudio.
      get { return inputIdAudio_ ?? InputIdAudioDefaultValue; }
      set {
        // Null is rejected here with an exception; ClearInputIdAudio is the only way to return the
        // field to unset.
        inputIdAudio_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }
    /// <summary>Gets whether the inputIdAudio field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    public bool HasInputIdAudio {
      get { return inputIdAudio_ != null; }
    }
    /// <summary>Clears the value of the inputIdAudio field</summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    public void ClearInputIdAudio() {
      inputIdAudio_ = null;
    }

    /// <summary>Field number for the "inputIdVideo" field.</summary>
    public const int InputIdVideoFieldNumber = 2;
    private readonly static string InputIdVideoDefaultValue = "";

    private string inputIdVideo_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public string InputIdVideo {
      get { return inputIdVideo_ ?? InputIdVideoDefaultValue; }
      set {
        inputIdVideo_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }
    /// <summary>Gets whether the inputIdVideo field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    public bool HasInputIdVideo {
      get { return inputIdVideo_ != null; }
    }
    /// <summary>Clears the value of the inputIdVideo field</summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    public void ClearInputIdVideo() {
      inputIdVideo_ = null;
    }

    /// <summary>Field number for the "output" field.</summary>
    public const int OutputFieldNumber = 3;
    private global::Pelberia.Vid.Sdk.Model.Nvr.Output output_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public global::Pelberia.Vid.Sdk.Model.Nvr.Output Output {
      get { return output_; }
      // There is no null check here, unlike the string setters, so assigning null has the same
      // effect as ClearOutput.
      set {
        output_ = value;
      }
    }
    /// <summary>Gets whether the output field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    public bool HasOutput {
      get { return output_ != null; }
    }
    /// <summary>Clears the value of the output field</summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    public void ClearOutput() {
      output_ = null;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public override bool Equals(object other) {
      return Equals(other as SwitchTrack);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public bool Equals(SwitchTrack other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Compares through the getters, so an unset string reads as the empty string in this
      // comparison.
      if (InputIdAudio != other.InputIdAudio) return false;
      if (InputIdVideo != other.InputIdVideo) return false;
      if (!object.Equals(Output, other.Output)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public override int GetHashCode() {
      int hash = 1;
      // Unset fields add nothing to the hash.
      if (HasInputIdAudio) hash ^= InputIdAudio.GetHashCode();
      if (HasInputIdVideo) hash ^= InputIdVideo.GetHashCode();
      if (HasOutput) hash ^= Output.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public void WriteTo(pb::CodedOutputStream output) {
      if (HasInputIdAudio) {
        // Tag 10 marks field 1 as a length-delimited string; fields 2 and 3 follow with 18 and 26
        // (3 << 3 | 2), and an unset field writes nothing.
        output.WriteRawTag(10);
        output.WriteString(InputIdAudio);
      }
      if (HasInputIdVideo) {
        output.WriteRawTag(18);
        output.WriteString(InputIdVideo);
      }
      if (HasOutput) {
        output.WriteRawTag(26);
        output.WriteMessage(Output);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public int CalculateSize() {
      int size = 0;
      if (HasInputIdAudio) {
        // Each tag costs one byte because it is below 128. ComputeStringSize adds the length
        // prefix and the UTF-8 bytes, so "cam1" costs 1 + 1 + 4 = 6 bytes.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(InputIdAudio);
      }
      if (HasInputIdVideo) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(InputIdVideo);
      }
      if (HasOutput) {
        // ComputeMessageSize counts the nested message's length prefix as well as its own
        // CalculateSize result.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Output);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public void MergeFrom(SwitchTrack other) {
      if (other == null) {
        return;
      }
      // Fields set in other overwrite the local values, and fields left unset there leave the
      // local values as they are.
      if (other.HasInputIdAudio) {
        InputIdAudio = other.InputIdAudio;
      }
      if (other.HasInputIdVideo) {
        InputIdVideo = other.InputIdVideo;
      }
      // Output is merged field by field instead of replaced. A fresh instance is created first
      // when none exists, so this message never shares the other's Output object.
      if (other.HasOutput) {
        if (!HasOutput) {
          Output = new global::Pelberia.Vid.Sdk.Model.Nvr.Output();
        }
        Output.MergeFrom(other.Output);
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            InputIdAudio = input.ReadString();
            break;
          }
          case 18: {
            InputIdVideo = input.ReadString();
            break;
          }
          case 26: {
            // If field 3 appears more than once in the input, each occurrence merges into the same
            // Output rather than replacing it.
            if (!HasOutput) {
              Output = new global::Pelberia.Vid.Sdk.Model.Nvr.Output();
            }
            input.ReadMessage(Output);
            break;
          }
        }
      }
    }

  }

  #endregion

}
#endregion Designer generated code
