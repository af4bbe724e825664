/*
 * Parses HLS playlist text into master or media playlist objects, and writes them back through a
 * template-driven serializer. Deserialize walks the lines once, and the first tag that belongs to
 * one playlist kind fixes the kind. It hands attribute lists to ParseDictionary, and the Parse
 * helpers convert or unquote the raw values. Segment start times are accumulated in reading order,
 * so each start depends on every earlier segment. Serialize needs templates loaded by the
 * constructor, and it re-parses its own output with Deserialize before returning it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Pelberia.Media.Formats.Common;

namespace Pelberia.Media.Formats.HLS
{
	public class HLSSerializer
	{
		/// <summary>
		/// Stays null when no template text could be found; only Serialize uses it, so parsing
		/// works without it.
		/// </summary>
		private readonly TemplatedTextSerializer _templatedSerializer;

		/// <summary>
		/// A null argument falls back to the embedded default template resource. If that resource
		/// is also missing, no templated serializer is built and Serialize throws when called.
		/// </summary>
		public HLSSerializer(string? templatesConfig = null)
		{
			if (templatesConfig == null)
			{
				templatesConfig = ResourceReader.ReadResource("Synergy.Media.Formats.HLS.DefaultTemplates.HLSDefaultSerializationTemplates.txt");
			}

			if (templatesConfig != null)
			{
				// Left empty, so no type is given a custom conversion to text.
				var customTransformations = new Dictionary<Type, Func<object, string>>();

				_templatedSerializer = new TemplatedTextSerializer(templatesConfig, customTransformations);
			}
		}

		/// <summary>
		/// Matches KEY=value pairs. Keys are uppercase letters, digits and hyphens; a value is
		/// either a double-quoted run, kept with its quotes, or text up to the next comma or
		/// newline. The 500 ms timeout makes a runaway match throw, and Deserialize reports that as
		/// a parse error.
		/// </summary>
		private static readonly Regex _dictRegex = new Regex("([A-Z0-9-]+)=((\"[^\"]*?\")|[^,\\n]+)", RegexOptions.None, TimeSpan.FromMilliseconds(500));
		/// <summary>
		/// Picks width and height out of values such as 1280x720.
		/// </summary>
		private static readonly Regex _resolutionRegex = new Regex("([0-9]+)x([0-9]+)", RegexOptions.None, TimeSpan.FromMilliseconds(500));

		/// <summary>
		/// Any failure, including one raised inside the helpers, comes out as an ArgumentException
		/// carrying the index of the line being read.
		/// </summary>
		public HLSPlaylist Deserialize(string content)
		{
			// Removing carriage returns lets CRLF and LF input split the same way on newline
			// alone.
			content = content.Replace("\r", "");
			var lines = content.Split('\n');

			HLSPlaylistType? playlistType = null;

			int version = 0;
			HLSStart? hlsStart = null;
			HLSMasterPlaylist? master = null;
			HLSMediaPlaylist? media = null;

			var lineNumber = 0;

			try
			{
				if (lines.Length == 0)
				{
					throw new ArgumentException("Empty playlist");
				}

				// The first line must equal the header tag exactly, so leading whitespace or
				// trailing text fails.
				if (lines[0] != HLSConstants.TAG_EXT3MU)
				{
					throw new ArgumentException(HLSConstants.TAG_EXT3MU + " not found at start of playlist.");
				}

				// Running start time for the next segment, and a pending discontinuity flag; both
				// carry across lines until the next EXTINF consumes them.
				TimeSpan currentStartTime = TimeSpan.Zero;
				bool hasDiscontinuityMark = false;

				// lineNumber is shared with the catch block. Branches that read a following line
				// advance it themselves, so the loop skips those lines.
				for (lineNumber = 1; lineNumber < lines.Length; lineNumber++)
				{
					var line = lines[lineNumber];

					if (line.StartsWith(HLSConstants.TAG_EXT_X_VERSION, StringComparison.Ordinal))
					{
						// TryParse writes 0 on failure, so a malformed version quietly becomes 0,
						// while a malformed target duration or media sequence throws.
						int.TryParse(GetStringAfter(line, HLSConstants.TAG_EXT_X_VERSION), NumberStyles.Integer, CultureInfo.InvariantCulture, out version);
					}
					else if (line.StartsWith(HLSConstants.TAG_EXT_X_START, StringComparison.Ordinal))
					{
						var startInfo = GetStringAfter(line, HLSConstants.TAG_EXT_X_START);
						// ParseHLSStart returns null when TIME-OFFSET is missing or unparsable,
						// and that becomes an error here. A later start tag replaces an earlier
						// one.
						hlsStart = ParseHLSStart(startInfo);
						if (hlsStart == null)
						{
							throw new ArgumentException("Invalid " + HLSConstants.TAG_EXT_X_START + ".");
						}
					}
					else if (line.StartsWith(HLSConstants.TAG_EXT_X_MEDIA, StringComparison.Ordinal))
					{
						// The first tag that belongs to one kind fixes playlistType, and a tag of
						// the other kind throws. For example, EXT-X-TARGETDURATION followed by
						// EXT-X-MEDIA fails on the second of those lines.
						if (playlistType == HLSPlaylistType.Media)
						{
							throw new ArgumentException("Media playlist can't contain tag " + HLSConstants.TAG_EXT_X_MEDIA + ".");
						}
						else
						{
							playlistType = HLSPlaylistType.Master;
						}

						// The playlist object is created by whichever tag first needs it, so tags
						// of one kind accumulate into a single instance.
						if (master == null)
						{
							master = new HLSMasterPlaylist();
						}

						var mediaInfo = GetStringAfter(line, HLSConstants.TAG_EXT_X_MEDIA);
						master.Medias.Add(ParseMedia(mediaInfo));
					}
					else if (line.StartsWith(HLSConstants.TAG_EXT_X_STREAM_INF, StringComparison.Ordinal))
					{
						if (playlistType == HLSPlaylistType.Media)
						{
							throw new ArgumentException("Media playlist can't contain tag " + HLSConstants.TAG_EXT_X_STREAM_INF + ".");
						}
						else
						{
							playlistType = HLSPlaylistType.Master;
						}

						if (master == null)
						{
							master = new HLSMasterPlaylist();
						}

						// The variant URI is the line right after the tag, so a tag on the last
						// line has none.
						if (lines.Length <= lineNumber + 1)
						{
							throw new ArgumentException("Missing URI for variant: " + line + ".");
						}

						// Consuming the URI line here keeps the loop from reading it as an
						// untagged line, which would throw.
						lineNumber++;
						var nextLine = lines[lineNumber];

						var variantInfo = GetStringAfter(line, HLSConstants.TAG_EXT_X_STREAM_INF);
						// The next line is taken as the URI as it stands, even when it starts with
						// #; only a blank one is rejected below.
						var variant = ParseVariant(nextLine, variantInfo);

						if (string.IsNullOrWhiteSpace(variant.Uri))
						{
							throw new ArgumentException("Missing URI for variant: " + line + ".");
						}

						master.Variants.Add(variant);
					}
					else if (line.StartsWith(HLSConstants.TAG_EXT_X_SESSION_DATA, StringComparison.Ordinal))
					{
						if (playlistType == HLSPlaylistType.Media)
						{
							throw new ArgumentException("Media playlist can't contain tag " + HLSConstants.TAG_EXT_X_SESSION_DATA + ".");
						}
						else
						{
							playlistType = HLSPlaylistType.Master;
						}

						if (master == null)
						{
							master = new HLSMasterPlaylist();
						}

						var sessionDataInfo = GetStringAfter(line, HLSConstants.TAG_EXT_X_SESSION_DATA);
						var sessionDataEntry = ParseSessionData(sessionDataInfo);
						// Entries are kept in the order their tags appear.
						master.SessionData.Add(sessionDataEntry);
					}
					else if (line.StartsWith(HLSConstants.TAG_EXT_X_TARGETDURATION, StringComparison.Ordinal))
					{
						if (playlistType == HLSPlaylistType.Master)
						{
							throw new ArgumentException("Master playlist can't contain tag " + HLSConstants.TAG_EXT_X_TARGETDURATION + ".");
						}
						else
						{
							playlistType = HLSPlaylistType.Media;
						}

						if (media == null)
						{
							media = new HLSMediaPlaylist();
						}

						int tdur;
						if (int.TryParse(GetStringAfter(line, HLSConstants.TAG_EXT_X_TARGETDURATION), NumberStyles.Integer, CultureInfo.InvariantCulture, out tdur))
						{
							// Each later target duration tag overwrites the earlier value.
							media.TargetDuration = tdur;
						}
						else
						{
							throw new ArgumentException("Invalid target duration: " + line + ".");
						}
					}
					else if (line.StartsWith(HLSConstants.TAG_EXT_X_MEDIA_SEQUENCE, StringComparison.Ordinal))
					{
						if (playlistType == HLSPlaylistType.Master)
						{
							throw new ArgumentException("Master playlist can't contain tag " + HLSConstants.TAG_EXT_X_MEDIA_SEQUENCE + ".");
						}
						else
						{
							playlistType = HLSPlaylistType.Media;
						}

						if (media == null)
						{
							media = new HLSMediaPlaylist();
						}

						int msq;
						if (int.TryParse(GetStringAfter(line, HLSConstants.TAG_EXT_X_MEDIA_SEQUENCE), NumberStyles.Integer, CultureInfo.InvariantCulture, out msq))
						{
							media.MediaSequence = msq;
						}
						else
						{
							throw new ArgumentException("Invalid media sequence: " + line + ".");
						}
					}
					else if (line.StartsWith(HLSConstants.TAG_EXT_X_PLAYLIST_TYPE, StringComparison.Ordinal))
					{
						if (playlistType == HLSPlaylistType.Master)
						{
							throw new ArgumentException("Master playlist can't contain tag " + HLSConstants.TAG_EXT_X_PLAYLIST_TYPE + ".");
						}
						else
						{
							playlistType = HLSPlaylistType.Media;
						}

						if (media == null)
						{
							media = new HLSMediaPlaylist();
						}

						var value = GetStringAfter(line, HLSConstants.TAG_EXT_X_PLAYLIST_TYPE);
						// A value other than the two known ones leaves MediaPlaylistType unchanged
						// instead of throwing.
						if (value == HLSConstants.TAGVALUE_EXT_X_PLAYLIST_TYPE_VOD)
						{
							media.MediaPlaylistType = HLSMediaPlaylistType.VOD;
						}
						else if (value == HLSConstants.TAGVALUE_EXT_X_PLAYLIST_TYPE_EVENT)
						{
							media.MediaPlaylistType = HLSMediaPlaylistType.Event;
						}
					}
					else if (line.StartsWith(HLSConstants.TAG_EXT_X_ENDLIST, StringComparison.Ordinal))
					{
						if (playlistType == HLSPlaylistType.Master)
						{
							throw new ArgumentException("Master playlist can't contain tag " + HLSConstants.TAG_EXT_X_ENDLIST + ".");
						}
						else
						{
							playlistType = HLSPlaylistType.Media;
						}

						if (media == null)
						{
							media = new HLSMediaPlaylist();
						}

						media.IsFinal = true;
					}
					else if (line.StartsWith(HLSConstants.TAG_EXT_X_DISCONTINUITY, StringComparison.Ordinal) && string.IsNullOrWhiteSpace(GetStringAfter(line, HLSConstants.TAG_EXT_X_DISCONTINUITY)))
					{
						// This branch runs only when nothing but whitespace follows the tag. Other
						// lines sharing the prefix fall through to the later checks.
						if (playlistType == HLSPlaylistType.Master)
						{
							throw new ArgumentException("Master playlist can't contain tag " + HLSConstants.TAG_EXT_X_DISCONTINUITY + ".");
						}
						else
						{
							playlistType = HLSPlaylistType.Media;
						}

						if (media == null)
						{
							media = new HLSMediaPlaylist();
						}

						// The mark waits for the next EXTINF, so it flags the segment that
						// follows; several marks in a row still flag only that one segment.
						hasDiscontinuityMark = true;
					}
					else if (line.StartsWith(HLSConstants.TAG_EXTINF, StringComparison.Ordinal))
					{
						if (playlistType == HLSPlaylistType.Master)
						{
							throw new ArgumentException("Master playlist can't contain tag " + HLSConstants.TAG_EXTINF + ".");
						}
						else
						{
							playlistType = HLSPlaylistType.Media;
						}

						if (media == null)
						{
							media = new HLSMediaPlaylist();
						}

						// An EXTINF line needs at least one more line after it for the segment
						// URI.
						if (lines.Length <= lineNumber + 1)
						{
							throw new ArgumentException("Can't find URI for segment: " + line);
						}

						var segmentInfo = GetStringAfter(line, HLSConstants.TAG_EXTINF);
						lineNumber++;
						var nextLine = lines[lineNumber];

						int? bitrate = null;
						// An optional EXT-X-BITRATE line between EXTINF and the URI is consumed
						// here. A trailing comma is trimmed, and an unparsable value gives a null
						// bitrate instead of an error.
						if (nextLine.StartsWith(HLSConstants.TAG_EXT_X_BITRATE, StringComparison.Ordinal))
						{
							if (int.TryParse(GetStringAfter(nextLine, HLSConstants.TAG_EXT_X_BITRATE).TrimEnd(','), NumberStyles.Integer, CultureInfo.InvariantCulture, out var bitrateNumber))
							{
								bitrate = bitrateNumber;
							}
							else
							{
								bitrate = null;
							}
							lineNumber++;
						}

						// lineNumber now points at the URI line, whether or not a bitrate line was
						// skipped.
						var nextNextLine = lines[lineNumber];

						var segment = ParseSegment(nextNextLine, segmentInfo);

						// Start times are cumulative. Durations of 4, 4 and 2.5 s give starts of
						// 0, 4 and 8 s, and TotalDuration is updated after each segment, ending at
						// 10.5 s.
						segment.StartTime = currentStartTime;
						currentStartTime += segment.Duration;
						media.TotalDuration = currentStartTime;

						segment.Bitrate = bitrate;
						if (hasDiscontinuityMark)
						{
							segment.IsDiscontinuity = true;
							// Cleared so that only the first segment after the mark is flagged.
							hasDiscontinuityMark = false;
						}

						media.Segments.Add(segment);
					}
					else if (!string.IsNullOrWhiteSpace(line) && !line.StartsWith("#", StringComparison.Ordinal))
					{
						throw new ArgumentException("Can't parse line: " + line);
					}
				}

				// If no kind-specific tag appeared, playlistType is null, the media branch is
				// chosen, and media was never created. That raises the error below, so the Value
				// read after it cannot fail.
				var result = (playlistType == HLSPlaylistType.Master ? master : (HLSPlaylist?)media);

				if (result == null)
				{
					throw new ArgumentException("Reached end of input and failed to parse as either media or master playlist.");
				}

				// Start and version apply to either kind, so they are attached after the loop
				// instead of while parsing.
				result.Start = hlsStart;
				result.Version = version;

				result.PlaylistType = playlistType.Value;

				// Content keeps the text with carriage returns already removed, not the exact
				// input.
				result.Content = content;

				return result;
			}
			catch (Exception e)
			{
				// lineNumber is the zero-based index into lines, so a header failure reports 0.
				// The original exception is kept as the inner exception.
				throw new ArgumentException(string.Format("Parsing error at line {0}: {1}.", lineNumber, e.Message), e);
			}
		}

		private string GetStringAfter(string input, string partToSkip)
		{
			// Returns whatever follows the prefix, possibly empty; every caller first checks with
			// StartsWith that input begins with partToSkip.
			return input.Substring(partToSkip.Length, input.Length - partToSkip.Length);
		}

		private string ParseQuotedString(string input)
		{
			// Needs a quote at both ends and returns the text between them; for example, "en"
			// gives en.
			if (input[0] == '"' && input[input.Length - 1] == '"')
			{
				return input.Substring(1, input.Length - 2);
			}
			else
			{
				throw new ArgumentException("String isn't a valid double-quoted string.");
			}
		}

		/// <summary>
		/// Every attribute is optional. A present one must parse, or the whole variant throws;
		/// absent nullable ones stay null.
		/// </summary>
		private HLSVariant ParseVariant(string variantPath, string variantInfo)
		{
			var variant = new HLSVariant();

			var dict = ParseDictionary(variantInfo);

			if (dict.ContainsKey(HLSConstants.VARIANT_PROPERTYNAME_PROGRAMID))
			{
				if (int.TryParse(dict[HLSConstants.VARIANT_PROPERTYNAME_PROGRAMID], NumberStyles.Integer, CultureInfo.InvariantCulture, out var pid))
				{
					variant.ProgramId = pid;
				}
				else
				{
					throw new ArgumentException("Invalid " + HLSConstants.VARIANT_PROPERTYNAME_PROGRAMID + " value.");
				}
			}

			if (dict.ContainsKey(HLSConstants.VARIANT_PROPERTYNAME_BANDWIDTH))
			{
				// The value is parsed as int before being stored in the long property, so only
				// values up to int.MaxValue are accepted.
				if (int.TryParse(dict[HLSConstants.VARIANT_PROPERTYNAME_BANDWIDTH], NumberStyles.Integer, CultureInfo.InvariantCulture, out var bandwidth))
				{
					variant.Bandwidth = bandwidth;
				}
				else
				{
					throw new ArgumentException("Invalid " + HLSConstants.VARIANT_PROPERTYNAME_BANDWIDTH + " value.");
				}
			}

			if (dict.ContainsKey(HLSConstants.VARIANT_PROPERTYNAME_AVERAGE_BANDWIDTH))
			{
				if (int.TryParse(dict[HLSConstants.VARIANT_PROPERTYNAME_AVERAGE_BANDWIDTH], NumberStyles.Integer, CultureInfo.InvariantCulture, out var avgbandwidth))
				{
					variant.AverageBandwidth = avgbandwidth;
				}
				else
				{
					throw new ArgumentException("Invalid " + HLSConstants.VARIANT_PROPERTYNAME_AVERAGE_BANDWIDTH + " value.");
				}
			}

			if (dict.ContainsKey(HLSConstants.VARIANT_PROPERTYNAME_CODECS))
			{
				var value = dict[HLSConstants.VARIANT_PROPERTYNAME_CODECS];
				// ParseDictionary leaves quoted values with their quotes; ParseQuotedString strips
				// them and throws when they are missing.
				variant.Codecs = ParseQuotedString(value);
			}

			if (dict.ContainsKey(HLSConstants.VARIANT_PROPERTYNAME_FRAME_RATE))
			{
				if (double.TryParse(dict[HLSConstants.VARIANT_PROPERTYNAME_FRAME_RATE], NumberStyles.Float, CultureInfo.InvariantCulture, out var frate))
				{
					variant.FrameRate = frate;
				}
				else
				{
					throw new ArgumentException("Invalid " + HLSConstants.VARIANT_PROPERTYNAME_FRAME_RATE + " value.");
				}
			}

			if (dict.ContainsKey(HLSConstants.VARIANT_PROPERTYNAME_RESOLUTION))
			{
				var value = dict[HLSConstants.VARIANT_PROPERTYNAME_RESOLUTION];

				var match = _resolutionRegex.Match(value);

				// Groups.Count is 3 even when nothing matched, so an unmatched value reaches
				// TryParse as empty strings and throws there. For example, 1280x720 gives width
				// 1280 and height 720.
				if ((match.Groups.Count == 3) && int.TryParse(match.Groups[1].Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var w) && int.TryParse(match.Groups[2].Value, out var h))
				{
					variant.ResolutionHorizontal = w;
					variant.ResolutionVertical = h;
				}
				else
				{
					throw new ArgumentException("Invalid " + HLSConstants.VARIANT_PROPERTYNAME_RESOLUTION + " value.");
				}
			}

			if (dict.ContainsKey(HLSConstants.VARIANT_PROPERTYNAME_HDCP_LEVEL))
			{
				var value = dict[HLSConstants.VARIANT_PROPERTYNAME_HDCP_LEVEL];
				// Only the two listed levels are accepted; any other value throws.
				if (value == HLSConstants.VARIANT_PROPERTYVALUE_HDCP_LEVEL_NONE)
				{
					variant.HDCPLevel = HLSHDCPLevel.None;
				}
				else if (value == HLSConstants.VARIANT_PROPERTYVALUE_HDCP_LEVEL_TYPE_0)
				{
					variant.HDCPLevel = HLSHDCPLevel.Type0;
				}
				else
				{
					throw new ArgumentException("Invalid " + HLSConstants.VARIANT_PROPERTYNAME_HDCP_LEVEL + " value.");
				}
			}

			if (dict.ContainsKey(HLSConstants.VARIANT_PROPERTYNAME_AUDIO))
			{
				variant.Audio = ParseQuotedString(dict[HLSConstants.VARIANT_PROPERTYNAME_AUDIO]);
			}

			if (dict.ContainsKey(HLSConstants.VARIANT_PROPERTYNAME_VIDEO))
			{
				variant.Video = ParseQuotedString(dict[HLSConstants.VARIANT_PROPERTYNAME_VIDEO]);
			}

			if (dict.ContainsKey(HLSConstants.VARIANT_PROPERTYNAME_SUBTITLES))
			{
				variant.Subtitles = ParseQuotedString(dict[HLSConstants.VARIANT_PROPERTYNAME_SUBTITLES]);
			}

			if (dict.ContainsKey(HLSConstants.VARIANT_PROPERTYNAME_CLOSED_CAPTIONS))
			{
				variant.ClosedCaptions = ParseQuotedString(dict[HLSConstants.VARIANT_PROPERTYNAME_CLOSED_CAPTIONS]);
			}

			// The URI is attached last, after every attribute has been validated.
			variant.Uri = variantPath;

			return variant;
		}

		/// <summary>
		/// TYPE, if given, must be one of the four media kinds. The yes/no attributes accept only
		/// the exact YES or NO constants, and string attributes must be quoted.
		/// </summary>
		private HLSMedia ParseMedia(string mediaInfo)
		{
			var media = new HLSMedia();

			var dict = ParseDictionary(mediaInfo);

			if (dict.ContainsKey(HLSConstants.MEDIA_PROPERTYNAME_TYPE))
			{
				var value = dict[HLSConstants.MEDIA_PROPERTYNAME_TYPE];
				if (value == HLSConstants.MEDIA_PROPERTYVALUE_TYPE_AUDIO)
				{
					media.MediaType = HLSMediaType.Audio;
				}
				else if (value == HLSConstants.MEDIA_PROPERTYVALUE_TYPE_VIDEO)
				{
					media.MediaType = HLSMediaType.Video;
				}
				else if (value == HLSConstants.MEDIA_PROPERTYVALUE_TYPE_SUBTITLES)
				{
					media.MediaType = HLSMediaType.Subtitles;
				}
				else if (value == HLSConstants.MEDIA_PROPERTYVALUE_TYPE_CLOSED_CAPTIONS)
				{
					media.MediaType = HLSMediaType.ClosedCaptions;
				}
				else
				{
					throw new ArgumentException("Invalid " + HLSConstants.MEDIA_PROPERTYNAME_TYPE + " value.");
				}
			}

			if (dict.ContainsKey(HLSConstants.MEDIA_PROPERTYNAME_URI))
			{
				var value = dict[HLSConstants.MEDIA_PROPERTYNAME_URI];
				media.Uri = ParseQuotedString(value);
			}

			if (dict.ContainsKey(HLSConstants.MEDIA_PROPERTYNAME_GROUP_ID))
			{
				var value = dict[HLSConstants.MEDIA_PROPERTYNAME_GROUP_ID];
				media.GroupId = ParseQuotedString(value);
			}

			if (dict.ContainsKey(HLSConstants.MEDIA_PROPERTYNAME_LANGUAGE))
			{
				var value = dict[HLSConstants.MEDIA_PROPERTYNAME_LANGUAGE];
				media.Language = ParseQuotedString(value);
			}

			if (dict.ContainsKey(HLSConstants.MEDIA_PROPERTYNAME_ASSOC_LANGUAGE))
			{
				var value = dict[HLSConstants.MEDIA_PROPERTYNAME_ASSOC_LANGUAGE];
				media.AssociatedLanguage = ParseQuotedString(value);
			}

			if (dict.ContainsKey(HLSConstants.MEDIA_PROPERTYNAME_NAME))
			{
				var value = dict[HLSConstants.MEDIA_PROPERTYNAME_NAME];
				media.Name = ParseQuotedString(value);
			}

			if (dict.ContainsKey(HLSConstants.MEDIA_PROPERTYNAME_DEFAULT))
			{
				var value = dict[HLSConstants.MEDIA_PROPERTYNAME_DEFAULT];
				if (value == HLSConstants.PROPERTYVALUE_YES)
				{
					media.Default = true;
				}
				else if (value == HLSConstants.PROPERTYVALUE_NO)
				{
					media.Default = false;
				}
				else
				{
					throw new ArgumentException("Invalid " + HLSConstants.MEDIA_PROPERTYNAME_DEFAULT + " value.");
				}
			}

			if (dict.ContainsKey(HLSConstants.MEDIA_PROPERTYNAME_AUTOSELECT))
			{
				var value = dict[HLSConstants.MEDIA_PROPERTYNAME_AUTOSELECT];
				if (value == HLSConstants.PROPERTYVALUE_YES)
				{
					media.Autoselect = true;
				}
				else if (value == HLSConstants.PROPERTYVALUE_NO)
				{
					media.Autoselect = false;
				}
				else
				{
					throw new ArgumentException("Invalid " + HLSConstants.MEDIA_PROPERTYNAME_AUTOSELECT + " value.");
				}
			}

			if (dict.ContainsKey(HLSConstants.MEDIA_PROPERTYNAME_FORCED))
			{
				var value = dict[HLSConstants.MEDIA_PROPERTYNAME_FORCED];
				if (value == HLSConstants.PROPERTYVALUE_YES)
				{
					media.Forced = true;
				}
				else if (value == HLSConstants.PROPERTYVALUE_NO)
				{
					media.Forced = false;
				}
				else
				{
					throw new ArgumentException("Invalid " + HLSConstants.MEDIA_PROPERTYNAME_FORCED + " value.");
				}
			}

			if (dict.ContainsKey(HLSConstants.MEDIA_PROPERTYNAME_INSTREAM_ID))
			{
				var value = dict[HLSConstants.MEDIA_PROPERTYNAME_INSTREAM_ID];
				media.InstreamId = ParseQuotedString(value);
			}

			if (dict.ContainsKey(HLSConstants.MEDIA_PROPERTYNAME_CHARACTERISTICS))
			{
				var value = dict[HLSConstants.MEDIA_PROPERTYNAME_CHARACTERISTICS];
				media.Characteristics = ParseQuotedString(value);
			}

			if (dict.ContainsKey(HLSConstants.MEDIA_PROPERTYNAME_CHANNELS))
			{
				var value = dict[HLSConstants.MEDIA_PROPERTYNAME_CHANNELS];
				media.Channels = ParseQuotedString(value);
			}

			return media;
		}

		/// <summary>
		/// Requires a non-blank DATA-ID and exactly one of VALUE and URI; having both, or neither,
		/// throws.
		/// </summary>
		private HLSSessionDataEntry ParseSessionData(string sessionData)
		{
			var data = new HLSSessionDataEntry();

			var dict = ParseDictionary(sessionData);

			if (dict.ContainsKey(HLSConstants.SESSIONDATA_PROPERTYNAME_DATAID))
			{
				data.DataId = ParseQuotedString(dict[HLSConstants.SESSIONDATA_PROPERTYNAME_DATAID]);
			}
			if (dict.ContainsKey(HLSConstants.SESSIONDATA_PROPERTYNAME_VALUE))
			{
				data.Value = ParseQuotedString(dict[HLSConstants.SESSIONDATA_PROPERTYNAME_VALUE]);
			}
			if (dict.ContainsKey(HLSConstants.SESSIONDATA_PROPERTYNAME_URI))
			{
				data.Uri = ParseQuotedString(dict[HLSConstants.SESSIONDATA_PROPERTYNAME_URI]);
			}
			if (dict.ContainsKey(HLSConstants.SESSIONDATA_PROPERTYNAME_LANGUAGE))
			{
				data.Language = ParseQuotedString(dict[HLSConstants.SESSIONDATA_PROPERTYNAME_LANGUAGE]);
			}

			if (string.IsNullOrWhiteSpace(data.DataId))
			{
				throw new ArgumentException("Session data must contain DATA-ID.");
			}

			if (string.IsNullOrWhiteSpace(data.Value) && string.IsNullOrWhiteSpace(data.Uri))
			{
				throw new ArgumentException("Session data must contain VALUE or URI.");
			}

			if (!string.IsNullOrWhiteSpace(data.Value) && !string.IsNullOrWhiteSpace(data.Uri))
			{
				throw new ArgumentException("Session data must contain VALUE or URI.");
			}

			return data;
		}

		/// <summary>
		/// segmentInfo is the text after EXTINF and must contain exactly one comma. For example,
		/// 9.009, gives a 9.009 s duration and an empty title, while a bare 9.009 or a title
		/// containing a comma throws.
		/// </summary>
		private HLSMediaSegment ParseSegment(string segmentUri, string segmentInfo)
		{
			var segment = new HLSMediaSegment();
			string[] infoSplit = segmentInfo.Split(',');

			if (infoSplit.Length != 2)
			{
				throw new ArgumentException("Invalid segment info: " + segmentInfo + ".");
			}

			if (double.TryParse(infoSplit[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var durSec))
			{
				// Seconds become 100 ns ticks, with any fraction of a tick truncated; 4.5 s
				// becomes 45,000,000 ticks.
				segment.Duration = TimeSpan.FromTicks((long)(durSec * 10000000));
			}
			else
			{
				throw new ArgumentException(string.Format("Invalid segment duration: {0}.", infoSplit[0]));
			}

			segment.Title = infoSplit[1] ?? "";
			segment.Uri = segmentUri;

			return segment;
		}

		/// <summary>
		/// Returns null instead of throwing when TIME-OFFSET is absent or unparsable, and the
		/// caller turns that into an error. An unknown PRECISE value becomes null, not an error.
		/// </summary>
		private HLSStart? ParseHLSStart(string startInfo)
		{
			var hlsStart = new HLSStart();
			var dict = ParseDictionary(startInfo);

			if (dict.ContainsKey(HLSConstants.HLSSTART_PROPERTYNAME_TIMEOFFSET))
			{
				// Only a sign and a decimal point are allowed, so -12.5 gives minus 12.5 s, while
				// 1e3 or surrounding spaces are rejected.
				if (double.TryParse(dict[HLSConstants.HLSSTART_PROPERTYNAME_TIMEOFFSET], NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out var timeOffset))
				{
					hlsStart.TimeOffset = TimeSpan.FromSeconds(timeOffset);
				}
				else
				{
					return null;
				}
			}
			else
			{
				return null;
			}

			if (dict.ContainsKey(HLSConstants.HLSSTART_PROPERTYNAME_PRECISE))
			{
				var value = dict[HLSConstants.HLSSTART_PROPERTYNAME_PRECISE];
				if (value == HLSConstants.PROPERTYVALUE_YES)
				{
					hlsStart.Precise = true;
				}
				else if (value == HLSConstants.PROPERTYVALUE_NO)
				{
					hlsStart.Precise = false;
				}
				else
				{
					hlsStart.Precise = null;
				}
			}
			else
			{
				hlsStart.Precise = null;
			}

			return hlsStart;
		}

		/// <summary>
		/// Builds a map from each key to its raw value, quotes included. For example,
		/// BANDWIDTH=800000,CODECS="a,b" maps BANDWIDTH to 800000 and CODECS to "a,b" with its
		/// quotes. A repeated key keeps its last value.
		/// </summary>
		private Dictionary<string, string> ParseDictionary(string info)
		{
			var result = new Dictionary<string, string>();

			// Escaped quotes are swapped for a control character before matching, so they cannot
			// end a quoted value. They are swapped back in each stored value.
			info = info.Replace("\\\"", '\x0001'.ToString());

			foreach (Match match in _dictRegex.Matches(info).OfType<Match>())
			{
				if (match.Groups.Count == 4)
				{
					result[match.Groups[1].Value] = match.Groups[2].Value.Replace('\x0001'.ToString(), "\"");
				}
			}
			return result;
		}

		/// <summary>
		/// Throws when no templates were loaded. Otherwise it renders the playlist and re-parses
		/// the output, returning the text only when Deserialize accepts it; the parsed copy is
		/// discarded.
		/// </summary>
		public string Serialize(HLSPlaylist playlist)
		{
			if (_templatedSerializer == null)
			{
				throw new Exception("Serializer not initialized (template configuration not provided).");
			}

			var result = _templatedSerializer.Serialize(playlist);

			try
			{
				Deserialize(result);
				return result;
			}
			catch (Exception e)
			{
				// Any parse failure of the rendered text surfaces here as an ArgumentException,
				// with the parser's error as the inner exception.
				throw new ArgumentException("Serialized file failed to parse.", e);
			}
		}
	}
}
