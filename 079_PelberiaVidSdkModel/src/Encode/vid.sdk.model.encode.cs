#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Pelberia.Vid.Sdk.Model.Encode {
    /// <summary>Holder for reflection information generated from vid.sdk.model.encode.proto</summary>
    public static class VidSdkModelEncodeReflection {
        #region Descriptor
        /// <summary>File descriptor for vid.sdk.model.encode.proto</summary>
        public static pbr::FileDescriptor Descriptor {
            // Reading this property first runs the static constructor, so a caller never sees the
            // field before it has been set. Each call returns the same instance. If building the
            // descriptor threw, every later access fails with a TypeInitializationException
            // instead of returning null.
            get { return descriptor; }
        }
        /// <summary>
        /// Assigned only inside the static constructor and never again, so one descriptor instance
        /// is shared by every caller. The runtime runs a static constructor once and blocks other
        /// threads until it finishes, so this field needs no extra locking or volatile access.
        /// </summary>
        private static pbr::FileDescriptor descriptor;

        /// <summary>
        /// Runs once, on first use of the class, and all setup happens here. Order matters: the
        /// three dependency Descriptor properties are read while the argument list for
        /// FromGeneratedCode is built. That runs those classes' static constructors first, so the
        /// imported descriptors already exist when this one resolves references to their types.
        /// </summary>
        static VidSdkModelEncodeReflection() {
            // string.Concat joins the chunks with no separator, so the chunk breaks carry no
            // meaning and only the whole text is decoded. A single stray or missing character
            // makes Convert.FromBase64String throw FormatException, and the class then fails to
            // initialize. The decoded bytes are the serialized descriptor that FromGeneratedCode
            // parses, so they must describe the same enums, messages and fields that the type
            // table below names, in the same order.
            byte[] descriptorData = global::System.Convert.FromBase64String(
                string.Concat(
                  "Chp2aWQuc2RrLm1vZGVsLmVuY29kZS5wcm90bxIUc3luZXJneS5tb2RlbC5l",
                  "bmNvZGUaGnZpZC5zZGsubW9kZWwuY29tbW9uLnByb3RvGhl2aWQuc2RrLm1v",
                  "ZGVsLm1lZGlhLnByb3RvGhp2aWQuc2RrLm1vZGVsLnN5c3RlbS5wcm90byJB",
                  "CgdNZXRyaWNzEhkKEUNwdVBlcmNlbnRNYWNoaW5lGAEgASgBEhsKE01lbUdp",
                  "Z2FieXRlc01hY2hpbmUYAiABKAEixAIKBkRldmljZRINCgVJbmRleBgBIAEo",
                  "BRI0CgpEZXZpY2VUeXBlGAIgASgOMiAuc3luZXJneS5tb2RlbC5lbmNvZGUu",
                  "RGV2aWNlVHlwZRJGChNEZXZpY2VDYXB0dXJlU3lzdGVtGAMgASgOMikuc3lu",
                  "ZXJneS5tb2RlbC5lbmNvZGUuRGV2aWNlQ2FwdHVyZVN5c3RlbRJGChNEZXZp",
                  "Y2VBdXRob3JpemF0aW9uGAggASgLMikuc3luZXJneS5tb2RlbC5lbmNvZGUu",
                  "RGV2aWNlQXV0aG9yaXphdGlvbhIxCglNZWRpYVR5cGUYBCABKA4yHi5zeW5l",
                  "cmd5Lm1vZGVsLm1lZGlhLk1lZGlhVHlwZRIMCgROYW1lGAUgASgJEg8KB05h",
                  "bWVBbHQYBiABKAkSEwoLTmFtZURpc3BsYXkYByABKAkikwEKE0RldmljZUF1",
                  "dGhvcml6YXRpb24SOwoEVHlwZRgBIAEoDjItLnN5bmVyZ3kubW9kZWwuZW5j",
                  "b2RlLkRldmljZUF1dGhvcml6YXRpb25UeXBlEj8KBlN0YXR1cxgCIAEoDjIv",
                  "LnN5bmVyZ3kubW9kZWwuZW5jb2RlLkRldmljZUF1dGhvcml6YXRpb25TdGF0",
                  "dXMiZgoKRGV2aWNlTGlzdBIrCgVBdWRpbxgBIAMoCzIcLnN5bmVyZ3kubW9k",
                  "ZWwuZW5jb2RlLkRldmljZRIrCgVWaWRlbxgCIAMoCzIcLnN5bmVyZ3kubW9k",
                  "ZWwuZW5jb2RlLkRldmljZSKvBwoHT3B0aW9ucxINCgVJbnB1dBgBIAEoCRIX",
                  "Cg9PdXRwdXREaXJlY3RvcnkYAiABKAkSGAoQV29ya2luZ0RpcmVjdG9yeRgU",
                  "IAEoCRINCgVUaXRsZRgDIAEoCRIWCg5UcmFuc211eE1hc3RlchgEIAEoCBIV",
                  "Cg1IYXJkd2FyZUFjY2VsGAUgASgIEhQKDElzTGl2ZVN0cmVhbRgGIAEoCBIV",
                  "Cg1Jc0Ryb3BBbGxvd2VkGBggASgIEhQKDFJ0bXBMaXN0ZW5lchgHIAEoCBIX",
                  "Cg9QcmV2aWV3VXJsQXVkaW8YCCABKAkSFwoPUHJldmlld1VybFZpZGVvGBYg",
                  "ASgJEjcKDURldmljZURlZmF1bHQYCSABKA4yIC5zeW5lcmd5Lm1vZGVsLmVu",
                  "Y29kZS5EZXZpY2VUeXBlEjEKC0RldmljZUF1ZGlvGBIgASgLMhwuc3luZXJn",
                  "eS5tb2RlbC5lbmNvZGUuRGV2aWNlEjEKC0RldmljZVZpZGVvGBMgASgLMhwu",
                  "c3luZXJneS5tb2RlbC5lbmNvZGUuRGV2aWNlEhcKD1ZtcDRJbmRleENyZWF0",
                  "ZRgZIAEoCBIRCglWaWRlb09ubHkYGyABKAgSFQoNSGxzU2VnbWVudExlbhgc",
                  "IAEoBRIVCg1UcmFjZUludGVydmFsGB0gASgFEhMKC0ZpeFRzTWF4R2FwGB8g",
                  "ASgFEhIKClRodW1ibmFpbHMYICABKAUSEAoITG9nTGV2ZWwYDiABKAkSFwoP",
                  "UGFyZW50UHJvY2Vzc0lkGBUgASgFEg8KB1RpbWVvdXQYDyABKAUSFwoPVGhy",
                  "b3R0bGVNYWNoaW5lGBAgASgFEhcKD1Rocm90dGxlUHJvY2VzcxgRIAEoBRIS",
                  "CgpNYXhNaW51dGVzGBcgASgFEhUKDUdhbWVTdGFydFRpbWUYGiABKAMSDwoH",
                  "VmFyaWFudBgNIAEoCRI8Cg5WYXJpYW50c1ByZXNldBgKIAEoDjIkLnN5bmVy",
                  "Z3kubW9kZWwuZW5jb2RlLlZhcmlhbnRzUHJlc2V0EkUKE1ZhcmlhbnRzQ3Vz",
                  "dG9tVmlkZW8YCyADKAsyKC5zeW5lcmd5Lm1vZGVsLmVuY29kZS5WYXJpYW50",
                  "Q3VzdG9tVmlkZW8SRQoTVmFyaWFudHNDdXN0b21BdWRpbxgMIAMoCzIoLnN5",
                  "bmVyZ3kubW9kZWwuZW5jb2RlLlZhcmlhbnRDdXN0b21BdWRpbxIXCg9FeHRy",
                  "YUZGbXBlZ09wdHMYHiABKAkibwoHUHJldmlldxIxCgVBdWRpbxgBIAEoCzIi",
                  "LnN5bmVyZ3kubW9kZWwuZW5jb2RlLlByZXZpZXdBdWRpbxIxCgVWaWRlbxgC",
                  "IAEoCzIiLnN5bmVyZ3kubW9kZWwuZW5jb2RlLlByZXZpZXdWaWRlbyKcAQoM",
                  "UHJldmlld0F1ZGlvEgsKA1VybBgBIAEoCRIvCgRUeXBlGAIgASgOMiEuc3lu",
                  "ZXJneS5tb2RlbC5lbmNvZGUuUHJldmlld1R5cGUSFAoMU3RyZWFtRm9ybWF0",
                  "GAMgASgJEhAKCENoYW5uZWxzGAQgASgDEhIKClNhbXBsZVJhdGUYBSABKAMS",
                  "EgoKUGFja2V0U2l6ZRgGIAEoAyKqAQoMUHJldmlld1ZpZGVvEgsKA1VybBgB",
                  "IAEoCRIvCgRUeXBlGAIgASgOMiEuc3luZXJneS5tb2RlbC5lbmNvZGUuUHJl",
                  "dmlld1R5cGUSFAoMU3RyZWFtRm9ybWF0GAMgASgJEg0KBVdpZHRoGAQgASgD",
                  "Eg4KBkhlaWdodBgFIAEoAxITCgtQaXhlbEZvcm1hdBgGIAEoCRISCgpQYWNr",
                  "ZXRTaXplGAcgASgDIvEBCgVTdGF0cxI8Cg5NZXRyaWNzUHJvY2VzcxgBIAEo",
                  "CzIkLnN5bmVyZ3kubW9kZWwuc3lzdGVtLk1ldHJpY3NQcm9jZXNzEjwKDk1l",
                  "dHJpY3NNYWNoaW5lGAIgASgLMiQuc3luZXJneS5tb2RlbC5zeXN0ZW0uTWV0",
                  "cmljc01hY2hpbmUSNAoKU3RhdHNJbnB1dBgDIAEoCzIgLnN5bmVyZ3kubW9k",
                  "ZWwuZW5jb2RlLlN0YXRzSW5wdXQSNgoLU3RhdHNPdXRwdXQYBCABKAsyIS5z",
                  "eW5lcmd5Lm1vZGVsLmVuY29kZS5TdGF0c091dHB1dCJPCgpTdGF0c0lucHV0",
                  "EkEKEVN0YXRzSW5wdXRTdHJlYW1zGAEgAygLMiYuc3luZXJneS5tb2RlbC5l",
                  "bmNvZGUuU3RhdHNJbnB1dFN0cmVhbSJ/ChBTdGF0c0lucHV0U3RyZWFtEjEK",
                  "CU1lZGlhVHlwZRgBIAEoDjIeLnN5bmVyZ3kubW9kZWwubWVkaWEuTWVkaWFU",
                  "eXBlEhMKC1BhY2tldHNSZWFkGAIgASgDEhIKCkZyYW1lc1JlYWQYAyABKAMS",
                  "DwoHUXVhbGl0eRgEIAEoBSKAAQoLU3RhdHNPdXRwdXQSOQoNU3RhdHNWYXJp",
                  "YW50cxgBIAMoCzIiLnN5bmVyZ3kubW9kZWwuZW5jb2RlLlN0YXRzVmFyaWFu",
                  "dBIaChJWaWRlb0ZyYW1lc0Ryb3BwZWQYAiABKAMSGgoSQXVkaW9GcmFtZXNE",
                  "cm9wcGVkGAMgASgDIsECCgxTdGF0c1ZhcmlhbnQSMQoJTWVkaWFUeXBlGAEg",
                  "ASgOMh4uc3luZXJneS5tb2RlbC5tZWRpYS5NZWRpYVR5cGUSDAoETmFtZRgC",
                  "IAEoCRISCgpJc1RyYW5zbXV4GAMgASgIEhQKDEJ5dGVzV3JpdHRlbhgEIAEo",
                  "AxIVCg1GcmFtZXNXcml0dGVuGAUgASgDEhUKDU1pbGxpc1dyaXR0ZW4YBiAB",
                  "KAMSEgoKQnBzQ3VycmVudBgHIAEoAxISCgpCcHNBdmVyYWdlGAggASgDEg8K",
                  "B0Jwc1BlYWsYCSABKAMSFwoPUGVyY2VudENvbXBsZXRlGAogASgBEhYKDkVu",
                  "Y29kaW5nRnBzTWF4GAsgASgBEhYKDkVuY29kaW5nRnBzTWluGAwgASgBEhYK",
                  "DkVuY29kaW5nRnBzQXZnGA0gASgBIs4BChJWYXJpYW50Q3VzdG9tVmlkZW8S",
                  "EAoIVHJhbnNtdXgYASABKAgSDgoGTWFzdGVyGAIgASgIEg0KBVdpZHRoGAMg",
                  "ASgFEg4KBkhlaWdodBgEIAEoBRILCgNCcHMYBSABKAMSEgoKWDI2NFByZXNl",
                  "dBgGIAEoBRITCgtYMjY0UHJvZmlsZRgHIAEoBRIRCglYMjY0TGV2ZWwYCCAB",
                  "KAUSDwoHWDI2NENyZhgJIAEoBRILCgNGcHMYCiABKAUSEAoITTN1OFBhdGgY",
                  "CyABKAkiVQoSVmFyaWFudEN1c3RvbUF1ZGlvEhAKCFRyYW5zbXV4GAEgASgI",
                  "Eg4KBk1hc3RlchgCIAEoCBILCgNCcHMYAyABKAMSEAoITTN1OFBhdGgYBCAB",
                  "KAkiPgoORXZlbnRDb21wbGV0ZWQSLAoGUmVzdWx0GAEgASgLMhwuc3luZXJn",
                  "eS5tb2RlbC5jb21tb24uUmVzdWx0IjoKDEV2ZW50RXJyb3JlZBIqCgVFcnJv",
                  "chgBIAEoCzIbLnN5bmVyZ3kubW9kZWwuY29tbW9uLkVycm9yIjwKEEV2ZW50",
                  "RmlsZUNyZWF0ZWQSKAoERmlsZRgBIAEoCzIaLnN5bmVyZ3kubW9kZWwuc3lz",
                  "dGVtLkZpbGUiPQoRRXZlbnRGaWxlTW9kaWZpZWQSKAoERmlsZRgBIAEoCzIa",
                  "LnN5bmVyZ3kubW9kZWwuc3lzdGVtLkZpbGUiaQofRXZlbnREZXZpY2VBdXRo",
                  "b3JpemF0aW9uQ2hlY2tlZBJGChNEZXZpY2VBdXRob3JpemF0aW9uGAEgASgL",
                  "Mikuc3luZXJneS5tb2RlbC5lbmNvZGUuRGV2aWNlQXV0aG9yaXphdGlvbiI9",
                  "Cg9FdmVudFByb2dyZXNzZWQSKgoFU3RhdHMYASABKAsyGy5zeW5lcmd5Lm1v",
                  "ZGVsLmVuY29kZS5TdGF0cyKPAQoMRXZlbnRTdGFydGVkEj8KDVZpZGVvVmFy",
                  "aWFudHMYASADKAsyKC5zeW5lcmd5Lm1vZGVsLmVuY29kZS5WYXJpYW50Q3Vz",
                  "dG9tVmlkZW8SPgoMQXVkaW9WYXJpYW50GAIgASgLMiguc3luZXJneS5tb2Rl",
                  "bC5lbmNvZGUuVmFyaWFudEN1c3RvbUF1ZGlvIkUKE0V2ZW50UHJldmlld0Ny",
                  "ZWF0ZWQSLgoHUHJldmlldxgBIAEoCzIdLnN5bmVyZ3kubW9kZWwuZW5jb2Rl",
                  "LlByZXZpZXciOQoLRXZlbnRUcmFjZWQSKgoFVHJhY2UYASABKAsyGy5zeW5l",
                  "cmd5Lm1vZGVsLnN5c3RlbS5UcmFjZSpbChlEZXZpY2VBdXRob3JpemF0aW9u",
                  "U3RhdHVzEhIKDk5PVF9ERVRFUk1JTkVEEAASDgoKUkVTVFJJQ1RFRBABEgoK",
                  "BkRFTklFRBACEg4KCkFVVEhPUklaRUQQAypJChdEZXZpY2VBdXRob3JpemF0",
                  "aW9uVHlwZRIKCgZDQU1FUkEQARIOCgpNSUNST1BIT05FEAISEgoOU0NSRUVO",
                  "X0NBUFRVUkUQAyqBAQoTRGV2aWNlQ2FwdHVyZVN5c3RlbRIhCh1VTktOT1dO",
                  "X0RFVklDRV9DQVBUVVJFX1NZU1RFTRAAEgkKBURTSE9XEAESEAoMQVZGT1VO",
                  "REFUSU9OEAISCwoHR0RJR1JBQhADEgsKB1gxMUdSQUIQBBIQCgxWSURFTzRM",
                  "SU5VWDIQBSrBAQoKRGV2aWNlVHlwZRIkChNVTktOT1dOX0RFVklDRV9UWVBF",
                  "EAAaC4q1GAdVbmtub3duEhYKA0FKQRABGg2KtRgJQUpBIFUtVEFQEhoKCE1B",
                  "R0VXRUxMEAIaDIq1GAhNYWdld2VsbBIWCgZXRUJDQU0QAxoKirUYBldlYmNh",
                  "bRIlCg1TQ1JFRU5DQVBUVVJFEAQaEoq1GA5TY3JlZW4gQ2FwdHVyZRIaCghG",
                  "QUNFVElNRRAFGgyKtRgIRmFjZVRpbWUqSQoLUHJldmlld1R5cGUSGAoUVU5L",
                  "Tk9XTl9QUkVWSUVXX1RZUEUQABIHCgNaTVEQARIHCgNVRFAQAhIOCgpTSEFS",
                  "RURfTUVNEAMqnQIKDlZhcmlhbnRzUHJlc2V0EgwKCEJBU0VCQUxMEAESDgoK",
                  "QkFTS0VUQkFMTBACEg8KC01BU1RFUl9PTkxZEAMSCgoGSE9DS0VZEAQSGQoV",
                  "U01fQkFTS0VUQkFMTF9DQVBUVVJFEAUSEQoNTElWRV9CQVNFQkFMTBAGEg0K",
                  "CU9OTFlfNzIwcBAHEg0KCU9OTFlfNTc2cBAIEhYKEkJPVEhfNzIwcF9BTkRf",
                  "NTc2cBAJEhMKD05BVElWRV9BTkRfNzIwcBAKEhMKD05BVElWRV9BTkRfNTc2",
                  "cBALEgwKCEZPT1RCQUxMEAwSDwoLQjE0TV9tZWRpdW0QDRINCglCMThNX3Ns",
                  "b3cQDhIJCgVDUkYxOBAPEgkKBUNSRjE1EBBCH6oCHFN5bmVyZ3kuVmlkLlNk",
                  "ay5Nb2RlbC5FbmNvZGU="));
            // The second argument must hold the descriptor of each file the encoded data imports,
            // or name resolution fails at startup. In the type table, the enum array pairs the six
            // C# enums with the descriptor's enums by position, and null means the file declares
            // no extensions. Each message entry pairs a CLR type with its static Parser and its
            // field property names, again matched by position. Options, for example, lists 32
            // names that must keep that count and order. The four trailing nulls mean no oneofs,
            // nested enums, extensions or nested messages. Renaming a C# property without changing
            // its string here breaks the reflection accessors built from these names.
            descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
                new pbr::FileDescriptor[] { global::Pelberia.Vid.Sdk.Model.Common.VidSdkModelCommonReflection.Descriptor, global::Pelberia.Vid.Sdk.Model.Media.VidSdkModelMediaReflection.Descriptor, global::Pelberia.Vid.Sdk.Model.System.VidSdkModelSystemReflection.Descriptor, },
                new pbr::GeneratedClrTypeInfo(new[] {typeof(global::Pelberia.Vid.Sdk.Model.Encode.DeviceAuthorizationStatus), typeof(global::Pelberia.Vid.Sdk.Model.Encode.DeviceAuthorizationType), typeof(global::Pelberia.Vid.Sdk.Model.Encode.DeviceCaptureSystem), typeof(global::Pelberia.Vid.Sdk.Model.Encode.DeviceType), typeof(global::Pelberia.Vid.Sdk.Model.Encode.PreviewType), typeof(global::Pelberia.Vid.Sdk.Model.Encode.VariantsPreset), }, null, new pbr::GeneratedClrTypeInfo[] {
                    new pbr::GeneratedClrTypeInfo(typeof(global::Pelberia.Vid.Sdk.Model.Encode.Metrics), global::Pelberia.Vid.Sdk.Model.Encode.Metrics.Parser, new[]{ "CpuPercentMachine", "MemGigabytesMachine" }, null, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(global::Pelberia.Vid.Sdk.Model.Encode.Device), global::Pelberia.Vid.Sdk.Model.Encode.Device.Parser, new[]{ "Index", "DeviceType", "DeviceCaptureSystem", "DeviceAuthorization", "MediaType", "Name", "NameAlt", "NameDisplay" }, null, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(global::Pelberia.Vid.Sdk.Model.Encode.DeviceAuthorization), global::Pelberia.Vid.Sdk.Model.Encode.DeviceAuthorization.Parser, new[]{ "Type", "Status" }, null, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(global::Pelberia.Vid.Sdk.Model.Encode.DeviceList), global::Pelberia.Vid.Sdk.Model.Encode.DeviceList.Parser, new[]{ "Audio", "Video" }, null, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(global::Pelberia.Vid.Sdk.Model.Encode.Options), global::Pelberia.Vid.Sdk.Model.Encode.Options.Parser, new[]{ "Input", "OutputDirectory", "WorkingDirectory", "Title", "TransmuxMaster", "HardwareAccel", "IsLiveStream", "IsDropAllowed", "RtmpListener", "PreviewUrlAudio", "PreviewUrlVideo", "DeviceDefault", "DeviceAudio", "DeviceVideo", "Vmp4IndexCreate", "VideoOnly", "HlsSegmentLen", "TraceInterval", "FixTsMaxGap", "Thumbnails", "LogLevel", "ParentProcessId", "Timeout", "ThrottleMachine", "ThrottleProcess", "MaxMinutes", "GameStartTime", "Variant", "VariantsPreset", "VariantsCustomVideo", "VariantsCustomAudio", "ExtraFFmpegOpts" }, null, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(global::Pelberia.Vid.Sdk.Model.Encode.Preview), global::Pelberia.Vid.Sdk.Model.Encode.Preview.Parser, new[]{ "Audio", "Video" }, null, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(global::Pelberia.Vid.Sdk.Model.Encode.PreviewAudio), global::Pelberia.Vid.Sdk.Model.Encode.PreviewAudio.Parser, new[]{ "Url", "Type", "StreamFormat", "Channels", "SampleRate", "PacketSize" }, null, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(global::Pelberia.Vid.Sdk.Model.Encode.PreviewVideo), global::Pelberia.Vid.Sdk.Model.Encode.PreviewVideo.Parser, new[]{ "Url", "Type", "StreamFormat", "Width", "Height", "PixelFormat", "PacketSize" }, null, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(global::Pelberia.Vid.Sdk.Model.Encode.Stats), global::Pelberia.Vid.Sdk.Model.Encode.Stats.Parser, new[]{ "MetricsProcess", "MetricsMachine", "StatsInput", "StatsOutput" }, null, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(global::Pelberia.Vid.Sdk.Model.Encode.StatsInput), global::Pelberia.Vid.Sdk.Model.Encode.StatsInput.Parser, new[]{ "StatsInputStreams" }, null, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(global::Pelberia.Vid.Sdk.Model.Encode.StatsInputStream), global::Pelberia.Vid.Sdk.Model.Encode.StatsInputStream.Parser, new[]{ "MediaType", "PacketsRead", "FramesRead", "Quality" }, null, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(global::Pelberia.Vid.Sdk.Model.Encode.StatsOutput), global::Pelberia.Vid.Sdk.Model.Encode.StatsOutput.Parser, new[]{ "StatsVariants", "VideoFramesDropped", "AudioFramesDropped" }, null, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(global::Pelberia.Vid.Sdk.Model.Encode.StatsVariant), global::Pelberia.Vid.Sdk.Model.Encode.StatsVariant.Parser, new[]{ "MediaType", "Name", "IsTransmux", "BytesWritten", "FramesWritten", "MillisWritten", "BpsCurrent", "BpsAverage", "BpsPeak", "PercentComplete", "EncodingFpsMax", "EncodingFpsMin", "EncodingFpsAvg" }, null, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(global::Pelberia.Vid.Sdk.Model.Encode.VariantCustomVideo), global::Pelberia.Vid.Sdk.Model.Encode.VariantCustomVideo.Parser, new[]{ "Transmux", "Master", "Width", "Height", "Bps", "X264Preset", "X264Profile", "X264Level", "X264Crf", "Fps", "M3U8Path" }, null, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(global::Pelberia.Vid.Sdk.Model.Encode.VariantCustomAudio), global::Pelberia.Vid.Sdk.Model.Encode.VariantCustomAudio.Parser, new[]{ "Transmux", "Master", "Bps", "M3U8Path" }, null, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(global::Pelberia.Vid.Sdk.Model.Encode.EventCompleted), global::Pelberia.Vid.Sdk.Model.Encode.EventCompleted.Parser, new[]{ "Result" }, null, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(global::Pelberia.Vid.Sdk.Model.Encode.EventErrored), global::Pelberia.Vid.Sdk.Model.Encode.EventErrored.Parser, new[]{ "Error" }, null, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(global::Pelberia.Vid.Sdk.Model.Encode.EventFileCreated), global::Pelberia.Vid.Sdk.Model.Encode.EventFileCreated.Parser, new[]{ "File" }, null, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(global::Pelberia.Vid.Sdk.Model.Encode.EventFileModified), global::Pelberia.Vid.Sdk.Model.Encode.EventFileModified.Parser, new[]{ "File" }, null, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(global::Pelberia.Vid.Sdk.Model.Encode.EventDeviceAuthorizationChecked), global::Pelberia.Vid.Sdk.Model.Encode.EventDeviceAuthorizationChecked.Parser, new[]{ "DeviceAuthorization" }, null, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(global::Pelberia.Vid.Sdk.Model.Encode.EventProgressed), global::Pelberia.Vid.Sdk.Model.Encode.EventProgressed.Parser, new[]{ "Stats" }, null, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(global::Pelberia.Vid.Sdk.Model.Encode.EventStarted), global::Pelberia.Vid.Sdk.Model.Encode.EventStarted.Parser, new[]{ "VideoVariants", "AudioVariant" }, null, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(global::Pelberia.Vid.Sdk.Model.Encode.EventPreviewCreated), global::Pelberia.Vid.Sdk.Model.Encode.EventPreviewCreated.Parser, new[]{ "Preview" }, null, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(global::Pelberia.Vid.Sdk.Model.Encode.EventTraced), global::Pelberia.Vid.Sdk.Model.Encode.EventTraced.Parser, new[]{ "Trace" }, null, null, null, null)
                }));
        }
        #endregion
    }
}

#endregion Designer generated code
