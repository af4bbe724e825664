/*
 * Defines a protocol buffer message that bundles four optional sub-messages: process metrics,
 * machine metrics, input statistics and output statistics. Each sub-message is present when its
 * reference is non-null, so no presence bits are used and the getters can return null. Parsing and
 * merging create a sub-message on first use and then merge into it, so repeated occurrences of a
 * field are combined rather than replaced. Writing emits each present sub-message, length-prefixed
 * under its tag, and appends unknown fields at the end.
 */
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;

namespace Pelberia.Vid.Sdk.Model.Encode {

	#region Messages
	[global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
	public sealed class Stats : pb::IMessage<Stats>, pb::IBufferMessage {
		/// <summary>
		/// Shared parser that builds an empty Stats, which InternalMergeFrom then fills.
		/// </summary>
		private static readonly pb::MessageParser<Stats> _parser = new pb::MessageParser<Stats>(() => new Stats());
		/// <summary>
		/// Collects fields with unrecognised tags so they survive a parse and re-serialise round
		/// trip. It stays null until the first such field appears.
		/// </summary>
		private pb::UnknownFieldSet _unknownFields;

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public static pb::MessageParser<Stats> Parser { get { return _parser; } }

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public static pbr::MessageDescriptor Descriptor {
			// Takes the entry at index 8 of the reflection descriptor's message types, one after
			// the index 7 used by PreviewVideo.
			get { return global::Pelberia.Vid.Sdk.Model.Encode.VidSdkModelEncodeReflection.Descriptor.MessageTypes[8]; }
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		pbr::MessageDescriptor pb::IMessage.Descriptor {
			get { return Descriptor; }
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public Stats() {
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public Stats(Stats other) : this() {
			// Each present sub-message is copied through its own Clone, so the copy gets separate
			// instances. Absent sub-messages stay null.
			MetricsProcess = other.metricsProcess_ != null ? other.MetricsProcess.Clone() : null;
			MetricsMachine = other.metricsMachine_ != null ? other.MetricsMachine.Clone() : null;
			StatsInput = other.statsInput_ != null ? other.StatsInput.Clone() : null;
			StatsOutput = other.statsOutput_ != null ? other.StatsOutput.Clone() : null;
			_unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public Stats Clone() {
			return new Stats(this);
		}

		/// <summary>Field number for the "metrics_process" field.</summary>
		public const int MetricsProcessFieldNumber = 1;
		private global::Pelberia.Vid.Sdk.Model.System.MetricsProcess metricsProcess_;
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public global::Pelberia.Vid.Sdk.Model.System.MetricsProcess MetricsProcess {
			// Returns null when the field is absent; there is no default instance to fall back on.
			get { return metricsProcess_; }
			set {
				// Assigning null clears the field; this class has no separate Has or Clear member
				// for it.
				metricsProcess_ = value;
			}
		}

		/// <summary>Field number for the "metrics_machine" field.</summary>
		public const int MetricsMachineFieldNumber = 2;
		private global::Pelberia.Vid.Sdk.Model.System.MetricsMachine metricsMachine_;
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public global::Pelberia.Vid.Sdk.Model.System.MetricsMachine MetricsMachine {
			get { return metricsMachine_; }
			set {
				metricsMachine_ = value;
			}
		}

		/// <summary>Field number for the "stats_input" field.</summary>
		public const int StatsInputFieldNumber = 3;
		private global::Pelberia.Vid.Sdk.Model.Encode.StatsInput statsInput_;
		/// <summary>
		///  Metrics about our consumption of inputs
		/// </summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public global::Pelberia.Vid.Sdk.Model.Encode.StatsInput StatsInput {
			get { return statsInput_; }
			set {
				statsInput_ = value;
			}
		}

		/// <summary>Field number for the "stats_output" field.</summary>
		public const int StatsOutputFieldNumber = 4;
		private global::Pelberia.Vid.Sdk.Model.Encode.StatsOutput statsOutput_;
		/// <summary>
		///  Metrics about our production of encoded media
		/// </summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public global::Pelberia.Vid.Sdk.Model.Encode.StatsOutput StatsOutput {
			get { return statsOutput_; }
			set {
				statsOutput_ = value;
			}
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public override bool Equals(object other) {
			return Equals(other as Stats);
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public bool Equals(Stats other) {
			if (ReferenceEquals(other, null)) {
				return false;
			}
			if (ReferenceEquals(other, this)) {
				return true;
			}
			// object.Equals handles null on either side. Two absent sub-messages compare equal,
			// while an absent one and a present one do not.
			if (!object.Equals(MetricsProcess, other.MetricsProcess)) return false;
			if (!object.Equals(MetricsMachine, other.MetricsMachine)) return false;
			if (!object.Equals(StatsInput, other.StatsInput)) return false;
			if (!object.Equals(StatsOutput, other.StatsOutput)) return false;
			return Equals(_unknownFields, other._unknownFields);
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public override int GetHashCode() {
			// Starts at 1 and XORs in the hash of each non-null sub-message and of any unknown
			// fields.
			int hash = 1;
			if (metricsProcess_ != null) hash ^= MetricsProcess.GetHashCode();
			if (metricsMachine_ != null) hash ^= MetricsMachine.GetHashCode();
			if (statsInput_ != null) hash ^= StatsInput.GetHashCode();
			if (statsOutput_ != null) hash ^= StatsOutput.GetHashCode();
			if (_unknownFields != null) {
				hash ^= _unknownFields.GetHashCode();
			}
			return hash;
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public override string ToString() {
			return pb::JsonFormatter.ToDiagnosticString(this);
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public void WriteTo(pb::CodedOutputStream output) {
			output.WriteRawMessage(this);
		}
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
			// Tags 10, 18, 26 and 34 are fields 1 to 4 with wire type 2 (length-delimited).
			// WriteMessage writes each sub-message's length before its bytes.
			if (metricsProcess_ != null) {
				output.WriteRawTag(10);
				output.WriteMessage(MetricsProcess);
			}
			if (metricsMachine_ != null) {
				output.WriteRawTag(18);
				output.WriteMessage(MetricsMachine);
			}
			if (statsInput_ != null) {
				output.WriteRawTag(26);
				output.WriteMessage(StatsInput);
			}
			if (statsOutput_ != null) {
				output.WriteRawTag(34);
				output.WriteMessage(StatsOutput);
			}
			if (_unknownFields != null) {
				_unknownFields.WriteTo(ref output);
			}
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public int CalculateSize() {
			// Each present sub-message costs one tag byte plus the result of ComputeMessageSize,
			// which includes the length prefix. For example, a 5-byte sub-message adds 1 + 1 + 5 =
			// 7.
			int size = 0;
			if (metricsProcess_ != null) {
				size += 1 + pb::CodedOutputStream.ComputeMessageSize(MetricsProcess);
			}
			if (metricsMachine_ != null) {
				size += 1 + pb::CodedOutputStream.ComputeMessageSize(MetricsMachine);
			}
			if (statsInput_ != null) {
				size += 1 + pb::CodedOutputStream.ComputeMessageSize(StatsInput);
			}
			if (statsOutput_ != null) {
				size += 1 + pb::CodedOutputStream.ComputeMessageSize(StatsOutput);
			}
			if (_unknownFields != null) {
				size += _unknownFields.CalculateSize();
			}
			return size;
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
		public void MergeFrom(Stats other) {
			if (other == null) {
				return;
			}
			// A present sub-message in other is merged field by field into this one, creating an
			// empty instance first if needed. Values set here and absent in other survive.
			if (other.metricsProcess_ != null) {
				if (metricsProcess_ == null) {
					MetricsProcess = new global::Pelberia.Vid.Sdk.Model.System.MetricsProcess();
				}
				MetricsProcess.MergeFrom(other.MetricsProcess);
			}
			if (other.metricsMachine_ != null) {
				if (metricsMachine_ == null) {
					MetricsMachine = new global::Pelberia.Vid.Sdk.Model.System.MetricsMachine();
				}
				MetricsMachine.MergeFrom(other.MetricsMachine);
			}
			if (other.statsInput_ != null) {
				if (statsInput_ == null) {
					StatsInput = new global::Pelberia.Vid.Sdk.Model.Encode.StatsInput();
				}
				StatsInput.MergeFrom(other.StatsInput);
			}
			if (other.statsOutput_ != null) {
				if (statsOutput_ == null) {
					StatsOutput = new global::Pelberia.Vid.Sdk.Model.Encode.StatsOutput();
				}
				StatsOutput.MergeFrom(other.StatsOutput);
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
			// ReadTag returns 0 when there is no more input, which ends the loop.
			while ((tag = input.ReadTag()) != 0) {
				switch (tag) {
					default:
						// An unrecognised tag, including a known field number with an unexpected
						// wire type, is kept in the unknown field set.
						_unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
						break;
					case 10: {
						// Reuses any existing instance, so a field seen twice in the input is
						// merged into one sub-message rather than replaced by the later
						// occurrence.
						if (metricsProcess_ == null) {
							MetricsProcess = new global::Pelberia.Vid.Sdk.Model.System.MetricsProcess();
						}
						input.ReadMessage(MetricsProcess);
						break;
					}
					case 18: {
						if (metricsMachine_ == null) {
							MetricsMachine = new global::Pelberia.Vid.Sdk.Model.System.MetricsMachine();
						}
						input.ReadMessage(MetricsMachine);
						break;
					}
					case 26: {
						if (statsInput_ == null) {
							StatsInput = new global::Pelberia.Vid.Sdk.Model.Encode.StatsInput();
						}
						input.ReadMessage(StatsInput);
						break;
					}
					case 34: {
						if (statsOutput_ == null) {
							StatsOutput = new global::Pelberia.Vid.Sdk.Model.Encode.StatsOutput();
						}
						input.ReadMessage(StatsOutput);
						break;
					}
				}
			}
		}
	}

	#endregion
}
