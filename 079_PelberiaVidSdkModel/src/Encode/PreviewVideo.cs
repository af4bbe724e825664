/*
 * Defines a protocol buffer message for a preview video stream with seven optional fields: a URL,
 * a preview type enum, stream and pixel format strings, width, height and packet size. A string
 * field counts as present when it is non-null. The enum and the three 64-bit fields share presence
 * bits in one integer, and each getter returns a default when its field is absent. Parsing runs
 * through Parser or MergeFrom into InternalMergeFrom, which dispatches on wire tags. Writing runs
 * through WriteTo into InternalWriteTo, which emits only present fields, and CalculateSize has to
 * mirror that output exactly.
 */
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;

namespace Pelberia.Vid.Sdk.Model.Encode {

	#region Messages
	[global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
	public sealed class PreviewVideo : pb::IMessage<PreviewVideo>, pb::IBufferMessage {
		/// <summary>
		/// Shared parser whose factory creates an empty instance, which InternalMergeFrom then
		/// fills from the input.
		/// </summary>
		private static readonly pb::MessageParser<PreviewVideo> _parser = new pb::MessageParser<PreviewVideo>(() => new PreviewVideo());
		/// <summary>
		/// Holds fields read under tags this class does not recognise. It stays null until the
		/// first such field is met, and its contents are written back out so a parse and
		/// re-serialise round trip keeps them.
		/// </summary>
		private pb::UnknownFieldSet _unknownFields;
		/// <summary>
		/// Presence bits for the non-string fields: 1 for Type, 2 for Width, 4 for Height and 8 for
		/// PacketSize. String fields do not use this mask; their presence is a non-null backing
		/// field.
		/// </summary>
		private int _hasBits0;

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public static pb::MessageParser<PreviewVideo> Parser { get { return _parser; } }

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public static pbr::MessageDescriptor Descriptor {
			// Selects the entry at index 7 of the message types listed by the reflection
			// descriptor.
			get { return global::Pelberia.Vid.Sdk.Model.Encode.VidSdkModelEncodeReflection.Descriptor.MessageTypes[7]; }
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		pbr::MessageDescriptor pb::IMessage.Descriptor {
			get { return Descriptor; }
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public PreviewVideo() {
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public PreviewVideo(PreviewVideo other) : this() {
			// Copying the mask along with the backing fields gives the copy exactly the same
			// presence state. Strings are immutable, so sharing their references is enough.
			_hasBits0 = other._hasBits0;
			url_ = other.url_;
			type_ = other.type_;
			streamFormat_ = other.streamFormat_;
			width_ = other.width_;
			height_ = other.height_;
			pixelFormat_ = other.pixelFormat_;
			packetSize_ = other.packetSize_;
			// The unknown field set is cloned rather than shared, so the copy does not hold the
			// source's set.
			_unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public PreviewVideo Clone() {
			return new PreviewVideo(this);
		}

		/// <summary>Field number for the "url" field.</summary>
		public const int UrlFieldNumber = 1;
		private readonly static string UrlDefaultValue = "";

		private string url_;
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public string Url {
			// An unset URL reads as the empty string, so a caller that must tell unset from empty
			// has to check HasUrl.
			get { return url_ ?? UrlDefaultValue; }
			set {
				// Null is rejected here, and ClearUrl is the way to unset the field. Assigning an
				// empty string still marks the field present, so it gets written.
				url_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
			}
		}
		/// <summary>Gets whether the url field is set</summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public bool HasUrl {
			get { return url_ != null; }
		}
		/// <summary>Clears the value of the url field</summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public void ClearUrl() {
			url_ = null;
		}

		/// <summary>Field number for the "type" field.</summary>
		public const int TypeFieldNumber = 2;
		private readonly static PreviewType TypeDefaultValue = PreviewType.UnknownPreviewType;

		private PreviewType type_;
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public PreviewType Type {
			// Returns the stored value only while bit 1 is set. Otherwise it returns
			// UnknownPreviewType, even if type_ still holds an earlier value after ClearType.
			get { if ((_hasBits0 & 1) != 0) { return type_; } else { return TypeDefaultValue; } }
			set {
				_hasBits0 |= 1;
				type_ = value;
			}
		}
		/// <summary>Gets whether the "type" field is set</summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public bool HasType {
			get { return (_hasBits0 & 1) != 0; }
		}
		/// <summary>Clears the value of the "type" field</summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public void ClearType() {
			// Only the presence bit is cleared. type_ keeps its last value, but the getter no
			// longer returns it.
			_hasBits0 &= ~1;
		}

		/// <summary>Field number for the "streamFormat" field.</summary>
		public const int StreamFormatFieldNumber = 3;
		private readonly static string StreamFormatDefaultValue = "";

		private string streamFormat_;
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public string StreamFormat {
			get { return streamFormat_ ?? StreamFormatDefaultValue; }
			set {
				streamFormat_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
			}
		}
		/// <summary>Gets whether the streamFormat field is set</summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public bool HasStreamFormat {
			get { return streamFormat_ != null; }
		}
		/// <summary>Clears the value of the streamFormat field</summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public void ClearStreamFormat() {
			streamFormat_ = null;
		}

		/// <summary>Field number for the "width" field.</summary>
		public const int WidthFieldNumber = 4;
		private readonly static long WidthDefaultValue = 0L;

		private long width_;
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public long Width {
			// An explicit width of 0 counts as present and is serialised. An unset width also
			// reads as 0 but is not written.
			get { if ((_hasBits0 & 2) != 0) { return width_; } else { return WidthDefaultValue; } }
			set {
				_hasBits0 |= 2;
				width_ = value;
			}
		}
		/// <summary>Gets whether the "width" field is set</summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public bool HasWidth {
			get { return (_hasBits0 & 2) != 0; }
		}
		/// <summary>Clears the value of the "width" field</summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public void ClearWidth() {
			// Like the other scalar Clear methods, this leaves width_ untouched and only drops bit
			// 2.
			_hasBits0 &= ~2;
		}

		/// <summary>Field number for the "height" field.</summary>
		public const int HeightFieldNumber = 5;
		private readonly static long HeightDefaultValue = 0L;

		private long height_;
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public long Height {
			// Bit 4 guards Height the same way bit 2 guards Width.
			get { if ((_hasBits0 & 4) != 0) { return height_; } else { return HeightDefaultValue; } }
			set {
				_hasBits0 |= 4;
				height_ = value;
			}
		}
		/// <summary>Gets whether the "height" field is set</summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public bool HasHeight {
			get { return (_hasBits0 & 4) != 0; }
		}
		/// <summary>Clears the value of the "height" field</summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public void ClearHeight() {
			_hasBits0 &= ~4;
		}

		/// <summary>Field number for the "pixelFormat" field.</summary>
		public const int PixelFormatFieldNumber = 6;
		private readonly static string PixelFormatDefaultValue = "";

		private string pixelFormat_;
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public string PixelFormat {
			get { return pixelFormat_ ?? PixelFormatDefaultValue; }
			set {
				pixelFormat_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
			}
		}
		/// <summary>Gets whether the pixelFormat field is set</summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public bool HasPixelFormat {
			get { return pixelFormat_ != null; }
		}
		/// <summary>Clears the value of the pixelFormat field</summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public void ClearPixelFormat() {
			pixelFormat_ = null;
		}

		/// <summary>Field number for the "packetSize" field.</summary>
		public const int PacketSizeFieldNumber = 7;
		private readonly static long PacketSizeDefaultValue = 0L;

		private long packetSize_;
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public long PacketSize {
			// Bit 8 is the highest presence bit this message uses.
			get { if ((_hasBits0 & 8) != 0) { return packetSize_; } else { return PacketSizeDefaultValue; } }
			set {
				_hasBits0 |= 8;
				packetSize_ = value;
			}
		}
		/// <summary>Gets whether the "packetSize" field is set</summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public bool HasPacketSize {
			get { return (_hasBits0 & 8) != 0; }
		}
		/// <summary>Clears the value of the "packetSize" field</summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public void ClearPacketSize() {
			_hasBits0 &= ~8;
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public override bool Equals(object other) {
			// Any object that is not a PreviewVideo becomes null through the cast, so it compares
			// unequal.
			return Equals(other as PreviewVideo);
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public bool Equals(PreviewVideo other) {
			if (ReferenceEquals(other, null)) {
				return false;
			}
			if (ReferenceEquals(other, this)) {
				return true;
			}
			// Fields are compared in field-number order through their getters, and the first
			// difference ends the check. The unknown field sets must also match.
			if (Url != other.Url) return false;
			if (Type != other.Type) return false;
			if (StreamFormat != other.StreamFormat) return false;
			if (Width != other.Width) return false;
			if (Height != other.Height) return false;
			if (PixelFormat != other.PixelFormat) return false;
			if (PacketSize != other.PacketSize) return false;
			return Equals(_unknownFields, other._unknownFields);
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public override int GetHashCode() {
			// Starts at 1 and XORs in the hash of each present field and of any unknown fields;
			// absent fields add nothing.
			int hash = 1;
			if (HasUrl) hash ^= Url.GetHashCode();
			if (HasType) hash ^= Type.GetHashCode();
			if (HasStreamFormat) hash ^= StreamFormat.GetHashCode();
			if (HasWidth) hash ^= Width.GetHashCode();
			if (HasHeight) hash ^= Height.GetHashCode();
			if (HasPixelFormat) hash ^= PixelFormat.GetHashCode();
			if (HasPacketSize) hash ^= PacketSize.GetHashCode();
			if (_unknownFields != null) {
				hash ^= _unknownFields.GetHashCode();
			}
			return hash;
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public override string ToString() {
			// Renders the message as diagnostic JSON text, which the DebuggerDisplay attribute on
			// the class also shows.
			return pb::JsonFormatter.ToDiagnosticString(this);
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public void WriteTo(pb::CodedOutputStream output) {
			// Hands the stream to the buffer-based path, which ends in InternalWriteTo.
			output.WriteRawMessage(this);
		}
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
			// Each tag is the field number shifted left three bits plus the wire type. For
			// example, 10 is field 1 with type 2 (length-delimited), 16 is field 2 with type 0
			// (varint), and 56 is field 7 with type 0.
			if (HasUrl) {
				output.WriteRawTag(10);
				output.WriteString(Url);
			}
			if (HasType) {
				output.WriteRawTag(16);
				output.WriteEnum((int) Type);
			}
			if (HasStreamFormat) {
				output.WriteRawTag(26);
				output.WriteString(StreamFormat);
			}
			if (HasWidth) {
				output.WriteRawTag(32);
				output.WriteInt64(Width);
			}
			if (HasHeight) {
				output.WriteRawTag(40);
				output.WriteInt64(Height);
			}
			if (HasPixelFormat) {
				output.WriteRawTag(50);
				output.WriteString(PixelFormat);
			}
			if (HasPacketSize) {
				output.WriteRawTag(56);
				output.WriteInt64(PacketSize);
			}
			// Unknown fields are appended after all known ones, whatever their position in the
			// original input.
			if (_unknownFields != null) {
				_unknownFields.WriteTo(ref output);
			}
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public int CalculateSize() {
			// The total must agree byte for byte with InternalWriteTo. Every tag here fits in one
			// varint byte, hence each "1 +". A Url of "abc" adds 1 tag byte + 1 length byte + 3
			// bytes = 5, and Width 1920 adds 1 + 2 varint bytes = 3. Any negative Int64 takes 10
			// varint bytes.
			int size = 0;
			if (HasUrl) {
				size += 1 + pb::CodedOutputStream.ComputeStringSize(Url);
			}
			if (HasType) {
				size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Type);
			}
			if (HasStreamFormat) {
				size += 1 + pb::CodedOutputStream.ComputeStringSize(StreamFormat);
			}
			if (HasWidth) {
				size += 1 + pb::CodedOutputStream.ComputeInt64Size(Width);
			}
			if (HasHeight) {
				size += 1 + pb::CodedOutputStream.ComputeInt64Size(Height);
			}
			if (HasPixelFormat) {
				size += 1 + pb::CodedOutputStream.ComputeStringSize(PixelFormat);
			}
			if (HasPacketSize) {
				size += 1 + pb::CodedOutputStream.ComputeInt64Size(PacketSize);
			}
			if (_unknownFields != null) {
				size += _unknownFields.CalculateSize();
			}
			return size;
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public void MergeFrom(PreviewVideo other) {
			// Merging from null leaves this message unchanged.
			if (other == null) {
				return;
			}
			// Only fields present in other are copied. Each one overwrites this message's value
			// and sets its presence, while fields absent in other are left as they were.
			if (other.HasUrl) {
				Url = other.Url;
			}
			if (other.HasType) {
				Type = other.Type;
			}
			if (other.HasStreamFormat) {
				StreamFormat = other.StreamFormat;
			}
			if (other.HasWidth) {
				Width = other.Width;
			}
			if (other.HasHeight) {
				Height = other.Height;
			}
			if (other.HasPixelFormat) {
				PixelFormat = other.PixelFormat;
			}
			if (other.HasPacketSize) {
				PacketSize = other.PacketSize;
			}
			// Unknown fields from other are added into this message's set.
			_unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public void MergeFrom(pb::CodedInputStream input) {
			// Reads from the stream through the buffer-based path into InternalMergeFrom.
			input.ReadRawMessage(this);
		}
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
			uint tag;
			// ReadTag returns 0 when there is no more input for this message, which ends the loop.
			while ((tag = input.ReadTag()) != 0) {
				switch (tag) {
					// An unrecognised tag is stored in the unknown field set instead of causing a
					// failure. This includes a known field number arriving with an unexpected wire
					// type, since that gives a different tag.
					default:
						_unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
						break;
					// If a field appears more than once, each case overwrites the earlier value,
					// so the last occurrence wins.
					case 10: {
						Url = input.ReadString();
						break;
					}
					case 16: {
						// An enum number that PreviewType does not define is still kept, as a cast
						// integer.
						Type = (global::Pelberia.Vid.Sdk.Model.Encode.PreviewType) input.ReadEnum();
						break;
					}
					case 26: {
						StreamFormat = input.ReadString();
						break;
					}
					case 32: {
						Width = input.ReadInt64();
						break;
					}
					case 40: {
						Height = input.ReadInt64();
						break;
					}
					case 50: {
						PixelFormat = input.ReadString();
						break;
					}
					case 56: {
						PacketSize = input.ReadInt64();
						break;
					}
				}
			}
		}
	}

	#endregion
}
