/*
 * Stores and reads editor settings in the string-keyed Extended dictionary of an edit. Flags and
 * numbers are stored as plain values, while lists such as hidden rows, row orders, flagged row
 * colours and used templates are packed into single separator-joined strings. Each setter creates
 * the dictionary on first use. Each getter falls back to false, null or an empty result when the
 * dictionary, the key or a value of the expected type is missing. Some methods take the edit state
 * and work on its Data, others take the edit directly. All dictionary access goes through one
 * static lock shared by every edit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;
using Pelberia.Data;
using LanvaLix.Editor;

namespace Pelberia.Editor.Infrastructure.Extensions
{
	public static class ExtendedDataKeys
	{
		/// <summary>
		/// Array form of the ";" separator, for the string.Split overload that takes an array; a
		/// const is a compile-time value, so it is ready here though declared below.
		/// </summary>
		private static readonly string[] UsedTemplatesListSeparators = new[] { UsedTemplatesListSeparator };
		private const string UsedTemplatesListSeparator = ";";

		/// <summary>
		/// Both list separators are three characters long, so an id may hold a lone ";" or "#"
		/// without being split; only the full sequence separates entries.
		/// </summary>
		private const string TimelineRowOrderSeparator = "#;#";
		private const string HiddenAndFlaggedRowsWordsSeparator = "#;#";

		/// <summary>
		/// Separates a row id from its colour inside one flagged-row entry, for example "r1#:#"
		/// followed by the colour's text.
		/// </summary>
		private const string FlaggedRowsIdFromColorSeparator = "#:#";

		/// <summary>
		/// One lock for the whole class, shared by all edits, so dictionary access is serialised
		/// even between unrelated edits.
		/// </summary>
		private static readonly object _sync = new();

		private const string UsedTemplatesKey = "usedTemplatesKey";
		public const string TagOrderKey = "tagsOrder";

		public const string TimelineRowOrderPrefix = "timelineRowsOrder";
		public const string TimelineHiddenRowIdsPrefix = "timelineHiddenRowIds";
		public const string TimelineFlaggedRowColorsPrefix = "timelineFlaggedRowColors";
		public const string SequencerFlaggedRowsKey = "sequencerFlaggedRowColors";
		public const string GameIidKey = "gameIid";
		public const string GameIdKey = "gameId";
		public const string IsLiveGameKey = "isLiveGame";
		public const string IsFakeP1GameKey = "isFakeP1Game";
		public const string IsLiveGameCompletedKey = "isLiveGameCompleted";
		public const string IsHlsSynergyEditKey = "isHlsSynergyEdit";
		public const string TeamColorPrefix = "teamColor";
		public const string CondenseStartLateKey = "condenseStartLate";
		public const string DoNotAskUploadMediaQuestionKey = "doNotAskUploadMediaQuestionKey";
		public const string DoNotAskCloseWithoutRepublishQuestionKey = "doNotAskCloseWithoutRepublishQuestionKey";
		public const string IsPlaylistGroupingEnabledKey = "isPlaylistGrouping";


		/// <summary>
		/// Returns an empty string when there is no dictionary or no key, but null when the key
		/// holds a null or non-string value, so callers can see either value for "no order".
		/// </summary>
		public static string? GetTagOrder(this CustomerEditState edit)
		{
			lock (_sync)
			{
				if (edit.Data.Extended == null || !edit.Data.Extended.ContainsKey(TagOrderKey))
				{
					return string.Empty;
				}

				return edit.Data.Extended[TagOrderKey] as string;
			}
		}

		/// <summary>
		/// A null order is stored as a null value under the key, which GetTagOrder then returns as
		/// null rather than empty.
		/// </summary>
		public static void SetTagOrder(this CustomerEditState edit, string? order)
		{
			lock (_sync)
			{
				if (edit.Data.Extended == null)
				{
					edit.Data.Extended = new Dictionary<string, object>();
				}

				edit.Data.Extended[TagOrderKey] = order!;
			}
		}

		/// <summary>
		/// Reads the ids written by SetHiddenRows for the same perspective; empty entries are
		/// dropped, so a stored empty string yields no ids.
		/// </summary>
		public static IEnumerable<string> GetHiddenRows(this CustomerEdit edit, string? perspective)
		{
			lock (_sync)
			{
				if (edit.Extended?.TryGetValue(GetHiddenRowIdsKey(perspective), out var value) == true)
				{
					if (value is string rowIds)
					{
						return rowIds.Split(new[] { HiddenAndFlaggedRowsWordsSeparator }, StringSplitOptions.RemoveEmptyEntries);
					}
				}

				return Enumerable.Empty<string>();
			}
		}

		/// <summary>
		/// Joins the ids with "#;#" and returns false without writing when the stored string is
		/// already identical, so the result tells callers whether anything changed.
		/// </summary>
		public static bool SetHiddenRows(this CustomerEditState edit, string? perspective, IEnumerable<string> rowIds)
		{
			lock (_sync)
			{
				if (edit.Data.Extended == null)
				{
					edit.Data.Extended = new Dictionary<string, object>();
				}

				var key = GetHiddenRowIdsKey(perspective);
				var value = string.Join(HiddenAndFlaggedRowsWordsSeparator, rowIds);

				if (edit.Data.Extended.TryGetValue(key, out var oldValue))
				{
					if (oldValue is string oldRowIds && oldRowIds == value)
					{
						return false;
					}
				}

				edit.Data.Extended[key] = value;

				return true;
			}
		}

		/// <summary>
		/// A null perspective gives the bare prefix "timelineHiddenRowIds", and "p" gives
		/// "timelineHiddenRowIds&gt;p", so null and each perspective keep separate lists.
		/// </summary>
		private static string GetHiddenRowIdsKey(string? perspective)
		{
			return TimelineHiddenRowIdsPrefix + (perspective != null ? ">" + perspective : "");
		}

		/// <summary>
		/// A null perspective still leaves its "&gt;" slot: null perspective and null parent give
		/// "timelineRowsOrder&gt;&gt;RootRowId", and perspective "p" with parent "r" gives
		/// "timelineRowsOrder&gt;p&gt;r". An empty perspective maps to the same key as null.
		/// </summary>
		private static string GetTimelineRowsOrderKey(string? perspective, string? parentRowId)
		{
			return $"{TimelineRowOrderPrefix}>{perspective ?? ""}>{parentRowId ?? "RootRowId"}";
		}

		/// <summary>
		/// Returns null when no order is stored for this parent, and an empty array when an empty
		/// order was stored, so callers can tell "never set" from "set to nothing".
		/// </summary>
		public static string[]? GetTimelineRowsOrder(this CustomerEdit edit, string? perspective, string? parentRowId)
		{
			lock (_sync)
			{
				if (edit.Extended?.TryGetValue(GetTimelineRowsOrderKey(perspective, parentRowId), out var value) == true)
				{
					if (value is string orderedRowIds)
					{
						return orderedRowIds.Split(new[] { TimelineRowOrderSeparator }, StringSplitOptions.RemoveEmptyEntries);
					}
				}

				return null;
			}
		}

		/// <summary>
		/// Always overwrites the stored order, with no change check and no result, unlike the
		/// hidden-row and flagged-colour setters.
		/// </summary>
		public static void SetTimelineRowsOrder(this CustomerEdit edit, string? perspective, string? parentRowId, IEnumerable<string> orderedChildRowIds)
		{
			lock (_sync)
			{
				if (edit.Extended == null)
				{
					edit.Extended = new Dictionary<string, object>();
				}
				var key = GetTimelineRowsOrderKey(perspective, parentRowId);
				edit.Extended[key] = string.Join(TimelineRowOrderSeparator, orderedChildRowIds);
			}
		}

		/// <summary>
		/// Both readers share one parser and differ only in key: the timeline key varies by
		/// perspective, while the sequencer uses one fixed key.
		/// </summary>
		public static IEnumerable<(string RowId, SKColor? FlaggedColor)> GetTimelineFlaggedRowColors(this CustomerEdit edit, string? perspective)
		{
			return GetFlaggedRowColors(edit, GetTimelineFlaggedRowColorsKey(perspective));
		}

		public static IEnumerable<(string RowId, SKColor? FlaggedColor)> GetSequencerFlaggedRowColors(this CustomerEdit edit)
		{
			return GetFlaggedRowColors(edit, SequencerFlaggedRowsKey);
		}

		private static IEnumerable<(string RowId, SKColor? FlaggedColor)> GetFlaggedRowColors(this CustomerEdit edit, string key)
		{
			// The body runs lazily while the caller enumerates, so _sync is held only for the
			// lookup; the loop then works on the stored string, which does not change.
			object? value = null;
			bool found;
			lock (_sync)
			{
				found = edit.Extended?.TryGetValue(key, out value) == true;
			}
			if (found)
			{
				if (value is string flaggedRows)
				{
					// Example: "r1#:#X#;#r2#:#" splits into "r1#:#X" and "r2#:#"; the second then
					// splits to just "r2", so r2 is yielded with a null colour.
					var values = flaggedRows.Split(new[] { HiddenAndFlaggedRowsWordsSeparator }, StringSplitOptions.RemoveEmptyEntries);

					foreach (var it in values)
					{
						var el = it.Split(new[] { FlaggedRowsIdFromColorSeparator }, StringSplitOptions.RemoveEmptyEntries);
						var rowId = el.ElementAtOrDefault(0);
						// A missing or unparsable colour part yields the row with a null colour.
						SKColor? color = SKColor.TryParse(el.ElementAtOrDefault(1), out var parsed) ? parsed : null;

						// An entry made only of "#:#" splits to nothing and is skipped; an entry
						// with an empty id, such as "#:#X", splits to just "X", which is then read
						// as the row id.
						if (rowId != null)
						{
							yield return (rowId, color);
						}
					}
				}
			}
		}

		/// <summary>
		/// The whole string is built before any lock is taken, so the tuple sequence is enumerated
		/// outside it; only the compare-and-store in SetFlaggedRowColors runs under the lock.
		/// </summary>
		public static bool SetTimelineFlaggedRowColors(this CustomerEditState edit, string? perspective, IEnumerable<(string RowId, SKColor? color)> rowAndColorsTuples)
		{
			// A null colour formats as an empty string, giving "rowId#:#"; on reading this splits
			// to one element and the row comes back with a null colour.
			var splitted = rowAndColorsTuples.Select(t => $"{t.RowId}{FlaggedRowsIdFromColorSeparator}{t.color}");
			var key = GetTimelineFlaggedRowColorsKey(perspective);
			var value = string.Join(HiddenAndFlaggedRowsWordsSeparator, splitted);

			return SetFlaggedRowColors(edit, key, value);
		}

		/// <summary>
		/// Uses the same entry encoding as the timeline setter, written under the single sequencer
		/// key.
		/// </summary>
		public static bool SetSequencerFlaggedRowColors(this CustomerEditState edit, IEnumerable<(string RowId, SKColor? color)> rowAndColorsTuples)
		{
			var splitted = rowAndColorsTuples.Select(t => $"{t.RowId}{FlaggedRowsIdFromColorSeparator}{t.color}");
			var value = string.Join(HiddenAndFlaggedRowsWordsSeparator, splitted);

			return SetFlaggedRowColors(edit, SequencerFlaggedRowsKey, value);
		}

		/// <summary>
		/// Returns true when the key was absent, held a non-string, or held different text, and
		/// writes only then; an identical string leaves the dictionary untouched and returns false.
		/// </summary>
		private static bool SetFlaggedRowColors(this CustomerEditState edit, string key, string value)
		{
			lock (_sync)
			{
				if (edit.Data.Extended == null)
				{
					edit.Data.Extended = new Dictionary<string, object>();
				}

				if (edit.Data.Extended.TryGetValue(key, out var oldValue))
				{
					if (oldValue is string oldRowIds && oldRowIds == value)
					{
						return false;
					}
				}

				edit.Data.Extended[key] = value;

				return true;
			}
		}

		private static string GetTimelineFlaggedRowColorsKey(string? perspective)
		{
			return TimelineFlaggedRowColorsPrefix + (perspective != null ? ">" + perspective : "");
		}

		/// <summary>
		/// Example: team "t7" gives "teamColor:t7"; this key uses ":" where the row keys use
		/// "&gt;".
		/// </summary>
		private static string GetTeamColorKey(string teamId)
		{
			return $"{TeamColorPrefix}:{teamId}";
		}

		public static bool TryGetTeamColor(this CustomerEdit edit, string teamId, out string? color)
		{
			lock (_sync)
			{
				object? value = null;
				var result = edit.Extended?.TryGetValue(GetTeamColorKey(teamId), out value);
				// A key holding a non-string value reports true with a null colour; the stored
				// text is handed back without parsing.
				color = value as string;
				// With no Extended dictionary this reports false, as does a present dictionary
				// without the key.
				return result ?? false;
			}
		}

		/// <summary>
		/// Overwrites any earlier colour for the team without comparing.
		/// </summary>
		public static void SetTeamColor(this CustomerEdit edit, string teamId, string color)
		{
			lock (_sync)
			{
				if (edit.Extended == null)
				{
					edit.Extended = new Dictionary<string, object>();
				}
				edit.Extended[GetTeamColorKey(teamId)] = color;
			}
		}

		/// <summary>
		/// Accepts the id stored as uint, as SetGameIid writes it, or as long. A long is converted
		/// by a cast that, in the default unchecked context, keeps its low 32 bits, so 5L becomes
		/// 5u. Any other type gives null.
		/// </summary>
		public static uint? GetGameIid(this CustomerEditState edit)
		{
			lock (_sync)
			{
				if (edit.Data.Extended == null || !edit.Data.Extended.ContainsKey(GameIidKey))
				{
					return null;
				}
				var value = edit.Data.Extended[GameIidKey];
				if (value is uint iid)
				{
					return iid;
				}
				if (value is long longIid)
				{
					return (uint)longIid;
				}
				return null;
			}
		}

		public static void SetGameIid(this CustomerEditState edit, uint gameIid)
		{
			lock (_sync)
			{
				if (edit.Data.Extended == null)
				{
					edit.Data.Extended = new Dictionary<string, object>();
				}
				edit.Data.Extended[GameIidKey] = gameIid;
			}
		}

		/// <summary>
		/// Gives null for no dictionary, no key, a null value or a non-string value.
		/// </summary>
		public static string? GetGameId(this CustomerEditState edit)
		{
			lock (_sync)
			{
				if (edit.Data.Extended == null || !edit.Data.Extended.ContainsKey(GameIdKey))
				{
					return null;
				}
				if (edit.Data.Extended[GameIdKey] is string gameId)
				{
					return gameId;
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// A null id is stored as a null value, which GetGameId reads back as null.
		/// </summary>
		public static void SetGameId(this CustomerEditState edit, string? gameId)
		{
			lock (_sync)
			{
				if (edit.Data.Extended == null)
				{
					edit.Data.Extended = new Dictionary<string, object>();
				}
				edit.Data.Extended[GameIdKey] = gameId!;
			}
		}

		/// <summary>
		/// Returns false for a null edit as well as a missing dictionary; only a stored bool is
		/// returned as is, and any other type reads as false.
		/// </summary>
		public static bool GetIsLiveGame(this CustomerEdit edit)
		{
			lock (_sync)
			{
				if (edit?.Extended == null || !edit.Extended.ContainsKey(IsLiveGameKey))
				{
					return false;
				}
				if (edit.Extended[IsLiveGameKey] is bool isLiveGame)
				{
					return isLiveGame;
				}
				else
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Forwards to the overload for Data, which takes the lock itself.
		/// </summary>
		public static bool GetIsLiveGame(this CustomerEditState edit)
		{
			return edit.Data.GetIsLiveGame();
		}

		public static void SetIsLiveGame(this CustomerEditState edit, bool isLiveGame)
		{
			lock (_sync)
			{
				if (edit.Data.Extended == null)
				{
					edit.Data.Extended = new Dictionary<string, object>();
				}
				edit.Data.Extended[IsLiveGameKey] = isLiveGame;
			}
		}

		/// <summary>
		/// Same rules as GetIsLiveGame: a null edit, a missing key or a non-bool value all read as
		/// false.
		/// </summary>
		public static bool GetIsFakeP1Game(this CustomerEdit edit)
		{
			lock (_sync)
			{
				if (edit?.Extended == null || !edit.Extended.ContainsKey(IsFakeP1GameKey))
				{
					return false;
				}
				if (edit.Extended[IsFakeP1GameKey] is bool isFakeP1Game)
				{
					return isFakeP1Game;
				}
				else
				{
					return false;
				}
			}
		}

		public static bool GetIsFakeP1Game(this CustomerEditState edit)
		{
			return edit.Data.GetIsFakeP1Game();
		}

		public static void SetIsFakeP1Game(this CustomerEditState edit, bool isFakeP1GameKey)
		{
			lock (_sync)
			{
				if (edit.Data.Extended == null)
				{
					edit.Data.Extended = new Dictionary<string, object>();
				}
				edit.Data.Extended[IsFakeP1GameKey] = isFakeP1GameKey;
			}
		}

		/// <summary>
		/// A missing dictionary or key, or a non-bool value, reads as false.
		/// </summary>
		public static bool GetIsLiveGameCompleted(this CustomerEditState edit)
		{
			lock (_sync)
			{
				if (edit.Data.Extended == null || !edit.Data.Extended.ContainsKey(IsLiveGameCompletedKey))
				{
					return false;
				}
				if (edit.Data.Extended[IsLiveGameCompletedKey] is bool isLiveGameCompleted)
				{
					return isLiveGameCompleted;
				}
				else
				{
					return false;
				}
			}
		}

		public static void SetIsLiveGameCompleted(this CustomerEditState edit, bool isLiveGameCompleted)
		{
			lock (_sync)
			{
				if (edit.Data.Extended == null)
				{
					edit.Data.Extended = new Dictionary<string, object>();
				}
				edit.Data.Extended[IsLiveGameCompletedKey] = isLiveGameCompleted;
			}
		}

		/// <summary>
		/// Only a stored bool is returned; a missing dictionary, missing key or other type reads as
		/// false.
		/// </summary>
		public static bool GetIsHlsSynergyEdit(this CustomerEdit edit)
		{
			lock (_sync)
			{
				if (edit.Extended == null || !edit.Extended.ContainsKey(IsHlsSynergyEditKey))
				{
					return false;
				}
				if (edit.Extended[IsHlsSynergyEditKey] is bool isHlsSynergyEdit)
				{
					return isHlsSynergyEdit;
				}
				else
				{
					return false;
				}
			}
		}

		public static void SetIsHlsSynergyEdit(this CustomerEdit edit, bool isHlsSynergyEdit)
		{
			lock (_sync)
			{
				if (edit.Extended == null)
				{
					edit.Extended = new Dictionary<string, object>();
				}
				edit.Extended[IsHlsSynergyEditKey] = isHlsSynergyEdit;
			}
		}

		/// <summary>
		/// Converts any IConvertible through ToInt32 with no format provider. A stored int comes
		/// back as is, a double is rounded and a numeric string is parsed, while a non-numeric
		/// string throws FormatException. A stored null or a non-IConvertible value gives null.
		/// </summary>
		public static int? GetCondenseStartLate(this CustomerEdit edit)
		{
			lock (_sync)
			{
				if (edit.Extended == null || !edit.Extended.ContainsKey(CondenseStartLateKey))
				{
					return null;
				}
				return (edit.Extended[CondenseStartLateKey] as IConvertible)?.ToInt32(null);
			}
		}

		/// <summary>
		/// A null value is stored as a null entry rather than removed, so the key stays present and
		/// the getter returns null through its conversion step.
		/// </summary>
		public static void SetCondenseStartLate(this CustomerEdit edit, int? value)
		{
			lock (_sync)
			{
				if (edit.Extended == null)
				{
					edit.Extended = new Dictionary<string, object>();
				}
				edit.Extended[CondenseStartLateKey] = value!;
			}
		}

		/// <summary>
		/// Three-state result: null means nothing was stored. A stored bool, a number or a
		/// "True"/"False" string converts through ToBoolean, and a stored null also gives null.
		/// </summary>
		public static bool? GetDoNotAskUploadMediaQuestion(this CustomerEdit edit)
		{
			lock (_sync)
			{
				if (edit.Extended == null || !edit.Extended.ContainsKey(DoNotAskUploadMediaQuestionKey))
				{
					return null;
				}
				return (edit.Extended[DoNotAskUploadMediaQuestionKey] as IConvertible)?.ToBoolean(null);
			}
		}

		public static void SetDoNotAskUploadMediaQuestion(this CustomerEdit edit, bool? value)
		{
			lock (_sync)
			{
				if (edit.Extended == null)
				{
					edit.Extended = new Dictionary<string, object>();
				}
				edit.Extended[DoNotAskUploadMediaQuestionKey] = value!;
			}
		}

		/// <summary>
		/// Uses the same three-state reading as GetDoNotAskUploadMediaQuestion, under its own key.
		/// </summary>
		public static bool? GetDoNotAskCloseWithoutRepublishQuestion(this CustomerEdit edit)
		{
			lock (_sync)
			{
				if (edit.Extended == null || !edit.Extended.ContainsKey(DoNotAskCloseWithoutRepublishQuestionKey))
				{
					return null;
				}
				return (edit.Extended[DoNotAskCloseWithoutRepublishQuestionKey] as IConvertible)?.ToBoolean(null);
			}
		}

		public static void SetDoNotAskCloseWithoutRepublishQuestion(this CustomerEdit edit, bool? value)
		{
			lock (_sync)
			{
				if (edit.Extended == null)
				{
					edit.Extended = new Dictionary<string, object>();
				}
				edit.Extended[DoNotAskCloseWithoutRepublishQuestionKey] = value!;
			}
		}

		/// <summary>
		/// Ids are joined with a single ";", so an id containing ";" comes back as two ids. Empty
		/// entries are dropped.
		/// </summary>
		public static IEnumerable<string> GetUsedTemplates(this CustomerEdit edit)
		{
			lock (_sync)
			{
				if (edit.Extended != null && edit.Extended.ContainsKey(UsedTemplatesKey) &&
					edit.Extended[UsedTemplatesKey] is string value)
				{
					return value.Split(UsedTemplatesListSeparators, StringSplitOptions.RemoveEmptyEntries);
				}

				return Enumerable.Empty<string>();
			}
		}

		/// <summary>
		/// Always overwrites without comparing; an empty sequence stores an empty string, which
		/// reads back as no templates.
		/// </summary>
		public static void SetUsedTemplates(this CustomerEdit edit, IEnumerable<string> templateIds)
		{
			lock (_sync)
			{
				if (edit.Extended == null)
				{
					edit.Extended = new Dictionary<string, object>();
				}

				var value = string.Join(UsedTemplatesListSeparator, templateIds);

				edit.Extended[UsedTemplatesKey] = value;
			}
		}

		/// <summary>
		/// Same false-by-default reading as GetIsLiveGame, including for a null edit.
		/// </summary>
		public static bool GetIsPlaylistGroupingEnabled(this CustomerEdit edit)
		{
			lock (_sync)
			{
				if (edit?.Extended == null || !edit.Extended.ContainsKey(IsPlaylistGroupingEnabledKey))
				{
					return false;
				}
				if (edit.Extended[IsPlaylistGroupingEnabledKey] is bool isPlaylistGrouping)
				{
					return isPlaylistGrouping;
				}
				else
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Stores the flag as a bool, the only type GetIsPlaylistGroupingEnabled reads as true.
		/// </summary>
		public static void SetIsPlaylistGroupingEnabled(this CustomerEdit edit, bool isPlaylistGrouping)
		{
			lock (_sync)
			{
				if (edit.Extended == null)
				{
					edit.Extended = new Dictionary<string, object>();
				}
				edit.Extended[IsPlaylistGroupingEnabledKey] = isPlaylistGrouping;
			}
		}
	}
}
